using DG.Tweening;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// The text panel of an onboarding step that points at something on screen. Callers hide it
    /// (alpha 0) while the camera scrolls; AdjustPosition then places it beside its target, on the
    /// side away from where its arrow points, and fades it in.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class OnboardingPanel : MonoBehaviour
    {
        public SpecialPositioningOptions positioning = SpecialPositioningOptions.PointToRectTransform;
        [Tooltip("The highlighted UI element (PointToRectTransform).")]
        public RectTransform targetRect;
        [Tooltip("The world object pointed at (PointToTransform).")]
        public Transform targetTransform;
        [Tooltip("The way the panel's arrow points, towards its target.")]
        public ArrowDirection arrowDirection = ArrowDirection.Down;
        public float spacing = 20f;
        [Tooltip("Anchored position used on mobile devices (ManualMobilePositioning).")]
        public Vector2 mobilePosition;
        public float fadeTime = 0.5f;

        public void AdjustPosition()
        {
            RectTransform panel = (RectTransform)transform;
            if (positioning == SpecialPositioningOptions.ManualMobilePositioning && DeviceUtils.isMobileDevice())
            {
                panel.anchoredPosition = mobilePosition;
            }
            else if ((positioning == SpecialPositioningOptions.PointToRectTransform || positioning == SpecialPositioningOptions.ManualMobilePositioning) && targetRect != null)
            {
                PlaceBeside(panel, targetRect.position, Vector2.Scale(targetRect.rect.size, targetRect.lossyScale));
            }
            else if (positioning == SpecialPositioningOptions.PointToTransform && targetTransform != null && Camera.main != null)
            {
                PlaceBeside(panel, Camera.main.WorldToScreenPoint(targetTransform.position), Vector2.zero);
            }

            gameObject.GetOrAddComponent<CanvasGroup>().DOFade(1f, fadeTime);
        }

        // The arrow points at the target, so a panel whose arrow points down sits above it.
        void PlaceBeside(RectTransform panel, Vector3 target, Vector2 targetSize)
        {
            Vector2 panelSize = Vector2.Scale(panel.rect.size, panel.lossyScale);
            Vector3 away = arrowDirection == ArrowDirection.Down ? Vector3.up : arrowDirection == ArrowDirection.Up ? Vector3.down
                : arrowDirection == ArrowDirection.Left ? Vector3.right : Vector3.left;
            float gap = (arrowDirection == ArrowDirection.Up || arrowDirection == ArrowDirection.Down)
                ? (targetSize.y + panelSize.y) / 2f : (targetSize.x + panelSize.x) / 2f;
            panel.position = new Vector3(target.x, target.y, panel.position.z) + away * (gap + spacing);
        }
    }
}
