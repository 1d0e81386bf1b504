using UnityEngine;

namespace Advent.Core
{
    [CreateAssetMenu(fileName = "DateModelConfig", menuName = "ScriptableObjects/Date Model Config", order = 2)]
    public class DateModelConfigScriptableObject : ScriptableObject
    {
        // These get set per Advent Year
        public int AppStartDate_Year = 1970;
        /// <summary>
        /// These defaults are overridden by the asset values and then by
        /// DateModel.SetCalendarDatesToYear.
        /// </summary>
        public int AppStartDate_Month = 1;
        public int AppStartDate_Day = 1;

        public int AppEndDate_Year = 1970;
        public int AppEndDate_Month = 1;
        public int AppEndDate_Day = 25;

        public int AppDayAfterEndDate_Year = 1970;
        public int AppDayAfterEndDate_Month = 1;
        public int AppDayAfterEndDate_Day = 26;

        // The Day and Night hours statically written since this logic won't change between years
        public int MorningHour = 9;
        public int EveningHour = 18;
        /// <summary>
        /// This count sets the length of the opened-presents prefix in DateModel.
        /// </summary>
        public int HomebasePreUnlockPresents = 6;

        /// <summary>
        /// Given in seconds, used as the WaitForSeconds interval of DateModel's poll.
        /// </summary>
        public float DatePollWaitTime = 60f;
    }
}
