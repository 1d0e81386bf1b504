/*
 * Drives a toggleable fireplace. Four endless yoyo tweens wobble separate factors, and their sum
 * sets the glow and highlight alpha, scaled by a fade factor that the show and hide tweens move
 * between 0 and 1. playEE flips the lit state but ignores requests while a show or hide tween is
 * still running. applyCurrentState sets the same state instantly, without tweens or sound. Ember
 * emission and a one-shot sound follow each tweened change.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using Advent.Core;

public class FireplaceFlicker : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    public SpriteRenderer flames;
    public SpriteRenderer glow;
    public SpriteRenderer highlights;
    public ParticleSystem embers;
    public bool isActive = false;
    /// <summary>
    /// Set by showEE and hideEE, and cleared only when their one-second fade tween completes.
    /// </summary>
    private bool isAnimating = false;

    public float durationOne = 2f;
    public float durationTwo = 2f;
    public float durationThree = 2f;
    public float durationFour = 2f;
    private float fadeFactor = 1f;
    private float flameFactorOne = 0.15f;
    private float flameFactorTwo = 0.15f;
    private float flameFactorThree = 0.15f;
    private float flameFactorFour = 0.15f;

    public Ease EaseOne;
    public Ease EaseTwo;
    public Ease EaseThree;
    public Ease EaseFour;

    public AudioClip turnOn;
    public AudioClip turnOff;
    private Color tempColor;
    private float sineFrequency;

	private void Awake()
	{
        DOTween.Init();
        // Each factor swings from 0.15 to 0.25 and back forever, with its own duration and ease,
        // so the factors drift out of step.
        DOTween.To(() => flameFactorOne, x => flameFactorOne = x, 0.25f, durationOne).SetLoops(-1, LoopType.Yoyo).SetEase(EaseOne);
        DOTween.To(() => flameFactorTwo, x => flameFactorTwo = x, 0.25f, durationTwo).SetLoops(-1, LoopType.Yoyo).SetEase(EaseTwo);
        DOTween.To(() => flameFactorThree, x => flameFactorThree = x, 0.25f, durationThree).SetLoops(-1, LoopType.Yoyo).SetEase(EaseThree);
        // Only this tween carries the OnUpdate, so flameUpdate runs once per update of this tween
        // rather than once per factor.
        DOTween.To(() => flameFactorFour, x => flameFactorFour = x, 0.25f, durationFour).OnUpdate(flameUpdate).SetLoops(-1, LoopType.Yoyo).SetEase(EaseFour);
    }

	void Update () {
	}

    public int playEE()
    {
        // Returns the resulting state, 1 for lit and 0 for out; during a fade the current state is
        // reported unchanged.
        if (!isAnimating)
        {
            if (!isActive)
            {
                showEE();
                return 1;
            }
            else
            {
                hideEE();
                return 0;
            }
        }
        else
        {
            if (isActive)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    private void showEE()
    {
        flames.DOFade(1f, 1f);
        DOTween.To(() => fadeFactor, x => fadeFactor = x, 1f, 1f).OnComplete(fireDoneAnimating);
        isActive = true;
        isAnimating = true;
        playSound(turnOn);

        if (embers)
        {
            embers.emissionRate = 20f;
        }
    }

    /// <summary>
    /// We always want to play at sfxPlayer, so we call that directly
    /// </summary>
    /// <param name="audioClip"></param>
    private void playSound(AudioClip audioClip)
    {
        if (audioClip != null)
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(audioClip);
        }
    }

    private void hideEE()
    {
        flames.DOFade(0f, 1f);
        DOTween.To(() => fadeFactor, x => fadeFactor = x, 0f, 1f).OnComplete(fireDoneAnimating);
        isActive = false;
        isAnimating = true;
        playSound(turnOff);

        if (embers)
        {
            embers.emissionRate = 0f;
        }
    }

    private void fireDoneAnimating()
    {
        isAnimating = false;
    }

    public void flameUpdate()
    {
        tempColor = new Color(1f, 1f, 1f, 1f);
        // Alpha is the sum of the four factors times fadeFactor: all at 0.15 gives 0.6, all at
        // 0.25 gives 1.0, and a fadeFactor of 0 hides the glow and highlights entirely.
        tempColor.a = (flameFactorOne + flameFactorTwo + flameFactorThree + flameFactorFour) * (fadeFactor);
        glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, tempColor.a);
        highlights.color = new Color(highlights.color.r, highlights.color.g, highlights.color.b, tempColor.a);    
    }

    void OnDestroy() {
        // KillAll stops every DOTween tween in play, including the looping ones started in Awake.
        DOTween.KillAll();
    }
        
    /// <summary>
    /// Modifies components to match the given state, without using tweens
    /// Used to modify this effect's appearance without needing to press play/do a tween
    /// </summary>
    /// <param name="apply"></param>
    public void applyCurrentState(int apply)
    {
        if (apply == 0)
        {
            // Setting fadeFactor directly lets the next flameUpdate apply the new alpha, since the
            // flicker tweens keep running.
            fadeFactor = 0;
            flames.color = new Color(1f, 1f, 1f, 0);
            if (embers) {
                embers.emissionRate = 0f;
            }
            isActive = false;
        }
        else
        {
            //UPDATE FADE FACTOR
            fadeFactor = 1;
            flames.color = new Color(1f, 1f, 1f, 1f);
            if (embers) {
                embers.emissionRate = 20f;
            }
            isActive = true;
        }
    }
}
