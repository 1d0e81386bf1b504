using UnityEngine;

public class ResetTrigger : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Clears a pending "Transition" trigger so it cannot fire again after entering this state.
		animator.ResetTrigger("Transition");
    }
}
