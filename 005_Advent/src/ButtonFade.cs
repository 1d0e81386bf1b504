/*
 * Plays a one-shot dismiss animation on a clicked button. OnClick fires OnClickAction, then starts
 * coroutines that fade the CanvasGroup from 1 to 0 and shrink the transform to 0.8 of its current
 * scale, each over half a second, and stops the group taking input. Reset reverses this: it stops
 * whichever coroutines are still running, restores unit scale and input, and fades alpha back in.
 * The isFading and isScaling flags plus the stored Coroutine handles are what let Reset stop only
 * what is still running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ButtonFade : MonoBehaviour
{
    public Button button;
    public Image image;
    public CanvasGroup canvasGroup;
    /// <summary>
    /// Fade and Scale are read at click time and pick which animations Animate starts.
    /// </summary>
    public bool Fade = true;
    public bool Scale = true;

    float fadeDuration = 0.5f;
    float scaleDuration = 0.5f;
    
    private float fadeTimer = 0f;
    private bool isFading = false;

    private bool isScaling = false;
    private float scaleTimer = 0f;

    private Coroutine fadeCoroutine;
    private Coroutine scaleCoroutine;

    public System.Action OnClickAction;

    private void Awake()
    {
        // Inspector references take priority, and each empty slot falls back to the component of
        // that type on the same GameObject.
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        button.onClick.AddListener(OnClick);
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    private void OnClick()
    {
        OnClickAction?.Invoke();

        Animate();

        // Input is switched off once the animations start, so a second click cannot start
        // overlapping coroutines; only Reset switches it back on.
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    private void Animate()
    {
        if (Fade)
        {
            fadeCoroutine = StartCoroutine(FadeOut());
        }
        if (Scale)
        {
            scaleCoroutine = StartCoroutine(ScaleDown());
        }
    }

    public void Reset()
    {
        if (isFading)
        {
            // Stop the running fade so it does not keep writing alpha alongside FadeIn.
            StopCoroutine(fadeCoroutine);
        }
        if (isScaling)
        {
            StopCoroutine(scaleCoroutine);
        }
        
        // The flags must be cleared here because a stopped coroutine never reaches its own
        // isFading = false line.
        fadeTimer = 0f;
        scaleTimer = 0f;
        isFading = false;
        isScaling = false;

        fadeCoroutine = StartCoroutine(FadeIn());

        // Reset scale to original size
        transform.localScale = Vector3.one;

        // Reset interactability
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    IEnumerator FadeIn()
    {
        isFading = true;
        fadeTimer = 0f;
        Color startColor = image.color;

        // The fade is driven by a timer, so it lasts about 0.5 seconds whatever the frame rate,
        // e.g. about 30 frames at 60 fps. The last step can push fadeTimer / fadeDuration past 1,
        // which Mathf.Lerp clamps, and the line after the loop pins the exact end value.
        while (fadeTimer < fadeDuration)
        {
            fadeTimer += Time.deltaTime;
            float alpha = Mathf.Lerp(0f, 1f, fadeTimer / fadeDuration);
            canvasGroup.alpha = alpha;
            yield return null;
        }

        canvasGroup.alpha = 1f;
        isFading = false;
    }

    IEnumerator FadeOut()
    {
        isFading = true;
        fadeTimer = 0f;
        Color startColor = image.color;

        while (fadeTimer < fadeDuration)
        {
            fadeTimer += Time.deltaTime;
            float alpha = Mathf.Lerp(1f, 0f, fadeTimer / fadeDuration);
            canvasGroup.alpha = alpha;
            yield return null;
        }
        canvasGroup.alpha = 0f;
        isFading = false;
    }

    IEnumerator ScaleUp()
    {
        isScaling = true;
        scaleTimer = 0f;
        Vector3 originalScale = transform.localScale;
        Vector3 targetScale = originalScale * 1.2f;

        while (scaleTimer < scaleDuration)
        {
            scaleTimer += Time.deltaTime;
            transform.localScale = Vector3.Lerp(originalScale, targetScale, scaleTimer / scaleDuration);
            yield return null;
        }

        transform.localScale = targetScale;
        isScaling = false;
    }

    IEnumerator ScaleDown()
    {
        isScaling = true;
        scaleTimer = 0f;
        Vector3 originalScale = transform.localScale;
        // The target is 0.8 times the scale the button has right now, e.g. (1,1,1) becomes
        // (0.8,0.8,0.8); Reset restores Vector3.one before the next click.
        Vector3 targetScale = originalScale * 0.8f;

        while (scaleTimer < scaleDuration)
        {
            scaleTimer += Time.deltaTime;
            transform.localScale = Vector3.Lerp(originalScale, targetScale, scaleTimer / scaleDuration);
            yield return null;
        }

        transform.localScale = targetScale;
        isScaling = false;
    }

    private void OnDestroy()
    {
        if (button != null)
        {
            // This removes every onClick listener on the Button, not only the OnClick handler
            // added in Awake.
            button.onClick.RemoveAllListeners();
        }
    }
}
