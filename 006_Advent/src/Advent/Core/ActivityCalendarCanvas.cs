using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core
{
    /// <summary>
    /// Handles the logic of toggling the <see cref="ActivityCalendar"/> and which 
    /// mobile or desktop version of the <see cref="ActivityCalendar"/> to instantiate.
    /// </summary>
    public class ActivityCalendarCanvas : MonoBehaviour
    {
        [SerializeField] private GameObject overlay;
        private ActivityCalendar activityCalendar;
        public GameObject desktopCalendar, mobileCalendar;
        private bool isVisible = false;

        // Start is called before the first frame update
        void Start()
        {
            // Only one layout is created, and it is parented to this canvas.
            if (DeviceUtils.isMobile())
            {
                activityCalendar = Instantiate(mobileCalendar, transform).GetComponent<ActivityCalendar>();
            }
            else
            {
                activityCalendar = Instantiate(desktopCalendar, transform).GetComponent<ActivityCalendar>();
            }
            activityCalendar.exitButton.onClick.AddListener(HideActivityCalendar);
            // Starts hidden, which also sets isVisible to false.
            HideActivityCalendar();
        }
        
        /// <summary>
        /// Enables the display of the <see cref="ActivityCalendar" />.
        /// </summary>
        public void ShowActivityCalendar()
        {
            activityCalendar.gameObject.SetActive(true);
            overlay.SetActive(true);
            isVisible = true;
        }

        /// <summary>
        /// Disables the display of the <see cref="ActivityCalendar" />.
        /// </summary>
        public void HideActivityCalendar()
        {
            activityCalendar.gameObject.SetActive(false);
            overlay.SetActive(false);
            isVisible = false;
        }
        public void onActivityCalendarButtonClick()
        {
            // isVisible is set only by the show and hide methods, so the toggle follows them.
            if (isVisible)
            {
                HideActivityCalendar();
                return;
            }
            ShowActivityCalendar();
        }
    }
}
