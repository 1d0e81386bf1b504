/*
 * Shows the touch or keyboard hint depending on whether the device is handheld. The first player
 * movement starts a single delayed fade of the CanvasGroup, and fadingOut blocks any repeats.
 * SkiGameController.OnReset restores full opacity and rearms the fade. Both static event
 * subscriptions are removed in OnDestroy. On handheld devices with the stored always-display
 * setting on, the fade stops at alwaysVisibleAlpha instead of zero.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControlsHint : MonoBehaviour
{
    public GameObject touchScreenControls;
    public GameObject keyboardControls;
    public float waitTime;
    public float fadeTime;
    public float alwaysVisibleAlpha = 0.5f;

    private CanvasGroup cg;
    private bool fadingOut = false;
    private bool completedFadeOut = false;

    private void Awake()
    {
        Player.OnPlayerMovementDetected += FadeOutHint;
        SkiGameController.OnReset += Reset;
        // A CanvasGroup must be on this object, since Reset, the fade and the toggle all write its
        // alpha.
        cg = GetComponent<CanvasGroup>();
        cg.alpha = 1;
        bool isMobile = UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld;
        touchScreenControls.SetActive(isMobile);
        keyboardControls.SetActive(!isMobile);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Reset()
    {
        cg.alpha = 1;
        fadingOut = false;
        Show();
    }

    // Called on object destruction
    void OnDestroy()
    {
        // Static events would otherwise keep calling into this destroyed component.
        Player.OnPlayerMovementDetected -= FadeOutHint;
        SkiGameController.OnReset -= Reset;
    }

    private void FadeOutHint()
    {
        if (!fadingOut)
        {
            StartCoroutine(BeginFadeoutSequence());
            // Movement events after this are ignored until Reset clears the flag.
            fadingOut = true;
        }
    }

    public void ToggleMobileHintAlwaysVisible(bool alwaysVisible)
    {
        // Ignored until a fade has finished, so it does not compete with the fade tween.
        if (completedFadeOut)
        {
            cg.alpha = alwaysVisible ? alwaysVisibleAlpha : 0;
        }
    }

    private IEnumerator BeginFadeoutSequence()
    {
        bool isMobile = UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld;
        // The setting is read once, when the sequence starts; later changes go through
        // ToggleMobileHintAlwaysVisible.
        bool alwaysVisible = isMobile && StorageInterface.Storage.GetBool("SkiGame_AlwaysDisplay_MobileControls");

        yield return new WaitForSeconds(waitTime);
        // Tweens alpha from its current value to the target over fadeTime seconds, e.g. 1 down to
        // the default 0.5 when always visible.
        cg.DOFade(alwaysVisible ? alwaysVisibleAlpha : 0, fadeTime).OnComplete(() =>
        {
            completedFadeOut = true;
        });
    }
}
