/*
 * Hides a TextMeshPro label's text on Awake, then types it back in with DOTween's DOText over
 * AnimationDuration seconds. This happens on each enable when RunOnEnable is set, or whenever
 * Animate is called.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Advent.Core
{
    public class AnimateText : MonoBehaviour
    {
        [SerializeField]
        private float AnimationDuration = 2f;
        [SerializeField]
        private bool RunOnEnable = true;

        private string TextToAnimate;
        private TextMeshProUGUI text;

        private void Awake()
        {
            // Awake runs before the first OnEnable, so the text is captured and cleared before any
            // animation starts; without a TextMeshProUGUI, Animate does nothing.
            text = GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                TextToAnimate = text.text;
                text.text = "";
            }
        }

        private void OnEnable()
        {
            if (RunOnEnable)
            {
                Animate();
            }
        }

        public void Animate()
        {
            if (text == null)
            {
                return;
            }

            text.DOText(TextToAnimate, AnimationDuration);
        }
    }
}
