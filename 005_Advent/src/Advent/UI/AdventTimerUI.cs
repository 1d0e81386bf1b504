/*
 * Adds each frame's time to a running count and redraws the text every frame; Restart zeroes the
 * count and redraws at once.
 */
using TMPro;
using UnityEngine;

namespace Advent.UI
{
    /// <summary>
    /// Shows the time played since the last Restart as MM:SS.
    /// </summary>
    public class AdventTimerUI : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI timerText;

        private float elapsed;

        public void Restart()
        {
            elapsed = 0f;
            Show();
        }

        private void Update()
        {
            elapsed += Time.deltaTime;
            Show();
        }

        private void Show()
        {
            // Truncated to whole seconds, 125.7 shows as 02:05; past 99 minutes the minute field
            // widens to three digits.
            int seconds = (int)elapsed;
            timerText.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }
    }
}
