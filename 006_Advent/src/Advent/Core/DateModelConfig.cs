/*
 * Holds the PlayerPrefs key names and the calendar, day/night, present and polling settings as
 * static fields. The settings are filled once, before the first scene loads, from a
 * DateModelConfigScriptableObject in Resources. DateModel reads these values throughout and later
 * replaces the three calendar dates with December 1, 25 and 26 of the stored advent year.
 */
using System;
using UnityEngine;

namespace Advent.Core
{
    public class DateModelConfig : MonoBehaviour
    {
        public static string PLAYERPREF_CONSECUTIVE_DAYS_KEY = "consecutive_days";
        public static string PLAYERPREF_CURRENT_ADVENT_YEAR_KEY = "current_advent_year";
        public static string PLAYERPREF_SAVED_MAX_ADVENT_YEAR_KEY = "saved_max_advent_year";
        public static string PLAYERPREF_START_DATE_KEY = "start_date";
        public static string PLAYERPREF_LAST_VISIT_KEY = "last_visit";
        public static string PLAYERPREF_VISITED_ACTIVITIES_KEY = "visited_activities";
        public static string PLAYERPREF_OPENED_PRESENTS_KEY = "opened_presents";

        /// <summary>
        /// Length of the visited-activities array and the highest calendar day DateModel accepts.
        /// </summary>
        public static int MAX_DAYS = 25;

        public static DateTime APP_START_DATE;
        public static DateTime APP_END_DATE;
        public static DateTime APP_DAY_AFTER_END_DATE;

        public static int DAY_NIGHT_MORNING_HOUR;
        public static int DAY_NIGHT_EVENING_HOUR;

        public static int HOMEBASE_PREUNLOCK_PRESENTS;

        public static float DATE_POLL_WAIT_TIME;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize()
        {
            DateModelConfigScriptableObject DateModelConfigSO =
                Resources.Load<DateModelConfigScriptableObject>("DateModelConfig");

            // Falls back to the DateModelConfig_Default asset when no DateModelConfig asset is
            // present; if neither loads, the reads below throw NullReferenceException.
            if (DateModelConfigSO == null)
            {
                // Fall back to the default values
                DateModelConfigSO = Resources.Load<DateModelConfigScriptableObject>("DateModelConfig_Default");
            }

            // Invalid year, month or day values make the DateTime constructor throw
            // ArgumentOutOfRangeException.
            APP_START_DATE = new DateTime(DateModelConfigSO.AppStartDate_Year, DateModelConfigSO.AppStartDate_Month, DateModelConfigSO.AppStartDate_Day);
            APP_END_DATE = new DateTime(DateModelConfigSO.AppEndDate_Year, DateModelConfigSO.AppEndDate_Month, DateModelConfigSO.AppEndDate_Day);
            APP_DAY_AFTER_END_DATE = new DateTime(DateModelConfigSO.AppDayAfterEndDate_Year, DateModelConfigSO.AppDayAfterEndDate_Month, DateModelConfigSO.AppDayAfterEndDate_Day);

            DAY_NIGHT_MORNING_HOUR = DateModelConfigSO.MorningHour;
            DAY_NIGHT_EVENING_HOUR = DateModelConfigSO.EveningHour;

            HOMEBASE_PREUNLOCK_PRESENTS = DateModelConfigSO.HomebasePreUnlockPresents;

            DATE_POLL_WAIT_TIME = DateModelConfigSO.DatePollWaitTime;
        }
    }
}
