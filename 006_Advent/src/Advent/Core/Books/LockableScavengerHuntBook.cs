/*
 * Extends the lockable advent book with a scavenger hunt: on start it activates every page, counts
 * clickable images per day, restores saved clicks, and hides or disables content for days whose
 * item was not found. Click progress lives in the static ScavengerHuntBookDataManager, so the
 * per-day totals gathered here must be published before LoadState queries it. Clicks reach
 * ImageClicked directly or through the IMAGECLICKED event. When a day becomes complete, an
 * ALLIMAGESFORDAYCLICKED event carries the day and an animate flag to listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    /// <summary>
    /// LockableScavengerHuntBook tracks how many images the user has visited on a given day
    /// </summary>
    public class LockableScavengerHuntBook : LockableAdventBook
    {
        /// <summary>
        /// Image count per day index, sized for 30 days, so every image's dayIndex must be 0 to 29.
        /// </summary>
        private List<int> totalImagesPerDay = new List<int>(new int[30]);

        /// <summary>
        /// Filled by GatherImageMetaData from every ScavengerHuntBookImage under the book, inactive
        /// ones included.
        /// </summary>
        private List<ScavengerHuntBookImage> clickableImages;

        /// <summary>
        /// Payload is (int day, bool animate); animate is false when LoadState replays saved state
        /// and true for a live click.
        /// </summary>
        public const string ALLIMAGESFORDAYCLICKED = "ScavengerHunt_OnClickedAllImagesForDay";
        /// <summary>
        /// Payload is (int dayIndex, int imageIndex), unpacked by OnImageClicked.
        /// </summary>
        public const string IMAGECLICKED = "ScavengerHunt_OnClickedImage";

        /// <summary>
        /// if this is true than clicking on any image will always highlight that image regardless of if that date is unlocked or not.
        /// This is mainly used for previewing
        /// </summary>
        public bool alwaysEnableClickableImages = false;

        TravelogueSFXList bookScavengerHuntSFXList;

        /// <summary>
        /// Set at the end of Start so images can reach the live book for the paint sound; being
        /// static, it refers to the most recently started book.
        /// </summary>
        public static LockableScavengerHuntBook Current;

        protected override void Start()
        {
            // Book.Start already takes (and resets) the start page, but InitializePages goes back to
            // page 0 after it, so the request is kept for the jump below.
            int jumpToPageOnStart = Book.JumpToPageOnStart;
            base.Start();

            // Pages must be set up and images counted before LoadState, because completion checks
            // compare saved flags against the totals.
            InitializePages();
            GatherImageMetaData();

            // The handler is static, so OnDestroy can remove the same method group it adds here.
            EventManager.instance.AddEventListener(IMAGECLICKED, OnImageClicked);

            LoadState();

            // Only a positive request jumps; page 0 is already where InitializePages left the
            // book.
            if(jumpToPageOnStart > 0)
            {
                GoToPage(jumpToPageOnStart);
                // Reset so that a later load of the book does not repeat the jump.
                Book.JumpToPageOnStart = -1;
            }

            // May be null when the component is absent; PlaySound_PaintImage checks for that.
            bookScavengerHuntSFXList = GetComponent<TravelogueSFXList>();
            Current = this;
        }

        public void PlaySound_PaintImage()
        {
            if (bookScavengerHuntSFXList != default)
            {
                MusicPlayer.instance.sfxPlayer.PlayOneShot(bookScavengerHuntSFXList.paintImage);
            }
        }

        private void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(IMAGECLICKED, OnImageClicked);
        }

        private void InitializePages()
        {
            // Activating every page lets components on them, such as SetVisibilityOnPageComplete,
            // run Awake and subscribe before LoadState dispatches day events.
            Open();
            foreach (var page in bookPages)
            {
                page.gameObject.SetActive(true);
            }
            GoToPage(0);
        }

        protected void GatherImageMetaData()
        {
            clickableImages = new List<ScavengerHuntBookImage>(bookUI.bookGameObject.GetComponentsInChildren<ScavengerHuntBookImage>(true));

            foreach (ScavengerHuntBookImage image in clickableImages)
            { 
                // Example: three images with dayIndex 4 make totalImagesPerDay[4] equal 3.
                totalImagesPerDay[image.dayIndex]++;
            }

            // Hands over this list itself, so the manager and the book share one object.
            ScavengerHuntBookDataManager.TotalImagesPerDay = totalImagesPerDay;
        }

        public virtual void ExitBook()
        {
            string lastScene = PlayerPrefs.GetString("LAST_SCENE_VISIT", string.Empty);
            // Only the exact value "Homebase" returns there; a missing key or any other scene goes
            // to the main scene.
            if (lastScene == "Homebase")
            {
                SceneNavigator.GoToHomebase(SceneTransitionType.COLOR);
            }
            else
            {
                SceneNavigator.GoToMainScene(SceneTransitionType.COLOR);
            }
        }

        private void LoadState()
        {
            // The days whose scavenger-hunt item was found (index 0 is day 1)
            bool[] saveData = ScavengerHuntTracker.getFoundItems();
            // Must run before any manager query below, since it creates the static save data they
            // read.
            ScavengerHuntBookDataManager.LoadData();

            // Apply special actions
            List<EnableIfScavengerItemFound> items = new(bookUI.bookGameObject.GetComponentsInChildren<EnableIfScavengerItemFound>(true));
            foreach (var item in items)
            {
                var setVisibilityOnPageComplete = item.GetComponent<SetVisibilityOnPageComplete>();
                // An item left at day 0 takes its day from a sibling SetVisibilityOnPageComplete,
                // if there is one.
                if (setVisibilityOnPageComplete && item.dayIndex == 0)
                {
                    item.dayIndex = setVisibilityOnPageComplete.day;
                }
                item.gameObject.SetActive(saveData[item.dayIndex]);
            }

            foreach (ScavengerHuntBookImage item in clickableImages)
            {
                // Images for unfound days stay visible but can't be clicked, unless previewing.
                if (!alwaysEnableClickableImages && !saveData[item.dayIndex])
                {
                    item.DisableImage();
                }
                // Either a completed day or the image's own saved bit shows the colored version.
                if (ScavengerHuntBookDataManager.IsAllImagesForDayClicked(item.dayIndex) ||
                    ScavengerHuntBookDataManager.IsImageClicked(item.dayIndex, item.imageIndex))
                {
                    item.SetToColorImage();
                }
            }

            // For initial state, send all day events through image clicked processing to get initial state
            for (int dayIndex = 0; dayIndex < ScavengerHuntBookDataManager.TotalImagesPerDay.Count; dayIndex++)
            {
                // A day with no images also counts as complete, because its mask is (1 << 0) - 1 =
                // 0 and its flags are 0.
                if (ScavengerHuntBookDataManager.IsAllImagesForDayClicked(dayIndex))
                {
                    // With animate false, listeners apply the completed state at once instead of
                    // animating it.
                    EventManager.instance.DispatchEvent(ALLIMAGESFORDAYCLICKED, (dayIndex, false));
                }
            }
        }


        /// <summary>
        /// The cast requires an (int, int) tuple payload.
        /// </summary>
        public static void OnImageClicked(object e)
        {
            (int dayIndex, int index) = ((int, int))e;
            ImageClicked(dayIndex, index);
        }

        /// <summary>
        /// Saves and persists the bit first, then checks completion. Example: a day with 3 images
        /// fires the event once the flags reach 7.
        /// </summary>
        public static void ImageClicked(int day, int imageIndex)
        {
            ScavengerHuntBookDataManager.SaveImageClicked(day, imageIndex);

            if (ScavengerHuntBookDataManager.IsAllImagesForDayClicked(day))
            {
                EventManager.instance.DispatchEvent(ALLIMAGESFORDAYCLICKED, (day, true));
            }
        }
    }
}
