/*
 * A sliding on/off switch whose handle moves between two x positions inside the fill image while
 * the on and off labels cross-fade. Toggle flips the state, tweens with DOTween and then fires the
 * matching UnityEvent. ForceToggleState snaps without a tween and fires events only when asked.
 * Setup computes the positions once, on first need.
 */
using Advent.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleSwitch : MonoBehaviour
{
    [SerializeField] private float toggleSpeed = 1f;
    [SerializeField] private Image fillImage;
    [SerializeField] private GameObject handleImage;
    [SerializeField] private TextMeshProUGUI offText;
    [SerializeField] private TextMeshProUGUI onText;
    
    /// <summary>
    /// The state is set in the inspector and applied on Start without firing events.
    /// </summary>
    [SerializeField] private bool isOn = true;

    public UnityEvent OnToggleSwitchOnEvents;
    public UnityEvent OnToggleSwitchOffEvents;

    private RectTransform handleTransform;
    private float leftPos;
    private float rightPos;

    private void Start()
    {
        Setup();
        ForceToggleState(isOn, false);
    }

    private void Setup()
    {
        // Runs once; later calls return early.
        if (handleTransform != null)
        {
            return;
        }

        handleTransform = handleImage.GetRectTransform();
        // A left pivot makes anchoredPosition.x the handle's left edge, which both positions are
        // measured from.
        handleTransform.pivot = new Vector2(0f, 0.5f);
        leftPos = handleTransform.anchoredPosition.x;
        // This mirrors the left margin on the right side. A fill 100 wide, leftPos 4 and a handle
        // 30 wide give rightPos 100 - 4 - 30 = 66.
        rightPos = fillImage.gameObject.GetRectTransform().rect.width - leftPos - handleTransform.rect.width;
    }

    public void Toggle()
    {
        isOn = !isOn;

        AnimateToggle(isOn);
        
        if (isOn)
        {
            OnToggleSwitchOnEvents?.Invoke();
        }
        else
        {
            OnToggleSwitchOffEvents?.Invoke();
        }
    }

    public void ForceToggleState(bool on)
    {
        // Lets a caller force the state before Start has run.
        if (handleTransform == null)
        {
            Setup();
        }
        
        isOn = on;

        if (isOn)
        {
            offText.alpha = 0f;
            onText.alpha = 1f;
            
            handleTransform.anchoredPosition = new Vector2(rightPos, handleTransform.anchoredPosition.y);
        }
        else
        {
            offText.alpha = 1f;
            onText.alpha = 0f;
            
            handleTransform.anchoredPosition = new Vector2(leftPos, handleTransform.anchoredPosition.y);
        }
    }

    public void ForceToggleState(bool on, bool callEvents)
    {
        ForceToggleState(on);

        if (callEvents)
        {
            if (on)
            {
                OnToggleSwitchOnEvents?.Invoke();
            }
            else
            {
                OnToggleSwitchOffEvents?.Invoke();
            }
        }
    }

    private void AnimateToggle(bool isOn)
    {
        // Turning on fades offText to 0 and onText to 1, and moves the handle right, each over
        // toggleSpeed seconds.
        float onValue = isOn ? 0f : 1f;
        float offValue = isOn ? 1f : 0f;
        
        float handlePos = isOn ? rightPos : leftPos;

        offText.DOFade(onValue, toggleSpeed);
        onText.DOFade(offValue, toggleSpeed);
        handleTransform.DOAnchorPosX(handlePos, toggleSpeed);
    }

    private void UpdateStateText()
    {
        onText.gameObject.SetActive(isOn);
        offText.gameObject.SetActive(!isOn);
    }
}
