/*
 * Debug panel that shows DateModel's current time, calendar day, consecutive visits and day or
 * night state, and fills dropdowns with scene names and available video days. Its buttons
 * override, reset or advance the date, jump to scenes or videos, clear PlayerPrefs and quit. Each
 * date-changing action calls UpdateStatusText afterwards so the labels show the new time.
 */
using Advent.Core;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// A script for manipulating the date and jumping to settings controls
/// </summary>
public class TimeDebug : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI status;
    [SerializeField] private TextMeshProUGUI dayStatus;
    [SerializeField] private TextMeshProUGUI consecutiveVisits;
    [SerializeField] private TextMeshProUGUI dayNightStatus;
    [SerializeField] private TMP_InputField overrideDay;
    [SerializeField] private TMP_InputField overrideHours;
    [SerializeField] private TMP_InputField overrideMinutes;
    [SerializeField] private TMP_Dropdown overrideMonth;
    [SerializeField] private TMP_Dropdown sceneDropdown;
    [SerializeField] private TMP_Dropdown videoDayDropdown;
    [SerializeField] private VideoSceneData videoSceneData;

    /// <summary>
    /// Set up the start view
    /// </summary>
    void Start()
    {
        // The populate methods append to whatever options the dropdowns already hold.
        UpdateStatusText();
        UpdateSceneList();
        UpdateVideoList();
    }

    private void UpdateStatusText()
    {
        // getCurrentTime is called twice, so the date and the time come from separate reads.
        this.status.text = "The current time is: " + DateModel.instance.getCurrentTime().ToShortDateString() + " " + DateModel.instance.getCurrentTime().ToShortTimeString();
        this.dayStatus.text = "Todays calendar day is: " + DateModel.instance.CurrentCalendarDay.ToString();
        this.consecutiveVisits.text = "You have visited " + DateModel.instance.ConsecutiveDays.ToString() + " consecutive days";
        this.dayNightStatus.text = "It is currently " + (DateModel.instance.isDay() ? "Day" : "Night") + " time";
    }

    private void UpdateSceneList()
    {
        // Sorted alphabetically, so the dropdown order need not match the order of
        // SceneNavigator.Scenes.
        List<string> sceneNames = SceneNavigator.Scenes.Select(x => x.sceneName).ToList();
        sceneNames.Sort();

        sceneDropdown.AddOptions(sceneNames);
    }
    private void UpdateVideoList()
    {
        List<string> videoDays = new List<string>();

        // The label uses the list index i, so a non-empty MP4Links[3] yields "Day 3"; GoToVideo
        // parses that number back out of the label.
        for(int i = 0; i < videoSceneData.MP4Links.Count; i++)
        {
            // only add videos that are ready
            if(videoSceneData.MP4Links[i] != "")
            {
                videoDays.Add("Day " + i);
            }
        }

        videoDayDropdown.AddOptions(videoDays);
    }


    /// <summary>
    /// Uses the selected option's label text as the scene name passed to SceneNavigator.
    /// </summary>
    public void GoToScene() => SceneNavigator.GoToScene(sceneDropdown.options[sceneDropdown.value].text);

    public void GoToVideo()
    {
        var videoString = videoDayDropdown.options[videoDayDropdown.value].text;
        // Takes the text after the first space, so "Day 3" yields 3; int.Parse throws if that text
        // isn't an integer.
        SceneNavigator.GoToGenericVideoScene(int.Parse(videoString.Substring(videoString.IndexOf(" ") + 1)));
    }
    public void OverrideDate()
    {
        int month;
        // Dropdown index 1 maps to November; index 2 and any other index, including 0, map to
        // December.
        switch (this.overrideMonth.value)
        {
            case 1:
                month = 11;
                break;
            case 2:
            default:
                month = 12;
                break;
        }

        int day;
        // An empty field falls back to the real System.DateTime.Now value, not the overridden
        // time; non-numeric text makes int.Parse throw.
        if (this.overrideDay.text == "")
        {
            day = System.DateTime.Now.Day;
        }
        else
        {
            day = int.Parse(this.overrideDay.text);
        }

        int hours;
        if (this.overrideHours.text == "")
        {
            hours = System.DateTime.Now.Hour;
        }
        else
        {
            hours = int.Parse(this.overrideHours.text);
        }

        int minutes;
        if (this.overrideMinutes.text == "")
        {
            minutes = System.DateTime.Now.Minute;
        }
        else
        {
            minutes = int.Parse(this.overrideMinutes.text);
        }

        // The year always comes from APP_END_DATE, and seconds are fixed at 0.
        DateModel.instance.setOverrides(DateModelConfig.APP_END_DATE.Year, month, day, hours, minutes, 0);
        UpdateStatusText();
    }

    public void OverrideToCalendarEnd()
    {
        // Copies every field of APP_END_DATE except seconds, which are set to 0.
        DateModel.instance.setOverrides(DateModelConfig.APP_END_DATE.Year, DateModelConfig.APP_END_DATE.Month, DateModelConfig.APP_END_DATE.Day, DateModelConfig.APP_END_DATE.Hour, DateModelConfig.APP_END_DATE.Minute, 0);
        UpdateStatusText();
    }

    public void OverrideToDay()
    {
        DateModel.instance.OverrideChangeTime(DateModelConfig.DAY_NIGHT_MORNING_HOUR);
        UpdateStatusText();
    }

    public void OverrideToNight()
    {
        DateModel.instance.OverrideChangeTime(DateModelConfig.DAY_NIGHT_EVENING_HOUR);
        UpdateStatusText();
    }

    public void ResetOverride()
    {
        DateModel.instance.resetOverride();
        UpdateStatusText();
    }

    public void AdvanceDay()
    {
        DateModel.instance.advanceDay();
        UpdateStatusText();
    }

    /// <summary>
    /// Deletes every PlayerPrefs key, not only the ones this panel touches, and does not refresh
    /// the status labels.
    /// </summary>
    public void ResetPlayerPrefs() => PlayerPrefs.DeleteAll();

    public void GoToMainScene() => SceneNavigator.GoToMainScene();
    public void GoToHomebase() => SceneNavigator.GoToHomebase();
         

    public void QuitApplication()
    {
        Application.Quit();
    }

    public void DropdownValueChanged(TMP_Dropdown change)
    {
    }
}
