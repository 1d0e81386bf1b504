/*
 * Places the RectTransform with its left edge on the parent's right edge and tweens it linearly to
 * endPositionX. It then pauses, snaps back and repeats forever.
 */
using Advent.Core;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Animates Snoopy and Woodstock running on the bottom of the screen.
/// </summary>
public class SnoopyWalking : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas;

    [SerializeField]
    private float speed = 333.5f;

    [SerializeField]
    private float waitTimeMin = 3.5f;

    [SerializeField]
    private float waitTimeMax = 4.5f;

    [SerializeField]
    private float endPositionX = -4255f;

    private float duration;
    private RectTransform rectTransform;
    private Sequence sequence;

    void Start()
    {
        rectTransform = GeneralUtils.GetRectTransform(this);
        rectTransform.pivot = new Vector2(0f, 0f);
        rectTransform.anchorMin = new Vector2(1f, 0f);
        rectTransform.anchorMax = new Vector2(1f, 0f);
        // Time for the run at constant speed: 4255 / 333.5 gives about 12.76 seconds.
        duration = Mathf.Abs(endPositionX / speed);
        Reset();
    }

    public void StartAnimation()
    {
        if (sequence != null)
        {
            // A sequence that already exists is restarted only if it is playing; otherwise this
            // call does nothing.
            sequence.Restart(onlyIfPlaying: true);
            return;
        }

        sequence = DOTween.Sequence();
        sequence.Append(rectTransform.DOAnchorPosX(endPositionX, duration).SetEase(Ease.Linear));
        // The pause is drawn once, when the sequence is built, so every loop waits the same time.
        sequence.AppendInterval(UnityEngine.Random.Range(waitTimeMin, waitTimeMax));
        sequence.AppendCallback(()=>
        {
            Reset();
        });
        sequence.SetLoops(-1);
    }

    private void Reset()
    {
        rectTransform.anchoredPosition = new Vector2(0, rectTransform.anchoredPosition.y);
    }
}
