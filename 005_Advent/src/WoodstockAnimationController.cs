/*
 * Sets the Goal trigger on this GameObject's Animator whenever GoalScored is dispatched. It
 * registers the listener in Start and removes it in OnDestroy.
 */
using Advent.Core;
using UnityEngine;

public class WoodstockAnimationController : MonoBehaviour
{
    private Animator animator;
    private void Start()
    {
        animator = GetComponent<Animator>();
        EventManager.instance.AddEventListener(HockeyShootoutEvents.GoalScored, OnGoalScored);
    }

    private void OnGoalScored(object e)
    {
        TriggerGoalAnimation();
    }

    private void TriggerGoalAnimation()
    {
        animator.SetTrigger("Goal");
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(HockeyShootoutEvents.GoalScored, OnGoalScored);
    }

}
