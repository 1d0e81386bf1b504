/*
 * Shows the transition for a calendar day when SHOW_VIDEO_TRANSITION_MODAL_EVENT arrives with a
 * ShowVideoTransitionModalEvent. Locked premium days spawn the upsell modal, and an unvisited day
 * grows the overlay and then loads that day's video scene. Inside the video scene the overlay and
 * modal fade in. Otherwise the overlay grows and the modal scales up. isOpen is set only when an
 * animation ends, and ToggleAnimation reads it to choose between opening and closing.
 */
using Advent.Core;
using UnityEngine.Video;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class VideoTransitionCanvas : MonoBehaviour
{
    /// <summary>
    /// The payload must be a ShowVideoTransitionModalEvent.
    /// </summary>
    public static string SHOW_VIDEO_TRANSITION_MODAL_EVENT = "ShowVideoTransitionModal";

    [SerializeField] private RectTransform overlay;
    [SerializeField] private GameObject screenBlocker;

    [SerializeField] private GameTransitionModal gameTransitionModal;

    [SerializeField] private GameObject upsellModal;

    [SerializeField] private float overlayTotalGrowthTime = 1f;
    [SerializeField] private float modalTotalGrowthTime = 0.75f;
    [SerializeField] private float videoSceneFadeTime = 1f;

    [SerializeField] private Color overlayVideoColor;
    [SerializeField] private Color overlayGameModalColor;

    /// <summary>
    /// Zero means the scale has not been captured yet. It is captured on the first open, so later
    /// opens return to the authored scale rather than the 0.01 left by closing.
    /// </summary>
    private Vector3 initalScale = Vector3.zero;
    private bool isOpen;
    private int currentDay;
    RectTransform currentModalToShow;

    private void Start()
    {
        overlay.gameObject.SetActive(false);
        gameTransitionModal.gameObject.SetActive(false);
        ToggleScreenBlocker(false);

        // The modal that the scale-based open and close animate.
        currentModalToShow = gameTransitionModal.GetRectTransform();

        EventManager.instance.AddEventListener(SHOW_VIDEO_TRANSITION_MODAL_EVENT, ShowVideoTransitionModal);
    }

    public void ToggleAnimation()
    {
        if (isOpen)
        {
            CloseGameTransitionModal();
        }
        else
        {
            OpenGameTransitionModal();
        }
    }

    public void OpenGameTransitionModal()
    {
        if (initalScale == Vector3.zero)
        {
            initalScale = currentModalToShow.localScale;
        }

        ToggleScreenBlocker(true);

        // The overlay grows in width, then height, each over half of overlayTotalGrowthTime. The
        // modal then scales up over modalTotalGrowthTime, 1.75 s in all at the defaults.
        overlay.localScale = new Vector3(0.01f, 0.01f, 1f);
        currentModalToShow.localScale = new Vector3(0.01f, 0.01f, 1f);

        overlay.gameObject.SetActive(true);
        overlay.gameObject.GetComponent<Image>().color = overlayGameModalColor;

        Sequence seq = DOTween.Sequence();

        seq.Append(overlay.DOScaleX(1, overlayTotalGrowthTime / 2).SetEase(Ease.OutSine));
        seq.Append(overlay.DOScaleY(1, overlayTotalGrowthTime / 2).SetEase(Ease.OutSine));
        seq.AppendCallback(() =>
        {
            currentModalToShow.gameObject.SetActive(true);
        });
        seq.Append(currentModalToShow.DOScale(initalScale, modalTotalGrowthTime).SetEase(Ease.OutSine));
        seq.AppendCallback(() =>
        {
            isOpen = true;
        });
    }

    public void CloseGameTransitionModal()
    {
        Sequence seq = DOTween.Sequence();

        // Runs in reverse: the modal shrinks in both axes at once, then the overlay collapses
        // height and then width before the blocker is removed.
        seq.Append(currentModalToShow.DOScaleX(0.01f, modalTotalGrowthTime));
        seq.Join(currentModalToShow.DOScaleY(0.01f, modalTotalGrowthTime));
        seq.AppendCallback(() =>
        {
            currentModalToShow.gameObject.SetActive(false);
        });
        seq.Append(overlay.DOScaleY(0.01f, overlayTotalGrowthTime / 2));
        seq.Append(overlay.DOScaleX(0.01f, overlayTotalGrowthTime / 2));
        seq.AppendCallback(() =>
        {
            isOpen = false;
            overlay.gameObject.SetActive(false);
            ToggleScreenBlocker(false);
        });
    }

    #region Video 

    public void PlayVideoTranstionAnimation()
    {
        // Uses the same overlay growth in the video color, then leaves for the video scene; no
        // modal is shown.
        overlay.localScale = new Vector3(0.01f, 0.01f, 1f);
        overlay.gameObject.SetActive(true);

        overlay.gameObject.GetComponent<Image>().color = overlayVideoColor;

        Sequence seq = DOTween.Sequence();

        seq.Append(overlay.DOScaleX(1, overlayTotalGrowthTime / 2).SetEase(Ease.OutSine));
        seq.Append(overlay.DOScaleY(1, overlayTotalGrowthTime / 2).SetEase(Ease.OutSine));
        seq.AppendCallback(() =>
        {
            GoToVideo();
        });
    }

    private void OpenGameTransitionModal_Video()
    {
        ToggleScreenBlocker(true);

        // This path fades CanvasGroups instead of scaling.
        var overlayCG = overlay.gameObject.GetOrAddComponent<CanvasGroup>();
        overlayCG.alpha = 0;
        overlayCG.interactable = true;
        overlayCG.blocksRaycasts = true;

        overlay.gameObject.SetActive(true);

        var modalCG = gameTransitionModal.gameObject.GetOrAddComponent<CanvasGroup>();
        modalCG.alpha = 0;
        // The modal stays non-interactive until its fade finishes, so it cannot be clicked while
        // half visible.
        modalCG.interactable = false;
        modalCG.blocksRaycasts = false;

        gameTransitionModal.gameObject.SetActive(true);

        overlayCG.DOFade(1, videoSceneFadeTime);
        modalCG.DOFade(1, videoSceneFadeTime).OnComplete(() =>
        {
            modalCG.interactable = true;
            modalCG.blocksRaycasts = true;

            EventManager.instance.DispatchEvent("CloseMedia");
        });
    }

    public void CloseGameTransitionModal_Video()
    {
        // Hides at once, with no animation.
        overlay.gameObject.SetActive(false);
        gameTransitionModal.gameObject.SetActive(false);
        ToggleScreenBlocker(false);
    }
    #endregion

    public void ShowVideoTransitionModal(object e)
    {
        ShowVideoTransitionModalEvent evt = (ShowVideoTransitionModalEvent)e;

        // Returns on a null payload; a payload of another type would throw at the cast above.
        if(evt == null)
        {
            return;
        }

        currentDay = evt.day;

        // Days after AccessControl.FinalFreemiumDay show the upsell instead, unless the full
        // calendar is unlocked.
        if(!AccessControl.FullCalendarExperienceUnlocked() && currentDay > AccessControl.FinalFreemiumDay)
        {
            Instantiate(upsellModal);
            return;
        }

        gameTransitionModal.PrepareModal(currentDay);

        // VisitedActivities is 0-based, so day 1 reads index 0.
        if (!DateModel.instance.VisitedActivities[currentDay - 1])
        {
            PlayVideoTranstionAnimation();
            return;
        }

        if (evt.inVideoScene)
        {
            // Inside the video scene the modal offers a replay and fades in over the video.
            gameTransitionModal.SetReplayText("Replay Comic");
            OpenGameTransitionModal_Video();
            return;
        }

        gameTransitionModal.SetReplayText("Play Comic");
        OpenGameTransitionModal();
    }

    public void GoToVideo()
    {
        // Marks the day visited before leaving, so the next request for it shows the modal instead
        // of the video.
        DateModel.instance.visitedActivity(currentDay);
        SceneNavigator.GoToGenericVideoScene(currentDay, SceneTransitionType.CROSS_FADE);
    }

    private void ToggleScreenBlocker(bool show)
    {
        screenBlocker.SetActive(show);
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(SHOW_VIDEO_TRANSITION_MODAL_EVENT, ShowVideoTransitionModal);
    }
}

public class ShowVideoTransitionModalEvent
{
    public int day;
    public bool inVideoScene;

    /// <summary>
    /// inVideoScene defaults to false, which selects the scale animation and "Play Comic".
    /// </summary>
    public ShowVideoTransitionModalEvent(int day, bool inVideoScene = false)
    {
        this.day = day;
        this.inVideoScene = inVideoScene;
    }
}
