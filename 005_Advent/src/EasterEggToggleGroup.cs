/*
 * Toggles a whole set of child sprites as one easter egg. Awake collects the children and the
 * AudioSource. playEE fades all the children in or out, one after another, plays the on or off
 * clip, and returns 1 for shown or 0 for hidden. applyCurrentState later turns that value back
 * into instant alpha, with no sound.
 */
using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using UnityEngine;

[SelectionBase]
public class EasterEggToggleGroup : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    public float duration = 0.8f;
    public bool isActive;
    /// <summary>
    /// Delay added for each next child. With 0.1 and three children, the fades start at 0, 0.1 and
    /// 0.2 seconds.
    /// </summary>
    public float staggerAmount;

    List<GameObject> gameObjects;
    AudioSource audioSource;
    public AudioClip turnOn;
    public AudioClip turnOff;

    

    void Awake()
    {
        gameObjects = HelperChildren.GetChildren(gameObject);
        audioSource = GetComponent<AudioSource>();
    }

    public int playEE()
    {
        if (!isActive)
        {
            showEE();
            playSound(turnOn);
            return 1;
        }
        else
        {
            hideEE();
            playSound(turnOff);
            return 0;
        }
    }

    private void showEE()
    {
        float stagger = 0f;
        foreach(GameObject g in gameObjects)
        {
            // Each child must have a SpriteRenderer for this fade to be set up.
            g.GetComponent<SpriteRenderer>().DOFade(1f, duration).SetDelay(stagger).SetEase(EaseFactory.StopMotion(12));
            stagger += staggerAmount;
        }
        isActive = true;
    }


    private void hideEE()
    {
        float stagger = 0f;
        foreach (GameObject g in gameObjects)
        {
            g.GetComponent<SpriteRenderer>().DOFade(0f, duration).SetDelay(stagger).SetEase(EaseFactory.StopMotion(12));
            stagger += staggerAmount;
        }
        isActive = false;
    }

    void OnDestroy()
    {
        // Stops all active DOTween tweens, including staggered child fades still waiting out their
        // delay.
        DOTween.KillAll();
    }

    public void applyCurrentState(int apply)
    {
        // Only 0 hides the children; any other value shows them all.
        if (apply == 0)
        {
            foreach (GameObject g in gameObjects)
            {
                g.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(g.GetComponent<SpriteRenderer>().color, 0);
                isActive = false;
            }
        }
        else
        {
            // Children are made fully visible and the flag is set.
            foreach (GameObject g in gameObjects)
            {
                g.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(g.GetComponent<SpriteRenderer>().color, 1);
            }
            isActive = true;
        }
    }
    
    private void playSound(AudioClip audioClip)
    {
        // A missing clip only skips the sound; the toggle itself still happens.
        if(audioClip != null)
        {
            audioSource.PlayOneShot(audioClip);
        }
    }
}
