/*
 * Slides a saved banner into view each time the BuilderSaved event fires: Start builds one
 * reusable tween sequence and DisplayMessage restarts it.
 */
using Advent.Core;
using UnityEngine;
using DG.Tweening;

public class BuilderSavedMessage : MonoBehaviour
{
    public static string BUILDER_SAVED_EVENT = "BuilderSaved";

    private RectTransform rectTransform;

    public float speed = 0.5f;
    public float displayTime = 2f;
    public float topOffset = 14f;

    private float lowestPos;
    private Sequence sequence;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        EventManager.instance.AddEventListener(BUILDER_SAVED_EVENT, DisplayMessage);
    }

    void Start()
    {
        // The target Y clears the scaled height plus topOffset, so height 40, scale 1 and offset
        // 14 give -54.
        lowestPos = -(rectTransform.rect.height * rectTransform.localScale.y) - topOffset;
        sequence = DOTween.Sequence();
        // Kept alive after completion so Restart can replay it on every save.
        sequence.SetAutoKill(false);
        sequence.Append(rectTransform.DOAnchorPosY(lowestPos, speed, false).SetEase(Ease.OutSine));
        sequence.AppendInterval(displayTime);
        sequence.Append(rectTransform.DOAnchorPosY(0f, speed, false).SetEase(Ease.InSine));
        sequence.Rewind();
    }

    void OnDestroy()
    {
    }

    void DisplayMessage(object e)
    {
        sequence.Restart();
    }
}
