/*
 * Shows a daily prompt modal when the scene starts. Awake hides the modal first. It then opens it
 * only when all of these hold: general onboarding is recorded, the day is after day 1 and not past
 * Christmas, day-1 onboarding is done, today's activity is unvisited, and this day's prompt has
 * not been shown before. The day is then stored in PlayerPrefs. ShowDailyPromptModal fills the
 * sprite, text and ordinal date for currentDay, and shows either the action button or the locked
 * text depending on access.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;
using DisplayUnlocker;

public class DailyPromptCanvas : MonoBehaviour
{
    [SerializeField] private DailyPromptData dailyPromptData;
    [SerializeField] private GameObject dailyPromptModal;
    [SerializeField] private GameObject overlay;
    [SerializeField] private TextMeshProUGUI todayDate;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Image image;
    [SerializeField] private GameObject button;

    [Header("Upsell Items")]
    [SerializeField] private GameObject lockedText;
    [SerializeField] private GameObject UpsellPrefab;
    
    /// <summary>
    /// Assigned only inside Awake's onboarding branch; otherwise it keeps the value 0.
    /// </summary>
    private int currentDay;

    void Awake()
    {
        HideDailyPromptModal();

        // Check if onboarding has been triggered
        if (PlayerPrefs.HasKey("GENERAL_ONBOARDING"))
        {
            currentDay = DateModel.instance.CurrentCalendarDay;
            if (currentDay > 1 && !DateModel.instance.isPastChristmas())
            {
                if (PlayerPrefs.GetInt("DAY_1_ONBOARDING",0) != 1)
                {
                    return;
                }
                if (!DateModel.instance.VisitedActivities[currentDay - 1])
                {
                    //player has PLAYED so far - has not seen todays activity this session
                    if (PlayerPrefs.GetInt("LAST_DAY_PROMPT_SEEN", 0) != currentDay)
                    {
                        //player has not seen today's prompt before
                        ShowDailyPromptModal();
                        // The day is saved right after showing, so a later Awake on the same day
                        // skips the modal even if it was closed without reading.
                        PlayerPrefs.SetInt("LAST_DAY_PROMPT_SEEN", currentDay);
                    }
                    //else player has seen today's prompt already
                }
                //else player has seen today's activity already for this session
            }
        }
    }

    public void ShowDailyPromptModal()
    {
        DailyPromptDayInfo dayInfo = dailyPromptData.GetPromptForDay(currentDay);

        image.sprite = dayInfo.sprite;
        text.text = dayInfo.text;
        // Ordinal suffix: 1 and 21 take st, 2 and 22 nd, 3 and 23 rd, and everything else th, so
        // day 12 gives "December 12th".
        if (currentDay == 1 || currentDay == 21)
        {
            todayDate.text = "December " + currentDay + "st";
        }
        else if (currentDay == 2 || currentDay == 22)
        {
            todayDate.text = "December " + currentDay + "nd";
        }
        else if (currentDay == 3 || currentDay == 23)
        {
            todayDate.text = "December " + currentDay + "rd";
        }
        else
        {
            todayDate.text = "December " + currentDay + "th";
        }
        // Only days 6 and 18 set a font size; other days keep whatever size the text already has.
        if (currentDay == 6)
        {
            text.fontSize = 60;
        }
        else if (currentDay == 18)
        {
            text.fontSize = 62;
        };

        // The action button shows if the full experience is unlocked or the day is within the free
        // range, e.g. with a FinalFreemiumDay of 5, day 4 shows the button without a purchase.
        if (AccessControl.FullCalendarExperienceUnlocked() || currentDay <= AccessControl.FinalFreemiumDay)
        {
            DisplayUnlockedText();
        }
        else
        {
            DisplayLockedText();
        }
        dailyPromptModal.gameObject.SetActive(true);
        overlay.SetActive(true);
    }

    private void DisplayUnlockedText()
    {
        lockedText.SetActive(false);
        button.SetActive(true); 
    }

    private void DisplayLockedText()
    {
        lockedText.SetActive(true);
        button.SetActive(false);
    }

    public void HideDailyPromptModal()
    {
        dailyPromptModal.gameObject.SetActive(false);
        overlay.SetActive(false);
    }

    public void OnClick()
    {
        HideDailyPromptModal();
    }

    public void LearnMoreUpsell()
    {
        HideDailyPromptModal();
        Instantiate(UpsellPrefab);
    }
}
