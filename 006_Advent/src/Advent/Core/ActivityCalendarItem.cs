using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace Advent.Core
{
    public class ActivityCalendarItem : MonoBehaviour
    {

        [SerializeField] private Button button;

        [SerializeField] private GameObject dayGameObject, ornamentGameObject, glow;
        [SerializeField] private Image ornamentRenderer;
        [SerializeField] private TextMeshProUGUI dayDateTMP, ornamentDateTMP, descriptionTMP;
        [SerializeField] private Sprite lockedOrnament, unlockedOrnament, currentDayOrnament;
        public int day;
        private ActivityCalendarItemStatus status;
        private SceneNavigationComponent sceneNavigationComponent;

        void Start()
        {
            // Both labels show the day number set in the inspector.
            dayDateTMP.text = day.ToString();
            ornamentDateTMP.text = day.ToString();
            sceneNavigationComponent = this.gameObject.GetComponent<SceneNavigationComponent>();
        }

        /// <summary>
        /// Sets the item to be a locked variant, and disables button interaction when clicked.
        /// </summary>
        public void Lock()
        {
            SetOrnamentMode();
            status = ActivityCalendarItemStatus.LOCKED;
            ornamentRenderer.sprite = lockedOrnament;
            button.interactable = false;
        }

        /// <summary>
        /// Sets the item to be a unlocked variant, and enables button interaction when clicked.
        /// </summary>
        public void Unlock()
        {
            SetOrnamentMode();
            status = ActivityCalendarItemStatus.UNLOCKED;
            ornamentRenderer.sprite = unlockedOrnament;
            button.interactable = true;
        }

        /// <summary>
        /// Resets the item to simply display the date that activity unlocks.
        /// </summary>
        public void Visited()
        {
            SetVisitedMode();
            status = ActivityCalendarItemStatus.VISITED;
            button.interactable = true;
        }

        /// <summary>
        /// Sets the item to be a current variant, and enables button interaction when clicked.
        /// </summary>
        public void Current()
        {
            SetOrnamentMode();
            status = ActivityCalendarItemStatus.CURRENT;
            ornamentRenderer.sprite = currentDayOrnament;
            button.interactable = true;
        }

        /// <summary>
        /// Handles the flow of whether to transition to the scene attached to the given
        /// item, or the modal asking if you want to be signed into your account.
        /// </summary>
        public void NavigateToDay()
        {
            // A day is marked visited only when it is not already visited and the freemium check
            // passes. Navigation happens either way.
            if (status != ActivityCalendarItemStatus.VISITED 
                && AccessControl.SceneTraversalFreemiumCheck(sceneNavigationComponent.sceneToNavigateTo))
            {
                DateModel.instance.visitedActivity(day);
            }
            sceneNavigationComponent.GoToScene();
        }

        /// <summary>
        /// Ornament mode and visited mode each show one of the two children. The glow appears only
        /// in visited mode.
        /// </summary>
        public void SetOrnamentMode()
        {
            ornamentGameObject.SetActive(true);
            dayGameObject.SetActive(false);
            glow.SetActive(false);
        }
        public void SetVisitedMode()
        {
            ornamentGameObject.SetActive(false);
            dayGameObject.SetActive(true);
            glow.SetActive(true);
        }
    }
}
