/*
 * Drives the fade overlay for screen changes. FadeIn tweens the overlay to fadeColor over
 * fadeTime, and FadeOut tweens it to the same color at zero alpha. Both make the overlay block
 * raycasts until their tween completes, and both first rebuild a screen-sized render texture
 * shared by the render camera and the raw image. Callers wait TotalFadeInTime or TotalFadeOutTime
 * for each phase.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Debug = System.Diagnostics.Debug;

public class ScreenTransition : MonoBehaviour
{
    public Image fadeOverlay;
    public Image darkeningOverlay;
    public Color fadeColor = Color.white;
    public ParticleSystem fadeEffectSnowParticles;
    public float fadeTime;
    public float snowRate;
    public float snowwait;

    public Color darkenColor;
    public float darkenTime;

    public Camera renderCamera;
    public RawImage renderImage;

    RenderTexture rt;

    /// <summary>
    /// Both equal snowwait plus fadeTime; e.g. snowwait 0.5 and fadeTime 1 give 1.5 seconds.
    /// </summary>
    public float TotalFadeInTime => snowwait + fadeTime;
    public float TotalFadeOutTime => snowwait + fadeTime;

    void InitializeRT()
    {
        if (renderCamera != null && renderImage != null)
        {
            // The previous texture is released before a new one replaces it, since every fade call
            // builds a fresh one.
            if (rt != null)
            {
                rt.Release();
            }

            //render image doesn't support alpha so we need a new rt to make a whole blacked out block
            //ez way to match raw image raycast block
            renderImage.texture = renderCamera.targetTexture = rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
            // Both are forced on here; Update turns them off again on the first frame with no snow
            // particles.
            renderImage.enabled = true;
            renderCamera.enabled = true;
        }
    }

    void Update()
    {
        renderImage.enabled = renderCamera.enabled = fadeEffectSnowParticles.particleCount != 0;
    }

    void OnDestroy()
    {
        // Releases the render texture this component created.
        if (rt != null)
        {
            rt.Release();
        }
    }

    public void FadeIn()
    {
        // Raycasts are blocked first, so input is held off until the tween finishes.
        EnableScreenBlock();
        InitializeRT();
        StartCoroutine(fadetoblack());
    }

    IEnumerator fadetowhite()
    {
        // Enable snow
        TurnOnSnow();

        // Darken Overlay
        darkeningOverlay.DOColor(darkenColor, darkenTime);

        // Wait
        yield return new WaitForSeconds(snowwait);

        //Fade Overlay into white
        fadeOverlay.DOColor(fadeColor, fadeTime).OnComplete(() => {
            // Snow off
            TurnOffSnow();
            DisableScreenBlock();
        });

    }

    IEnumerator fadetoblack()
    {
        // The overlay reaches fadeColor after fadeTime and then stops blocking raycasts; the
        // coroutine itself ends after one frame.
        fadeOverlay.DOColor(fadeColor, fadeTime).OnComplete(() =>
        {
            DisableScreenBlock();
        });
        yield return null;
    }

    public void FadeOut()
    {
        EnableScreenBlock();
        InitializeRT();
        StartCoroutine(fadeoutfromblack());
    }

    IEnumerator fadeoutfromwhite()
    {
        // Enable snow
        TurnOnSnow();

        //do this to make sure the particles spawn off screen and have time to fall
        fadeEffectSnowParticles.Simulate(1f);
        fadeEffectSnowParticles.Play();
        
        // Darken Overlay
        darkeningOverlay.color = darkenColor;

        //Make overlay clear
        Color targetcolor = new Color(
            fadeColor.r,
            fadeColor.g,
            fadeColor.b,
            0f
        );

        fadeOverlay.DOColor(targetcolor, fadeTime + snowwait).OnComplete(() => {
            TurnOffSnow();
            DisableScreenBlock();
        });

        // Wait
        yield return new WaitForSeconds(snowwait);

        // Undarken Overlay
        darkeningOverlay.DOColor(Color.clear, darkenTime);    
    }

    IEnumerator fadeoutfromblack()
    {
        //Make overlay clear
        Color targetcolor = new Color(
            fadeColor.r,
            fadeColor.g,
            fadeColor.b,
            0f
        );

        // Only alpha goes to 0, so the hue doesn't shift while fading. The tween lasts fadeTime
        // plus snowwait, matching TotalFadeOutTime, and then stops snow and unblocks input.
        fadeOverlay.DOColor(targetcolor, fadeTime + snowwait).OnComplete(() => {
            TurnOffSnow();
            DisableScreenBlock();
        });

        yield return null;
    }

    void TurnOnSnow()
    {
        var snowEmssion = fadeEffectSnowParticles.emission;
        snowEmssion.rateOverTime = snowRate;
    }

    void TurnOffSnow()
    {
        var snowEmssion = fadeEffectSnowParticles.emission;
        // A zero rate stops new flakes but lets existing ones finish falling, and Update hides the
        // render once none are left.
        snowEmssion.rateOverTime = 0f;
    }

    void EnableScreenBlock()
    {
        // The overlay catching raycasts is what stops clicks from reaching the UI beneath it
        // during a fade.
        fadeOverlay.raycastTarget = true;
    }
    void DisableScreenBlock()
    {
        fadeOverlay.raycastTarget = false;
    }

    void TurnOnRTAndCamera()
    {
        renderImage.enabled = renderCamera.enabled = true;
    }

    void TurnOffRTAndCamera()
    {
        renderImage.enabled = renderCamera.enabled = false;
    }
}
