/*
 * Caches this object's Animator in Awake; playEE fires its Transition trigger.
 */
using UnityEngine;

public class EasterEggPlayAnimatorUnwrap : MonoBehaviour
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
