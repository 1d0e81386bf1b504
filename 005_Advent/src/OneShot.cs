/*
 * Clears the animator's OneShot bool on entering this state, so it fires once.
 */
using UnityEngine;

public class OneShot : StateMachineBehaviour {
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.SetBool("OneShot", false);
    }
}
