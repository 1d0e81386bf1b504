/*
 * Thin wrappers that set named triggers on this GameObject's Animator, which is looked up in
 * Start. Each name must match a trigger parameter in its Animator Controller.
 */
using UnityEngine;

public class HockeyOpponentAnimationController : MonoBehaviour
{
    private Animator animator;
    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void TriggerGoLeft()
    {
        animator.SetTrigger("GoLeft");
    }

    public void TriggerGoRight()
    {
        animator.SetTrigger("GoRight");
    }

    public void TriggerTurnLeft()
    {
        animator.SetTrigger("TurnLeft");
    }

    public void TriggerTurnRight()
    {
        animator.SetTrigger("TurnRight");
    }

}
