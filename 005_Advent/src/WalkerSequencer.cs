/*
 * Sends out one random walker at start, either at once or after a random pause. It can force that
 * walker to the animation variant picked at start.
 */
using DG.Tweening;
using UnityEngine;

public class WalkerSequencer : MonoBehaviour
{
    
    public System.Collections.Generic.List<Walker> WalkingPeople;
    public bool AlwaysTheSame;
    public int TotalWalkerOptions;
    public int CurrentPick;

    public Vector2 loopPauseRange = new Vector2(0f,0f);
    public void Start()
    { 
        // The int overload excludes the upper bound, so 4 options give a pick from 0 to 3.
        CurrentPick = UnityEngine.Random.Range(0,TotalWalkerOptions);
        if (loopPauseRange.x + loopPauseRange.y > 0f)
        {
            DelayedStart();
        }
        else
        {
            SendOutNewWalker();
        }
    }

    public void DelayedStart()
    {
        // The tween moves this object's z to 1 and acts as the timer; SendOutNewWalker runs when
        // it completes.
        transform.DOMoveZ(1, UnityEngine.Random.Range(loopPauseRange.x, loopPauseRange.y)).OnComplete(SendOutNewWalker);
    }
    public void SendOutNewWalker()
    {
        // WalkingPeople must not be empty, since the index is drawn from 0 to Count - 1.
        int RandomWaletTimer = UnityEngine.Random.Range(0,WalkingPeople.Count);
        WalkingPeople[RandomWaletTimer].PlayWalker();

        if (AlwaysTheSame)
        {
            WalkingPeople[RandomWaletTimer].myAnimator.SetInteger("CurrentWalker",CurrentPick);

            WalkingPeople[RandomWaletTimer].myAnimator.SetTrigger("SwitchWalker");
        }
    }
}
