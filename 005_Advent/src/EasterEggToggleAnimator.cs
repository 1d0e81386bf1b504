/*
 * Cycles an Animator between two states. playEE fires Transition, sets NewState and returns the
 * value to store, and applyCurrentState restores a stored value and fires Entry.
 */
using Advent.Core;
using UnityEngine;

[SelectionBase]
public class EasterEggToggleAnimator : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    private Animator myAnimator;
    private int currentSelectedOption;

    void Awake()
    {
        myAnimator = GetComponent<Animator>();
    }

    public int playEE()
    {
        myAnimator.SetTrigger("Transition");
        currentSelectedOption ++;
        // NewState gets the value before it wraps. From 0 it gets 1 and the call returns 1; from 1
        // it gets 2 and the call returns 0.
        myAnimator.SetInteger("NewState", currentSelectedOption);
        //This should always be 2 but used just in case there is a freak occurance
        if (currentSelectedOption >= 2)
        {
            currentSelectedOption = 0;
        }
        return currentSelectedOption;
    }

    public void applyCurrentState(int apply)
    {
        currentSelectedOption = apply;
        myAnimator.SetInteger("NewState", apply);
        myAnimator.SetTrigger("Entry");
    }
}
