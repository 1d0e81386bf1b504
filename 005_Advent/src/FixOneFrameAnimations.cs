using UnityEngine;

/*
 Attach throughout a state machine, and get rid of weird "end of clip spikes" for certain animations
 */
public class FixOneFrameAnimations : StateMachineBehaviour
{
    /// <summary>
    /// Compared against normalizedTime, which grows by 1 per loop; 100 means a restart after 100
    /// loops.
    /// </summary>
    public int ResetEveryNthCycles = 100;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        if (stateInfo.normalizedTime < ResetEveryNthCycles) {
            return;
        }

        // A normalized time of 0 restarts the same state, resetting the accumulated loop count.
        animator.Play(stateInfo.fullPathHash, layerIndex, 0);
    }
}
