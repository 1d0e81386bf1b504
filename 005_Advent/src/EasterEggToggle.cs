/*
 * Shows or hides one sprite as a two-state easter egg. playEE flips the state with a stop-motion
 * alpha fade, plays the matching sound if one is set, and returns the new state as 1 or 0.
 * applyCurrentState takes that value back and sets the alpha at once, with no fade or sound. Awake
 * must run first so the SpriteRenderer is cached.
 */
using Advent.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

[SelectionBase]
public class EasterEggToggle : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    private SpriteRenderer mySpriteRenderer;
    public float duration = 0.8f;

	public bool isActive;
    public AudioClip showSound;
    public AudioClip hideSound;
    

    void Awake()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// isActive flips at once, while the alpha fade still runs for duration seconds.
    /// </summary>
    public int playEE() 
    {
        if (!isActive)
        {
            showEE();
            if (showSound != null)
            {
                SFXPlayer.instance.PlaySFXInterruptable(showSound);
            }
            return 1;
        }
        else
        {
            hideEE();
            if (hideSound != null)
            {
                SFXPlayer.instance.PlaySFXInterruptable(hideSound);
            }
            return 0;
        }
    }
    
    private void showEE()
    {
        mySpriteRenderer.DOFade(1f, duration).SetEase(EaseFactory.StopMotion(12));
        isActive = true;
    }


    private void hideEE()
    {
        mySpriteRenderer.DOFade(0f, duration).SetEase(EaseFactory.StopMotion(12));
        isActive = false;
    }

    /// <summary>
    /// Stops all active DOTween tweens, not only this object's, when it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        DOTween.KillAll();
    }


    public void applyCurrentState(int apply)
    {
        // Any value other than 0 counts as shown, so both 1 and 2 give full alpha.
        if (apply == 0)
        {
            mySpriteRenderer.color = HelperAlpha.SetAlphaValue(mySpriteRenderer.color, 0);
            isActive = false;
        }
        else
        {
            mySpriteRenderer.color = HelperAlpha.SetAlphaValue(mySpriteRenderer.color, 1);
            isActive = true;
        }
    }
}
