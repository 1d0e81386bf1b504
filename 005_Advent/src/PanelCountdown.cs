/*
 * Shows the number of days left before the app start date and hides its own GameObject once that
 * date is reached. Refresh runs on Awake, when external data loads, on time and day-change events,
 * and on inspector edits during play. Listeners live from Awake to OnDestroy, so they keep firing
 * while the object is inactive, and a later Refresh can reactivate it.
 */
using System;
using Advent.Core;
using TMPro;
using UnityEngine;

public class PanelCountdown : MonoBehaviour
{
    private const string GeneralOnboardingKey = "GENERAL_ONBOARDING";
    private const string ResetFlowDateKey = "RESET_FLOW_DATE";

    [SerializeField]
    private TextMeshProUGUI countdownValue;

    [Header("Debug Overrides")]
    [SerializeField]
    private bool debugAsNewUser;
    [SerializeField]
    private bool debugAsResetedCalendar;
    [SerializeField]
    private int debugOverrideAwsYear;

    /******** PUBLIC PROPERTIES ********/
    public bool DebugAsNewUser
    {
        get => debugAsNewUser;
        set
        {
            debugAsNewUser = value;
            Refresh();
        }
    }

    public bool DebugAsResetedCalendar
    {
        get => debugAsResetedCalendar;
        set
        {
            debugAsResetedCalendar = value;
            Refresh();
        }
    }

    public int DebugOverrideAwsYear
    {
        get => debugOverrideAwsYear;
        set
        {
            debugOverrideAwsYear = value;
            Refresh();
        }
    }

    private void Awake()
    {
        EventManager.instance.AddEventListener("ExternalDataLoaded", OnExternalDataLoaded);
        EventManager.instance.AddEventListener("TIME_EVENT", OnTimeChanged);
        EventManager.instance.AddEventListener(DateModel.DAYCHANGEEVENTKEY, OnTimeChanged);

        Refresh();
    }

    private void OnValidate()
    {
        // OnValidate also fires outside play mode, so refreshing is limited to play mode.
        if (Application.isPlaying)
        {
            Refresh();
        }
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when no EventManager instance is left.
        if (EventManager.instance == null)
        {
            return;
        }

        EventManager.instance.RemoveEventListener("ExternalDataLoaded", OnExternalDataLoaded);
        EventManager.instance.RemoveEventListener("TIME_EVENT", OnTimeChanged);
        EventManager.instance.RemoveEventListener(DateModel.DAYCHANGEEVENTKEY, OnTimeChanged);
    }

    /******** PRIVATE METHODS ********/
    private void OnExternalDataLoaded(object eventData)
    {
        Refresh();
    }

    private void OnTimeChanged(object eventData)
    {
        Refresh();
    }

    public void Refresh()
    {
        // Date drops the time of day so the subtraction counts whole days: three days before the
        // start date shows 3, and on the start date itself the comparison fails and the panel
        // hides.
        DateTime now = DateModel.instance.getCurrentTime().Date;
        bool isCountdown = now < DateModelConfig.APP_START_DATE;
        if (isCountdown)
        {
            countdownValue.text = (DateModelConfig.APP_START_DATE - now).Days.ToString();
        }

        gameObject.SetActive(isCountdown);
    }

    private bool IsCalendarUsingAwsYear()
    {
        int maxResetYear = DebugOverrideAwsYear > 0 ? DebugOverrideAwsYear : ExternalDataLoader.ExternalData?.maxResetYear ?? -1;
        return
            maxResetYear > 0 &&
            DateModelConfig.APP_START_DATE.Year == maxResetYear &&
            DateModel.instance.MaxAdventYear == maxResetYear;
    }
}
