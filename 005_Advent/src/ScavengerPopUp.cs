/*
 * Slides a notice panel in from the side, holds it, and slides it back out each time a find is
 * announced. Start builds one reusable DOTween sequence, UpdateText sets the label, fires the
 * checkmark animation and replays the sequence, and OnDestroy kills the sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DG.Tweening;

public class ScavengerPopUp : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI myText;
    public CanvasGroup myCanvasGroup;

    private Sequence PopUpSequence;
    public Animator Checkmark;

    [SerializeField] RectTransform scavengerPopup_t;
    private Vector2 hiddenPosition;
    private Vector2 extendedPosition;

    [SerializeField] float expandDuration = 0.75f;
    [SerializeField] float popupDuration = 4f;

    public void Start()
    {
        // The hidden x is 1.5 times the panel width, e.g. a 200-wide panel hides at x 300. The
        // shown x is -10, and both keep the current y.
        hiddenPosition = new Vector2(scavengerPopup_t.rect.width * 1.5f, scavengerPopup_t.anchoredPosition.y);
        extendedPosition = new Vector2(-10f,scavengerPopup_t.anchoredPosition.y);
        scavengerPopup_t.anchoredPosition = hiddenPosition;

        PopUpSequence = DOTween.Sequence()
		.Append(scavengerPopup_t.DOAnchorPos(extendedPosition, expandDuration))
        .AppendInterval( popupDuration )
        .Append(scavengerPopup_t.DOAnchorPos(hiddenPosition, expandDuration));

        // With auto-kill off the sequence survives its own completion, so Restart can replay it on
        // every find; a restart mid-play begins again from the hidden spot.
        PopUpSequence.Pause().SetAutoKill(false);
    }

    public void UpdateText(string myString)
    {
        myText.text = myString;
        Checkmark.SetTrigger("Transition");
        PopUpSequence.Restart();
    }

    private void OnDestroy()
    {
        PopUpSequence.Kill();
    }
}
