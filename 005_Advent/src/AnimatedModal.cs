/*
 * Fades a modal in every time it is enabled. The CanvasGroup alpha tweens from 0 to 1 over
 * fadeDuration, and input stays blocked until the tween completes. An overlay Image that is not
 * yet active is switched on and faded back up to its own alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(CanvasGroup))]
public class AnimatedModal : MonoBehaviour
{
    [SerializeField] private Image overlay;
    [SerializeField] private float fadeDuration = 1.5f;
    private CanvasGroup canvasGroup;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
        }
    }

    private void OnEnable()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        if (overlay != null && !overlay.isActiveAndEnabled)
        {
            // The overlay's stored alpha is the fade target, so an authored 0.6 tweens from 0 to
            // 0.6 instead of to full opacity.
            var alpha = overlay.color.a;
            overlay.color = new Color(overlay.color.r, overlay.color.g, overlay.color.b, 0f);
            overlay.gameObject.SetActive(true);
            overlay.DOFade(alpha, fadeDuration);   
        }

        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.DOFade(1f, fadeDuration).OnComplete(OnAnimationComplete);
    }

    private void OnAnimationComplete()
    {
        canvasGroup.interactable = true;
    }
}
