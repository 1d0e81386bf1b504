/*
 * Plays a celebration animation each time the grid reports popped bubbles, listening only while
 * enabled.
 */
using UnityEngine;
using Advent.Core;
using DTT.BubbleShooter;

[RequireComponent(typeof(Animator))]
public class WoodstockAnimationManager : MonoBehaviour
{

    Animator animator;
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        EventManager.instance.AddEventListener(HexagonGrid.POPPED_BUBBLES_KEY, OnPopped);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveEventListener(HexagonGrid.POPPED_BUBBLES_KEY, OnPopped);
    }

    void OnPopped(object e)
    {
        // The animator is fetched in Start, so Start must have run before the first event arrives.
        animator.SetTrigger("Celebrate");
    }
}
