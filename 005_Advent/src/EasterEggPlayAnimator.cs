/*
 * Click-to-play easter egg: Awake caches this object's Animator, and playEE fires its Transition
 * trigger.
 */
using Advent.Core;
using UnityEngine;

[SelectionBase]
public class EasterEggPlayAnimator : MonoBehaviour, IAdventEEClickToPlay, InteractiveObject
{
    private Animator myAnimator;
    
    
    void Awake()
    {
        myAnimator = GetComponent<Animator>();
    }

    public void playEE()
    {
        myAnimator.SetTrigger("Transition");
    }
}
