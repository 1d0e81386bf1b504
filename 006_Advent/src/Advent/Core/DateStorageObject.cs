/*
 * Groups saved visit-tracking values: dates, a consecutive-day count, advent years, and activity
 * and present flag arrays.
 */
using System;

namespace Advent.Core
{
    internal struct DateStorageObject
    {
        public DateTime startDate;
        public DateTime lastVisit;
        public int consecutiveDays;
        public int currentAdventYear;
        public int savedMaxAdventYear;
        public bool[] visitedActivities;
        public bool[] openedPresents;
    }
}
