/*
 * Fills and fades in a modal for a locked daily bauble whenever the ShowLockedBaublePopup event
 * delivers a day number. It subscribes only while enabled, and the public ToggleModal can also
 * close it.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class BaubleLockedPopupManager : MonoBehaviour
{
    public static string SHOW_LOCKED_BAUBLE_POPUP = "ShowLockedBaublePopup";

    [SerializeField] DailyPromptData data;
    [SerializeField] CanvasGroup container;
    [SerializeField] float fadeTime = 0.5f;

    [Header("Modal")]
    [SerializeField] Image icon;
    [SerializeField] TextMeshProUGUI text;
    [SerializeField] TextMeshProUGUI baubleText;

    void Start()
    {
        container.alpha = 0f;
        container.interactable = false;
        container.blocksRaycasts = false;
    }

    private void OnEnable()
    {
        EventManager.instance.AddEventListener(SHOW_LOCKED_BAUBLE_POPUP, ShowPopup);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveEventListener(SHOW_LOCKED_BAUBLE_POPUP, ShowPopup);
    }

    void ShowPopup(object e)
    {
        int day = (int)e;
        // Day is 1-based, so day 1 reads index 0; zero, negatives or values past the list count
        // are ignored and the popup stays hidden.
        if (day <= 0 || day > data.dailyPrompts.Count)
        {
            return;
        }

        DailyPromptDayInfo promptData = data.dailyPrompts[day - 1];
        icon.sprite = promptData.sprite;
        text.text = promptData.text;
        baubleText.text = day.ToString();

        ToggleModal(true);
    }

    public void ToggleModal(bool show)
    {
        float endValue = show ? 1f : 0f;

        //interactions on/off
        container.interactable = show;
        // Input switches at once while the fade runs over fadeTime, so a closing popup stops
        // taking clicks before it is fully transparent.
        container.blocksRaycasts = show;

        //animate
        container.DOFade(endValue, fadeTime);
    }
}
