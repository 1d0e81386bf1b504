/*
 * End-of-level modal that shows the target and user biscuits, the star count and the chef notes.
 * Setup must run before ShowModal, because it stores the grade report and finds the overlay's
 * CanvasGroup that the animation fades. ShowModal fades the modal and overlay in, then plays a
 * DOTween sequence that cycles the remaining chef notes, fades them out and reveals the stars. The
 * button handlers only raise the matching UnityEvents for listeners to handle.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BiscuitDecoratorGameCompletionModal : MonoBehaviour
{
    [SerializeField] private Image targetBiscuitImage;
    [SerializeField] private RawImage userBiscuitImage;
    [SerializeField] private GameObject blueRibbon;
    [SerializeField] private GameObject regularButtons, lastLevelButtons;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private string notPerfectHeaderText, perfectHeaderText;
    [SerializeField] private TextMeshProUGUI headerText;

    [Header("Animation Toggles")]
    [SerializeField] private float modalWaitTime = 1;
    [SerializeField] private float modalFadeTime = 1;
    [SerializeField] private float fadeTime = 1;
    [SerializeField] private float textWaitTime = 1;
    [SerializeField] private float starGroupWaitTime = 1;
    
    [Header("Animated Text Components")]
    [SerializeField] private TextMeshProUGUI notesText;
    [SerializeField] private CanvasGroup notesGroup;
    [SerializeField] private CanvasGroup starsGroup;
    [SerializeField] private GameObject[] stars;

    private CanvasGroup overlayCanvasGroup;
    private BiscuitGradeReport report;
    public UnityEvent onNextLevel;
    public UnityEvent onPlayAgain;
    public UnityEvent onSelectLevel;
    public UnityEvent onShare;

    public void Start()
    {
        // Starts fully hidden and non-interactive until ShowModal fades it in.
        DisableAndHideCanvasGroup(canvasGroup);
    }

    public void Setup(int level, BiscuitGradeReport gradeReport, Texture2D userTexture, Sprite targetSprite, GameObject overlay)
    {
        report = gradeReport;
        // Level is a zero-based index and is shown one-based.
        levelText.text = (level + 1).ToString();
        // The first saying is shown at once and removed from the report's list, so the animation
        // loop cycles only the rest; at least one saying is required here.
        notesText.text = gradeReport.chefSayings[0];
        gradeReport.chefSayings.RemoveAt(0);
        notesGroup.gameObject.SetActive(true);
        notesGroup.alpha = 1;
        targetBiscuitImage.sprite = targetSprite;
        userBiscuitImage.texture = userTexture;
        // Stars start invisible and are faded in at the end of the report animation.
        starsGroup.alpha = 0;
        starsGroup.gameObject.SetActive(true);
        SetStars(gradeReport.stars);
        overlay.SetActive(true);
        overlayCanvasGroup = overlay.GetComponent<CanvasGroup>();
        blueRibbon.SetActive(gradeReport.blueRibbonAwarded);
        // Either a ribbon or three stars earns the perfect header.
        if (gradeReport.blueRibbonAwarded || gradeReport.stars == 3)
        {
            headerText.SetText(perfectHeaderText);
        }
        else
        {
            headerText.SetText(notPerfectHeaderText);
        }
        // Level 29 gets the last-level button set instead of the regular one.
        if (level == 29)
        {
            regularButtons.SetActive(false);
            lastLevelButtons.SetActive(true);
        }
        else
        {
            regularButtons.SetActive(true);
            lastLevelButtons.SetActive(false);
        }
    }

    public void ShowModal()
    {
        StartCoroutine(ShowAnimation());
    }

    public IEnumerator ShowAnimation()
    {
        DisableAndHideCanvasGroup(canvasGroup);
        DisableAndHideCanvasGroup(overlayCanvasGroup);
        yield return new WaitForSeconds(modalWaitTime);
        
        Tween fadeTween = canvasGroup.DOFade(1, modalFadeTime);
        overlayCanvasGroup.DOFade(1, modalFadeTime);
        // The overlay blocks clicks right away, while the modal itself only becomes interactive
        // after its fade completes.
        overlayCanvasGroup.blocksRaycasts = true;
        yield return fadeTween.WaitForCompletion();
        
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        StartCoroutine(StartGameReportAnimation());
    }

    private IEnumerator StartGameReportAnimation()
    {
        // The timeline is an initial wait, then for each remaining saying a fade out, a text swap,
        // a fade in and a hold; finally the notes fade out, a wait follows and the stars fade in.
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(textWaitTime);
        foreach (string note in report.chefSayings)
        {
            Sequence subSequence = DOTween.Sequence();
            subSequence.Append(notesText.DOFade(0, fadeTime).SetEase(Ease.OutSine));
            // The callback runs between the two fades, so the text changes while it is invisible.
            subSequence.AppendCallback(() => { SetChefNote(note); });
            subSequence.Append(notesText.DOFade(1, fadeTime).SetEase(Ease.InSine));
            subSequence.AppendInterval(textWaitTime);
            sequence.Append(subSequence);
        }
        sequence.Append(notesGroup.DOFade(0, fadeTime).SetEase(Ease.OutSine));
        sequence.AppendInterval(starGroupWaitTime);
        sequence.Append(starsGroup.DOFade(1, fadeTime).SetEase(Ease.InSine));

        yield return sequence.WaitForCompletion();
    }
    
    private void SetChefNote(string note)
    {
        notesText.text = note;
    }

    private void DisableAndHideCanvasGroup(CanvasGroup cg)
    {
        cg.alpha = 0;
        cg.blocksRaycasts = false;
        cg.interactable = false;
    }

    private void SetStars(int starsUnlocked)
    {
        // Shows the first starsUnlocked stars and hides the rest; values above the array length
        // show all of them.
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < starsUnlocked)
            {
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
    }

    public void OnPlayAgainClicked()
    {
        // Each handler only raises its event, and a null event is skipped.
        if (onPlayAgain != null)
        {
            onPlayAgain.Invoke();
        }
    }
    
    public void OnNextLevelClicked()
    {
        if (onNextLevel != null)
        {
            onNextLevel.Invoke();
        }
    }

    public void OnSelectLevelClicked()
    {
        if (onSelectLevel != null)
        {
            onSelectLevel.Invoke();
        }
    }

    public void OnShareClicked()
    {
        if (onShare != null)
        {
            onShare.Invoke();
        }
    }
}
