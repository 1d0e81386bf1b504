using UnityEngine;

public class ResetBool : StateMachineBehaviour
{
    public string BoolName;
    public bool SetTo;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Sets the named bool to SetTo each time this state is entered.
		animator.SetBool(BoolName, SetTo);
    }
}
