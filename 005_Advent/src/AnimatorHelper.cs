/*
 * Relays an animation-end callback as a global bubble shooter completion event.
 */
using Advent.Core;
using DTT.BubbleShooter;
using UnityEngine;

public class AnimatorHelper : MonoBehaviour
{
    public void OnAnimationComplete()
    {
        EventManager.instance.DispatchEvent("BubbleShooter_Animation_Complete");
    }
}
