/*
 * When its animator state is entered, calls CardFlipEvents.Hidden on the animator's object,
 * caching the component lookup after the first time.
 */
using UnityEngine;

public class CardHiddenBehaviour : StateMachineBehaviour {
    private CardFlipEvents events;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (events == null) {
            events = animator.GetComponent<CardFlipEvents>();
        }
        if (events != null) {
            events.Hidden();
        }
    }
}
