/*
 * Tracks the advent calendar's current day and the player's progress, and saves that progress to
 * PlayerPrefs. The first access to instance finds or creates a single DateModel. Its Init loads
 * stored data or writes defaults, resets the configured calendar dates to the stored advent year,
 * and starts a polling coroutine. Each poll dispatches DAY_CHANGE_EVENT when the real clock's day
 * changes, then calls checkNewVisit to update the consecutive-day streak. While timeOverride is
 * set, every clock query adds overrideTime to DateTime.Now, so the debug setters shift the
 * calendar without touching stored visit data. Visited activities and opened presents are bool
 * arrays, saved as strings of '0' and '1'.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    public class DateModel : MonoBehaviour
    {
        /// <summary>
        /// In-memory copy of everything saved under the DateModelConfig PlayerPrefs keys.
        /// getStoredDataObject fills it during Init, and updateDateObjectStorage writes it back.
        /// </summary>
        private DateStorageObject currentDateStorage;

        /// <summary>
        /// When true, every clock query uses DateTime.Now + overrideTime instead of DateTime.Now.
        /// The offset survives resetOverride, which only clears this flag.
        /// </summary>
        private bool timeOverride;
        private TimeSpan overrideTime;

        private int currentCalendarDay;
        private bool runTimeUpdate;
        public int CurrentCalendarDay
        {
            get
            {
                // Recomputed on every read: 0 before APP_START_DATE, the end date's day from
                // APP_END_DATE onward, and otherwise the day of the (possibly offset) current
                // time. With the year set to 2023, Dec 10 14:00 gives 10, Nov 30 gives 0, and Dec
                // 25 or Jan 3 of the next year give 25.
                if (!hasCalendarStarted())
                    currentCalendarDay = 0;
                else if (hasCalendarFinished())
                    currentCalendarDay = DateModelConfig.APP_END_DATE.Day;
                else if (timeOverride == false)
                    currentCalendarDay = DateTime.Now.Day;
                else
                    currentCalendarDay = (DateTime.Now + overrideTime).Day;

                return currentCalendarDay;
            }
            private set
            {
                // Storing a value turns the override flag on without changing overrideTime, and
                // notifies TIME_EVENT listeners with an empty object.
                timeOverride = true;
                currentCalendarDay = value;
                EventManager.instance.DispatchEvent("TIME_EVENT", new { });
            }
        }

        public int ConsecutiveDays
        {
            get
            {
                return currentDateStorage.consecutiveDays;
            }
            private set
            {
                currentDateStorage.consecutiveDays = value;
            }
        }

        /// <summary>
        /// Indexed by calendar day minus one, with length MAX_DAYS; entries are set through
        /// visitedActivity.
        /// </summary>
        public bool[] VisitedActivities
        {
            get
            {
                return currentDateStorage.visitedActivities;
            }
            private set
            {
                currentDateStorage.visitedActivities = value;
            }
        }

        /// <summary>
        /// The first HOMEBASE_PREUNLOCK_PRESENTS entries hold presents addressed by negative day
        /// numbers; calendar days 1 to MAX_DAYS follow after them.
        /// </summary>
        public bool[] OpenedPresents
        {
            get
            {
                return currentDateStorage.openedPresents;
            }
            private set
            {
                currentDateStorage.openedPresents = value;
            }
        }

        /// <summary>
        /// Stays -1 until UpdateCurrentAdventYear runs; until then MaxAdventYear reports the year
        /// of APP_START_DATE.
        /// </summary>
        private int maxAdventYear = -1;
        public int MaxAdventYear
        {
            get
            {
                if (maxAdventYear == -1)
                {
                    return DateModelConfig.APP_START_DATE.Year;
                }
                else
                {
                    return maxAdventYear;
                }
            }
        }

        public static string DAYCHANGEEVENTKEY = "DAY_CHANGE_EVENT";

        // Unity singleton and public functions
        static DateModel dateModel;
        /// <summary>
        /// Returns the cached component, otherwise one already in the scene, otherwise a new
        /// GameObject named DateModel with the component added. In each case Init runs when the
        /// cache is first filled, loading stored data and starting the poll.
        /// </summary>
        public static DateModel instance
        {
            get
            {
                if (!dateModel)
                {
                    dateModel = FindObjectOfType(typeof(DateModel)) as DateModel;

                    if (!dateModel)
                    {
                        var dateModelObject = new GameObject();

                        dateModel = dateModelObject.AddComponent<DateModel>();
                        dateModelObject.name = "DateModel";

                        Instantiate(dateModelObject);
                        dateModel.Init();
                    }
                    else
                    {
                        dateModel.Init();
                    }
                }

                return dateModel;
            }
        }

        private void Awake()
        {
            // A DateModel that finds any other DateModel destroys its own GameObject, so only a
            // lone instance is kept across scene loads.
            if (FindObjectsOfType<DateModel>().Length != 1)
            {
                Destroy(gameObject);
                return;
            }
            else
                DontDestroyOnLoad(gameObject);
        }

        void Init()
        {
            // Stored data must load first, because the calendar dates below are built from the
            // stored advent year.
            getStoredDataObject();

            // Set up calendar years, mostly for overrides in the date model config
            SetCalendarDatesToYear(currentDateStorage.currentAdventYear);
            runTimeUpdate = true;
            StartCoroutine(timeUpdate());
        }

        private DateTime prevTime = DateTime.Now;
        IEnumerator timeUpdate()
        {
            // The condition is checked again only after each wait, so setRunTimeUpdate(false)
            // takes effect when the current wait ends. Setting it back to true does not restart a
            // loop that has already ended.
            while (runTimeUpdate)
            {
                // Uses the real clock, not the override, and dispatches with null data. Example: a
                // poll at 23:59:30 followed by one at 00:00:30 sees two different days and
                // dispatches once.
                if (prevTime.Day != DateTime.Now.Day)
                {
                    EventManager.instance.DispatchEvent(DAYCHANGEEVENTKEY, null);
                }

                prevTime = DateTime.Now;
                checkNewVisit();
                yield return new WaitForSeconds(DateModelConfig.DATE_POLL_WAIT_TIME);
            }
        }

        private void getStoredDataObject()
        {
            // Only the consecutive-days, last-visit, start-date and visited-activities keys are
            // required. The two year keys fall back to the configured start year, and a missing
            // opened-presents string reads as empty, which gives all false.
            if (hasAllStoredDataKeys())
            {
                currentDateStorage.startDate = DateTime.Parse(PlayerPrefs.GetString(DateModelConfig.PLAYERPREF_START_DATE_KEY));
                // Dates are saved with ToShortDateString and parsed back with DateTime.Parse, so
                // lastVisit comes back at midnight of the saved day.
                currentDateStorage.lastVisit = DateTime.Parse(PlayerPrefs.GetString(DateModelConfig.PLAYERPREF_LAST_VISIT_KEY));
                currentDateStorage.consecutiveDays = PlayerPrefs.GetInt(DateModelConfig.PLAYERPREF_CONSECUTIVE_DAYS_KEY);
                currentDateStorage.currentAdventYear = PlayerPrefs.GetInt(DateModelConfig.PLAYERPREF_CURRENT_ADVENT_YEAR_KEY, DateModelConfig.APP_START_DATE.Year);
                currentDateStorage.savedMaxAdventYear = PlayerPrefs.GetInt(DateModelConfig.PLAYERPREF_SAVED_MAX_ADVENT_YEAR_KEY, DateModelConfig.APP_START_DATE.Year);

                currentDateStorage.visitedActivities = visitedActivitiesFromString(PlayerPrefs.GetString(DateModelConfig.PLAYERPREF_VISITED_ACTIVITIES_KEY));
                currentDateStorage.openedPresents = openedPresentsFromString(PlayerPrefs.GetString(DateModelConfig.PLAYERPREF_OPENED_PRESENTS_KEY));
            }
            else
            {
                // First run: start and last visit are now, the streak is 0, and both arrays start
                // all false. The presents array has extra pre-unlocked slots, e.g. 31 when
                // MAX_DAYS is 25 and six presents are pre-unlocked.
                currentDateStorage.startDate = DateTime.Now;
                currentDateStorage.lastVisit = DateTime.Now;
                currentDateStorage.consecutiveDays = 0;
                currentDateStorage.currentAdventYear = DateModelConfig.APP_START_DATE.Year;
                currentDateStorage.savedMaxAdventYear = DateModelConfig.APP_START_DATE.Year;
                currentDateStorage.visitedActivities = new bool[DateModelConfig.MAX_DAYS];
                currentDateStorage.openedPresents = new bool[DateModelConfig.MAX_DAYS + DateModelConfig.HOMEBASE_PREUNLOCK_PRESENTS];

                // The start date is written only here; updateDateObjectStorage writes every other
                // value.
                PlayerPrefs.SetString(DateModelConfig.PLAYERPREF_START_DATE_KEY, currentDateStorage.startDate.ToShortDateString());
                updateDateObjectStorage();
            }
        }

        /// <summary>
        /// Overwrites the dates loaded by DateModelConfig.Initialize with December 1, 25 and 26 of
        /// the given year, whatever the config asset holds.
        /// </summary>
        public void SetCalendarDatesToYear(int year)
        {
            DateModelConfig.APP_START_DATE = new DateTime(year, 12, 1);
            DateModelConfig.APP_END_DATE = new DateTime(year, 12, 25);
            DateModelConfig.APP_DAY_AFTER_END_DATE = new DateTime(year, 12, 26);
        }

        private bool hasAllStoredDataKeys()
        {
            return PlayerPrefs.HasKey(DateModelConfig.PLAYERPREF_CONSECUTIVE_DAYS_KEY) && PlayerPrefs.HasKey(DateModelConfig.PLAYERPREF_LAST_VISIT_KEY) && PlayerPrefs.HasKey(DateModelConfig.PLAYERPREF_START_DATE_KEY) && PlayerPrefs.HasKey(DateModelConfig.PLAYERPREF_VISITED_ACTIVITIES_KEY);
        }

        /// <summary>
        /// A gap of exactly one day extends the streak. Any larger gap resets it to 0;
        /// checkNewVisit never passes less than one.
        /// </summary>
        private void updateConsecutiveDays(int dayDifference)
        {
            if (dayDifference == 1)
            {
                currentDateStorage.consecutiveDays++;
            }
            else
            {
                currentDateStorage.consecutiveDays = 0;
            }
        }

        /// <summary>
        /// Writes every stored field except the start date, then saves PlayerPrefs. This same Save
        /// also flushes the SHOW_RESET_FLOW_PROMPT flag set in UpdateCurrentAdventYear.
        /// </summary>
        public void updateDateObjectStorage()
        {
            PlayerPrefs.SetString(DateModelConfig.PLAYERPREF_LAST_VISIT_KEY, currentDateStorage.lastVisit.ToShortDateString());
            PlayerPrefs.SetInt(DateModelConfig.PLAYERPREF_CONSECUTIVE_DAYS_KEY, currentDateStorage.consecutiveDays);
            PlayerPrefs.SetInt(DateModelConfig.PLAYERPREF_CURRENT_ADVENT_YEAR_KEY, currentDateStorage.currentAdventYear);
            PlayerPrefs.SetInt(DateModelConfig.PLAYERPREF_SAVED_MAX_ADVENT_YEAR_KEY, currentDateStorage.savedMaxAdventYear);
            PlayerPrefs.SetString(DateModelConfig.PLAYERPREF_VISITED_ACTIVITIES_KEY, visitedActivitiesToString());
            PlayerPrefs.SetString(DateModelConfig.PLAYERPREF_OPENED_PRESENTS_KEY, openedPresentsToString());
            PlayerPrefs.Save();
        }

        public bool hasCalendarStarted()
        {
            if (timeOverride == false)
                return DateTime.Now >= DateModelConfig.APP_START_DATE;
            return DateTime.Now + overrideTime >= DateModelConfig.APP_START_DATE;
        }

        /// <summary>
        /// APP_END_DATE is midnight at the start of December 25, so the calendar counts as finished
        /// for all of that day.
        /// </summary>
        public bool hasCalendarFinished()
        {
            if (timeOverride == false)
                return DateTime.Now >= DateModelConfig.APP_END_DATE;
            return DateTime.Now + overrideTime >= DateModelConfig.APP_END_DATE;
        }

        /// <summary>
        /// True only strictly after midnight at the start of December 26, so that exact instant is
        /// not yet past.
        /// </summary>
        public bool isPastChristmas()
        {
            if (timeOverride == false)
                return DateTime.Now.CompareTo(DateModelConfig.APP_DAY_AFTER_END_DATE) > 0;
            return (DateTime.Now + overrideTime).CompareTo(DateModelConfig.APP_DAY_AFTER_END_DATE) > 0;
        }

        public void checkNewVisit()
        {
            // Measured on the real clock from a midnight lastVisit. With a last visit on Dec 3, a
            // poll on Dec 4 at 10:00 gives 1 day and the streak grows; a poll on Dec 6 at 10:00
            // gives 3 days and the streak resets. Gaps under a day change nothing.
            var difference = DateTime.Now - currentDateStorage.lastVisit;
            if (difference.Days >= 1)
            {
                // Truncating to midnight makes the next visit count as a new day as soon as the
                // date changes, not 24 hours after this poll.
                DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                currentDateStorage.lastVisit = today;
                updateConsecutiveDays(difference.Days);
                updateDateObjectStorage();
            }
        }

        /// <summary>
        /// Receives the reset year from ExternalDataLoader. If no GENERAL_ONBOARDING key exists and
        /// the year differs from the stored one, the year switches at once and the reset prompt is
        /// flagged. After onboarding the year is not switched here: the prompt flag is set if it
        /// was unset, or cleared if it was set and the year differs from the last saved maximum.
        /// </summary>
        public void UpdateCurrentAdventYear(int year)
        {
            maxAdventYear = year;

            if (currentDateStorage.currentAdventYear != year)
            {
                if (!PlayerPrefs.HasKey("GENERAL_ONBOARDING"))
                {
                    SetNewAdventYear(year);
                    PlayerPrefs.SetInt("SHOW_RESET_FLOW_PROMPT", 1);
                }
                else
                {
                    if (PlayerPrefs.GetInt("SHOW_RESET_FLOW_PROMPT", 0) != 1)
                    {
                        PlayerPrefs.SetInt("SHOW_RESET_FLOW_PROMPT", 1);
                    }
                    else
                    {
                        // Compares against the maximum from the previous call, because
                        // savedMaxAdventYear is replaced only after this block.
                        if (currentDateStorage.savedMaxAdventYear != year)
                        {
                            PlayerPrefs.SetInt("SHOW_RESET_FLOW_PROMPT", 0);
                        }
                    }
                }
            }

            // Update saved max advent year last always
            currentDateStorage.savedMaxAdventYear = maxAdventYear;
            updateDateObjectStorage();
        }

        /// <summary>
        /// Switches the calendar to a new year and persists it; visited activities and opened
        /// presents are left as they are.
        /// </summary>
        public void SetNewAdventYear(int year)
        {
            currentDateStorage.currentAdventYear = year;
            SetCalendarDatesToYear(currentDateStorage.currentAdventYear);
            updateDateObjectStorage();
        }

        /// <summary>
        /// Stores the offset from now to the target, so the overridden clock keeps running from
        /// there. Example: a target of Dec 24 08:00 set at Dec 1 08:00 gives a 23-day offset, and
        /// an hour later getCurrentTime returns Dec 24 09:00.
        /// </summary>
        public void setOverrides(int year, int month, int day, int hours, int minutes, int seconds)
        {
            var d = new DateTime(year, month, day, hours, minutes, seconds);
            overrideTime = d - DateTime.Now;
            timeOverride = true;
        }

        /// <summary>
        /// Moves the clock to the given hour, minute zero, on the offset clock's current month and
        /// day, but in the year of APP_END_DATE. It reads overrideTime even while the override is
        /// off, so an earlier offset still decides the day. An hour outside 0 to 23 makes the
        /// DateTime constructor throw.
        /// </summary>
        public void OverrideChangeTime(int hour)
        {
            // Create current datetime object with the Current Day
            var dt = new DateTime(DateModelConfig.APP_END_DATE.Year, (DateTime.Now + overrideTime).Month, (DateTime.Now + overrideTime).Day, hour, 0, 0);
            overrideTime = dt - DateTime.Now;
            timeOverride = true;
        }

        /// <summary>
        /// Day means MORNING_HOUR &lt;= hour &lt; EVENING_HOUR. With 9 and 18, 09:00 to 17:59 is
        /// day and isNight covers 18:00 to 08:59; the two tests are exact complements.
        /// </summary>
        public bool isDay()
        {
            int currentHour = 0;

            if (timeOverride == false)
                currentHour = DateTime.Now.Hour;
            else
                currentHour = (DateTime.Now + overrideTime).Hour;


            if (currentHour >= DateModelConfig.DAY_NIGHT_MORNING_HOUR && currentHour < DateModelConfig.DAY_NIGHT_EVENING_HOUR)
                return true;
            return false;
        }
        public bool isNight()
        {
            int currentHour = 0;

            if (timeOverride == false)
                currentHour = DateTime.Now.Hour;
            else
                currentHour = (DateTime.Now + overrideTime).Hour;

            if (currentHour >= DateModelConfig.DAY_NIGHT_EVENING_HOUR || currentHour < DateModelConfig.DAY_NIGHT_MORNING_HOUR)
                return true;
            return false;
        }

        public DateTime getCurrentTime()
        {
            if (timeOverride == false)
                return DateTime.Now;
            return (DateTime.Now + overrideTime);
        }

        /// <summary>
        /// Clears only the flag and keeps the offset. OverrideChangeTime reuses that offset, while
        /// advanceDay starts again from one day.
        /// </summary>
        public void resetOverride()
        {
            timeOverride = false;
        }

        /// <summary>
        /// Each call moves the overridden clock one more day ahead of real time; the first call
        /// while the override is off starts from exactly one day.
        /// </summary>
        public void advanceDay()
        {
            if (timeOverride == false)
            {
                timeOverride = true;
                overrideTime = new TimeSpan(1, 0, 0, 0);
            }
            else
            {
                overrideTime += new TimeSpan(1, 0, 0, 0);
            }
        }

        public DateTime convertToDateTime(int year, int month, int day, int hour = 0, int minutes = 0)
        {
            return new DateTime(year, month, day, hour, minutes, 0);
        }

        public void setRunTimeUpdate(bool status)
        {
            runTimeUpdate = status;
        }

        /** Visited Activity functions **/
        public void visitedActivity(int day)
        {
            // Days outside 1..MAX_DAYS are ignored, and PlayerPrefs is written only when a day
            // changes from unvisited to visited.
            if (day > 0 && day <= DateModelConfig.MAX_DAYS)
            {
                if (!currentDateStorage.visitedActivities[day - 1])
                {
                    currentDateStorage.visitedActivities[day - 1] = true;
                    updateDateObjectStorage();
                }
            }
        }

        private string visitedActivitiesToString()
        {
            string visitedActivitiesStorage = "";
            foreach (bool visited in currentDateStorage.visitedActivities)
            {
                // One character per entry in array order; for example, visits on days 1 and 3 give
                // "101" followed by '0' up to MAX_DAYS characters.
                visitedActivitiesStorage += (visited ? '1' : '0');
            }
            return visitedActivitiesStorage;
        }

        private bool[] visitedActivitiesFromString(string s)
        {
            var visitedActivities = new bool[DateModelConfig.MAX_DAYS];
            for (int i = 0; i < s.Length; i++)
            {
                // Any character other than '0' reads as true. A shorter string leaves the
                // remaining days false, and a string longer than MAX_DAYS raises
                // IndexOutOfRangeException.
                visitedActivities[i] = s[i] == '0' ? false : true;
            }
            return visitedActivities;
        }

        /** Opened Present functions **/
        public void openedPresent(int day)
        {
            // Positive days land after the pre-unlocked block: with six pre-unlocked presents, day
            // 1 uses index 6 and day 25 uses index 30.
            if (day > 0 && day <= DateModelConfig.MAX_DAYS)
            {
                if (!currentDateStorage.openedPresents[day - 1 + DateModelConfig.HOMEBASE_PREUNLOCK_PRESENTS])
                {
                    currentDateStorage.openedPresents[day - 1 + DateModelConfig.HOMEBASE_PREUNLOCK_PRESENTS] = true;
                    updateDateObjectStorage();
                }
            }
            else if (day < 0)
            {
                // Negative days address the pre-unlocked presents: day -1 is index 0 and day -3 is
                // index 2. Day 0 is ignored.
                int offset = day * -1;

                if (!currentDateStorage.openedPresents[offset - 1])
                {
                    currentDateStorage.openedPresents[offset - 1] = true;
                    updateDateObjectStorage();
                }
            }
        }

        private string openedPresentsToString()
        {
            string openedPresentsStorage = "";
            foreach (bool opened in currentDateStorage.openedPresents)
            {
                openedPresentsStorage += (opened ? '1' : '0');
            }
            return openedPresentsStorage;
        }

        private bool[] openedPresentsFromString(string s)
        {
            var openedPresents = new bool[DateModelConfig.MAX_DAYS + DateModelConfig.HOMEBASE_PREUNLOCK_PRESENTS];
            for (int i = 0; i < s.Length; i++)
            {
                // Same decoding as visited activities, over MAX_DAYS + HOMEBASE_PREUNLOCK_PRESENTS
                // slots.
                openedPresents[i] = s[i] == '0' ? false : true;
            }
            return openedPresents;
        }

        /// <summary>
        /// Replaces the array with an all-false one of the same length; nothing is saved until the
        /// next updateDateObjectStorage.
        /// </summary>
        public void closeAllPresents()
        {
            if (currentDateStorage.openedPresents != null)
            {
                currentDateStorage.openedPresents = new bool[currentDateStorage.openedPresents.Length];
            }
        }

        /// <summary>
        /// Uses the same index mapping as openedPresent; day 0 and days above MAX_DAYS report
        /// false.
        /// </summary>
        public bool HasPresentBeenOpened(int day)
        {
            if (day > 0 && day <= DateModelConfig.MAX_DAYS)
            {
                return currentDateStorage.openedPresents[day - 1 + DateModelConfig.HOMEBASE_PREUNLOCK_PRESENTS];
            }
            else if (day < 0)
            {
                int offset = day * -1;
                return currentDateStorage.openedPresents[offset - 1];
            }

            return false;
        }
    }
}
