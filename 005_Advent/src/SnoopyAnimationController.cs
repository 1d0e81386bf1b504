/*
 * Sets TurnLeft, TurnRight or Reset triggers on this GameObject's Animator, found in Start. The
 * names must match the Animator Controller's trigger parameters.
 */
using UnityEngine;

public class SnoopyAnimationController : MonoBehaviour
{
    private Animator animator;
    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void TriggerTurnLeft()
    {
        animator.SetTrigger("TurnLeft");
    }

    public void TriggerTurnRight()
    {
        animator.SetTrigger("TurnRight");
    }

    public void Reset()
    {
        animator.SetTrigger("Reset");
    }

}
