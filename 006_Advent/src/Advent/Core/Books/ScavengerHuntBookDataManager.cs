/*
 * Keeps scavenger-hunt click progress in static state as one int of bit flags per day. The flags
 * are saved as a comma-separated string under a fixed key in StorageInterface's PlayerPrefs
 * location. LoadData must run before the query and save methods, because they read the static
 * saveData it creates. A day is complete when its flags equal a mask of its low
 * TotalImagesPerDay[day] bits, so the book must set the totals first.
 */
using System.Collections.Generic;

namespace Advent.Core.Books
{
    /// <summary>
    /// Static data manager to manager save data for the visit page
    /// </summary>
    public class ScavengerHuntBookDataManager
    {

        const string SCAVENGER_HUNT_DATA_KEY = "ScavengerHuntSaveData";

        /// <summary>
        /// Thirty zero counts until the book assigns its own list.
        /// </summary>
        private static List<int> _totalImagesPerDay = new(new int[30]);

        /// <summary>
        /// Reference to the max image index per day for the total number of images per day
        /// </summary>
        public static List<int> TotalImagesPerDay
        {
            get => _totalImagesPerDay;
            set => _totalImagesPerDay = value;
        }

        private static ScavengerHuntSaveData saveData;

        public static ScavengerHuntSaveData LoadData()
        {
            var data = StorageInterface.Storage.GetString(SCAVENGER_HUNT_DATA_KEY, (StorageInterface.LocationEventData)"PlayerPrefs", null);
            // With nothing stored, every day starts at 0 flags.
            if (data == default)
            {
                saveData = new ScavengerHuntSaveData();
            }
            else
            {
                saveData = ScavengerHuntSaveData.FromString(data);
            }
            return saveData;
        }

        public class ScavengerHuntSaveData
        {
            /// <summary>
            /// The index is the day, flags per day are implemented as bit flags.
            /// </summary>
            public List<int> flags;
            public ScavengerHuntSaveData()
            {
                flags = new (new int[30]);
            }

            /// <summary>
            /// Example: flags 1, 5, 0 and so on serialize to "1,5,0,..." with no trailing comma.
            /// </summary>
            public override string ToString()
            {
                var builder = new System.Text.StringBuilder();
                for (int i = 0; i < flags.Count; i++)
                {
                    builder.Append(flags[i]);
                    if (i < flags.Count - 1)
                    {
                        builder.Append(",");
                    }
                }
                return builder.ToString();
            }

            /// <summary>
            /// An unparsable entry becomes 0, and missing trailing entries stay 0; the string must
            /// have at most 30 entries.
            /// </summary>
            public static ScavengerHuntSaveData FromString(string dataString)
            {
                ScavengerHuntSaveData data = new ();
                string[] flagStrings = dataString.Split(",");
                for (int i = 0; i < flagStrings.Length; i++)
                {
                    int flag;
                    if (int.TryParse(flagStrings[i], out flag))
                    {
                        data.flags[i] = flag;
                    }
                    else
                    {
                        data.flags[i] = 0;
                    }
                }
                return data;
            }
        }

        /// <summary>
        /// Save the image clicked
        /// </summary>
        /// <param name="day"></param>
        /// <param name="imageIndex"></param>
        public static void SaveImageClicked(int day, int imageIndex)
        {
            // Example: day 3 with flags 1, clicking image 2 gives 1 | 4 = 5, and the data is
            // written immediately on every click. imageIndex must stay below 31 to fit the int.
            saveData.flags[day] = saveData.flags[day] | (1 << imageIndex);
            string data = saveData.ToString();
            StorageInterface.Storage.SetString(SCAVENGER_HUNT_DATA_KEY, data, "PlayerPrefs");
        }

        public static bool IsAllImagesForDayClicked(int day)
        {
            // Example: with 3 images the mask is 7, so flags 7 are complete and flags 5 are not.
            // Equality is exact, so a bit above the total keeps the day incomplete.
            return saveData.flags[day] == ((1 << TotalImagesPerDay[day]) - 1);
        }

        public static bool IsImageClicked(int day, int imageIndex)
        {
            int bitFlag = saveData.flags[day];
            return ((bitFlag & (1 << imageIndex)) != 0);
        }
    }
}
