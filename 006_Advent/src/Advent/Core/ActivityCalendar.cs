using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Advent.Core {

    /// <summary>
    /// Manages the logic of which calendar items are lock, current or unlocked.
    /// and populates the activity calendar <see cref="ActivityCalendarItem"/> programmatically.
    /// </summary>
    public class ActivityCalendar : MonoBehaviour
    {
        [SerializeField] private GameObject activityCalendarItemsGameObject;
        public Button exitButton;
        private ActivityCalendarItem[] calendarItems;

        private void Awake()
        {
            // Takes every child of the container. A child without ActivityCalendarItem becomes
            // null and is skipped in updateCalendar.
            calendarItems = HelperChildren
               .GetChildren(activityCalendarItemsGameObject)
                .Select(item => item.GetComponent<ActivityCalendarItem>())
                .ToArray();
        }

        private void OnEnable()
        {
            // Recomputed each time the calendar is shown, so the states follow the current day.
            updateCalendar();
        }

        public void updateCalendar()
        {
            int day;
            // The order of checks matters: future days lock first, then visited, then current, and
            // anything left unlocks. Day 0 always counts as visited. VisitedActivities is indexed
            // by day minus one, so day 1 reads entry 0.
            foreach (var item in calendarItems)
            {
                if (item == null)
                    continue;
                day = item.day;

                // If the day is in the future
                if (day > DateModel.instance.CurrentCalendarDay)
                {
                    item.Lock();
                    continue;
                }
                // If the player has already visited this day's activity
                if (day == 0 || DateModel.instance.VisitedActivities[day - 1])
                {
                    item.Visited();
                    continue;
                }
                // If the player is current in the calendar, and we're not past Christmas
                if (day == DateModel.instance.CurrentCalendarDay && !DateModel.instance.hasCalendarFinished())
                {
                    item.Current();
                    continue;
                }
                // An unlocked day that the player has not visited yet
                item.Unlock();
            }
        }
    }
}
