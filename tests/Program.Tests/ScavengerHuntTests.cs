/*
 * Exercises the scavenger hunt through the test engine. A home scene is built with one hidden item
 * per day, and tapping those items is checked against the progress string saved in PlayerPrefs,
 * the found notice and the events raised. A second set of helpers builds the hunt canvas from
 * desktop, mobile and comic prefabs and opens it by dispatching the open event. Those tests check
 * each day's sprite and button state, comic paging, closing, and double-tap zoom timing. Each test
 * sets the date override before building anything, because the saved tracker string and the
 * current day decide what is hidden, open or found.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class ScavengerHuntTests : AppTest
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the AppTest hooks run again before each
        /// one.
        /// </summary>
        public ScavengerHuntTests() => Hooks();

        /// <summary>
        /// Shared by every modal prefab; the names are what Shown reads back to tell which image an
        /// item shows.
        /// </summary>
        static readonly Sprite LockedSprite = new Sprite { name = "locked" }, OpenSprite = new Sprite { name = "open" }, FoundSprite = new Sprite { name = "found" };

        /// <summary>The home scene's hidden items, the tracker and its found notice.</summary>
        static ScavengerPopUp Scene(params int[] days)
        {
            // Each item is a snowman with a collider, an animator and a ScavengerHuntFound set to
            // its day, so a tap can find it, play its trigger and record the day.
            var popup = Engine.Build(() =>
            {
                WorldInput();
                Make<ScavengerHuntTracker>("Tracker");
                var p = Make<ScavengerPopUp>("Found Notice");
                Set(p, "myText", Make<TextMeshProUGUI>("Text", p));
                Set(p, "scavengerPopup_t", p.gameObject.AddComponent<RectTransform>());
                p.Checkmark = Make<Animator>("Checkmark", p);
                foreach (int day in days)
                {
                    var item = Make<BoxCollider2D>("Snowman " + day);
                    // Items are spaced 3 units apart on x so their colliders never overlap and a
                    // tap hits one item; days 2, 5 and 9 sit at x 6, 15 and 27.
                    item.transform.position = new Vector3(day * 3, 0, 0);
                    item.gameObject.AddComponent<Animator>();
                    var found = item.gameObject.AddComponent<ScavengerHuntFound>();
                    found.hideUntilDay = day;
                    found.mySound = new[] { Prefabs.Clip("jingle") };
                }
                return p;
            });
            // One frame lets the items decide whether to show for the current date; the first test
            // relies on this when it checks that the day-9 item is already inactive.
            Engine.RunFrames(1);
            return popup;
        }

        /// <summary>
        /// Searches inactive objects too, because items for later days are deactivated; First
        /// throws when no item has that day.
        /// </summary>
        static ScavengerHuntFound Item(int day) => Object.FindObjectsOfType<ScavengerHuntFound>(true).First(f => f.hideUntilDay == day);

        [Fact]
        public void TappingTodaysItemSavesItShowsTheNoticeAndOpensTheHuntOnTheFirstFind()
        {
            // With the date on December 5, day 5 is today, day 2 is past and day 9 is still in the
            // future.
            DateModel.instance.setOverrides(2026, 12, 5, 12, 0, 0);
            Listen(ScavengerHuntCanvas.OPEN_SCAVENGER_HUNT_MODAL);
            var popup = Scene(2, 5, 9);
            Assert.False(Item(9).gameObject.activeSelf);

            Tap(Item(5));
            // The tracker keeps 25 characters, one per day; day 5 sets index 4, so only the fifth
            // character is '1'.
            Assert.Equal("0000100000000000000000000", PlayerPrefs.GetString(ScavengerHuntTracker.PLAYERPREF_SH_TRACKER_KEY));
            Assert.Equal("December 5", Get<TextMeshProUGUI>(popup, "myText").text);
            Assert.Contains("Transition", Item(5).GetComponent<Animator>().Triggers);
            // After 0.75 s the notice has slid to an anchored x of -10, compared to three decimal
            // places.
            Engine.Tick(0.75f);
            Assert.Equal(-10f, Get<RectTransform>(popup, "scavengerPopup_t").anchoredPosition.x, 3);

            // Finding day 2 sets index 1, and tapping day 5 again leaves its flag unchanged.
            Tap(Item(2));
            Tap(Item(5));
            Assert.Equal("0100100000000000000000000", PlayerPrefs.GetString(ScavengerHuntTracker.PLAYERPREF_SH_TRACKER_KEY));
            // Three taps raised the open-hunt event once, for the first find only.
            Assert.Single(Events);

            // Another visit: the found item is known as found.
            Scene(5);
            // The new scene reads the saved string, so day 5 starts out marked as found.
            Assert.True(Item(5).isFound);
        }

        [Fact]
        public void FindingTheLastItemRaisesTheCongratulations()
        {
            DateModel.instance.setOverrides(2026, 12, 25, 12, 0, 0);
            // Twenty-four '1's and a final '0' mark every day except the 25th as found.
            PlayerPrefs.SetString(ScavengerHuntTracker.PLAYERPREF_SH_TRACKER_KEY, new string('1', 24) + "0");
            Listen("showSHCongrats");
            Scene(25);
            // All days are not yet counted as found while day 25 is still '0'.
            Assert.False(ScavengerHuntTracker.getAllFound());
            Tap(Item(25));
            Assert.True(ScavengerHuntTracker.getAllFound());
            // Completing the last day raises the congratulations event exactly once.
            Assert.Single(Events);
        }

        // ---------- the hunt screen ----------
        static GameObject ModalPrefab(string name, int days) => Engine.MakePrefab(name, go =>
        {
            // The prefab holds a hunt modal with an exit button and a grid of `days` items, each
            // given its day number, two labels and the locked, open and found sprites.
            var modal = go.AddComponent<ScavengerHuntModal>();
            modal.exitButton = Make<Button>("Exit", modal);
            var grid = Make<RectTransform>("Grid", modal);
            Set(modal, "ScavengerHuntItemContainer", grid.gameObject);
            // Days are numbered from 1, so day d reads tracker index d - 1.
            for (int d = 1; d <= days; d++)
            {
                var item = Make<ScavengerHuntItem>("Day " + d, grid);
                item.gameObject.AddComponent<Image>();
                item.gameObject.AddComponent<Button>();
                Set(item, "day", d);
                Set(item, "dayText", Make<TextMeshProUGUI>("Day", item));
                Set(item, "findMeText", Make<TextMeshProUGUI>("Find Me", item));
                Set(item, "lockedImage", LockedSprite);
                Set(item, "unlockedImage", OpenSprite);
                Set(item, "foundImage", FoundSprite);
            }
        });

        /// <summary>
        /// The zoom component sits on the same object as the comic modal and works on its own
        /// content and mask rects.
        /// </summary>
        static GameObject ComicPrefab() => Engine.MakePrefab("Comic Modal", go =>
        {
            var comic = go.AddComponent<ScavengerHuntComicModal>();
            Set(comic, "comicImage", Make<RawImage>("Comic", comic));
            Set(comic, "nextButton", Make<Button>("Next", comic));
            Set(comic, "backButton", Make<Button>("Back", comic));
            comic.closeButton = Make<Button>("Close", comic);
            var zoom = go.AddComponent<ScavengerHuntZoomableComic>();
            zoom.scrollViewContent = Make<RectTransform>("Content", comic);
            zoom.scrollViewMask = Make<RectTransform>("Mask", comic);
            zoom.zoomInstructions = Make<TextMeshProUGUI>("Zoom Hint", comic);
            (zoom.zoomInstructionsZoomInText, zoom.zoomInstructionsZoomOutText) = ("Double-tap to zoom in", "Double-tap to zoom out");
        });

        /// <summary>
        /// Both the desktop and mobile modals get four days, so either one gives the same four
        /// items whichever the canvas picks.
        /// </summary>
        static ScavengerHuntCanvas HuntCanvas()
        {
            var canvas = Engine.Build(() =>
            {
                var c = Make<ScavengerHuntCanvas>("Scavenger Hunt Canvas");
                Set(c, "desktopModal", ModalPrefab("Desktop Modal", 4));
                Set(c, "mobileModal", ModalPrefab("Mobile Modal", 4));
                Set(c, "comicModal", ComicPrefab());
                Set(c, "overlay", new GameObject("Overlay"));
                return c;
            });
            // The comic key list is registered after the build but before the first frame runs;
            // day 1's comic is the first entry.
            Addressables.Catalog["Comics"] = new List<string> { "Comics1", "Comics2", "Comics3" };
            Engine.RunFrames(1);
            return canvas;
        }

        /// <summary>
        /// Includes inactive items so they can be read before the modal is shown.
        /// </summary>
        static ScavengerHuntItem[] Items(ScavengerHuntCanvas c) => c.GetComponentsInChildren<ScavengerHuntItem>(true);
        /// <summary>
        /// Gives the sprite name, with " off" added when the button can't be clicked, for example
        /// "locked off".
        /// </summary>
        static string Shown(ScavengerHuntItem item) => item.GetComponent<Image>().sprite.name + (item.GetComponent<Button>().interactable ? "" : " off");

        [Fact]
        public void TheHuntListsEachDayAndAFoundDaysComicOpensInItsPlace()
        {
            DateModel.instance.setOverrides(2026, 12, 3, 12, 0, 0);
            // The saved string has only two characters: day 1 found and day 2 not, so the code
            // must cope with a string shorter than 25.
            PlayerPrefs.SetString(ScavengerHuntTracker.PLAYERPREF_SH_TRACKER_KEY, "10");
            var canvas = HuntCanvas();
            var modal = canvas.GetComponentInChildren<ScavengerHuntModal>(true);
            var comic = canvas.GetComponentInChildren<ScavengerHuntComicModal>(true);
            var overlay = Get<GameObject>(canvas, "overlay");
            Assert.False(modal.gameObject.activeSelf || overlay.activeSelf);

            EventManager.instance.DispatchEvent(ScavengerHuntCanvas.OPEN_SCAVENGER_HUNT_MODAL);
            Assert.True(modal.gameObject.activeSelf && overlay.activeSelf);
            // On December 3, day 1 is found, days 2 and 3 are open but unfound, and day 4 is in
            // the future, so it is locked and not clickable.
            Assert.Equal(new[] { "found", "open", "open", "locked off" }, Items(canvas).Select(Shown));
            // An open but unfound day shows its find-me label.
            Assert.True(Get<TextMeshProUGUI>(Items(canvas)[1], "findMeText").gameObject.activeSelf);

            Click(Items(canvas)[0].GetComponent<Button>());
            // Two frames give the comic's first texture time to load before it is checked.
            Engine.RunFrames(2);
            Assert.Equal("Comics1", Get<RawImage>(comic, "comicImage").texture.name);
            Assert.Equal(1f, comic.GetComponent<CanvasGroup>().alpha);
            Assert.False(modal.gameObject.activeSelf);
            Assert.True(overlay.activeSelf);
            // The back button is hidden on the first page.
            Assert.False(Get<Button>(comic, "backButton").gameObject.activeSelf);

            Click(Get<Button>(comic, "nextButton"));
            Engine.RunFrames(1);
            // One frame plus half a second lets the page change finish, after which exactly one
            // release has been counted.
            Engine.Tick(0.5f);
            Assert.Equal("Comics2", Get<RawImage>(comic, "comicImage").texture.name);
            Assert.Equal(1, Addressables.Released);

            Click(comic.closeButton);
            // Closing fades the comic to alpha 0 and brings the hunt modal back; exit then hides
            // the modal and the overlay together.
            Assert.Equal(0f, comic.GetComponent<CanvasGroup>().alpha);
            Assert.True(modal.gameObject.activeSelf);
            Click(modal.exitButton);
            Assert.False(modal.gameObject.activeSelf || overlay.activeSelf);
        }

        [Fact]
        public void AnItemWithoutADayIsLockedAndTheOthersStillShow()
        {
            DateModel.instance.setOverrides(2026, 12, 3, 12, 0, 0);
            var canvas = HuntCanvas();
            // Day 0 is set after the build but before opening, so the list is filled with the
            // changed value.
            Set(Items(canvas)[0], "day", 0);
            EventManager.instance.DispatchEvent(ScavengerHuntCanvas.OPEN_SCAVENGER_HUNT_MODAL);
            // With no saved progress, the dayless item and future day 4 are locked, while days 2
            // and 3 still show as open.
            Assert.Equal(new[] { "locked off", "open", "open", "locked off" }, Items(canvas).Select(Shown));
        }

        [Fact]
        public void ADoubleTapOnTheComicZoomsInAndAnotherZoomsOut()
        {
            DateModel.instance.setOverrides(2026, 12, 3, 12, 0, 0);
            var zoom = HuntCanvas().GetComponentInChildren<ScavengerHuntZoomableComic>(true);
            // Each press waits `after` seconds, then holds the mouse on the comic mask for one
            // frame and releases it.
            void Press(float after)
            {
                Engine.Tick(after);
                Input.mousePosition = zoom.scrollViewMask.position;
                Input.Press(KeyCode.Mouse0);
                Engine.Frame();
                Input.Release(KeyCode.Mouse0);
            }
            // Presses 1 s apart are too far apart to count as a double tap, so the scale stays at
            // 1.
            Press(1f);
            Press(1f);
            Assert.Equal(Vector3.one, zoom.scrollViewContent.localScale);
            // The third press comes 0.2 s after the second and completes a double tap, doubling
            // the scale and switching the hint to zoom out.
            Press(0.2f);
            Assert.Equal(Vector3.one * 2f, zoom.scrollViewContent.localScale);
            Assert.Equal("Double-tap to zoom out", zoom.zoomInstructions.text);
            Press(0.2f);
            // The fourth press does not zoom out, so the press that finished one double tap cannot
            // also start the next; the fifth press pairs with the fourth.
            Assert.Equal(Vector3.one * 2f, zoom.scrollViewContent.localScale);
            Press(0.2f);
            Assert.Equal(Vector3.one, zoom.scrollViewContent.localScale);
        }

        [Fact]
        public void TheReindeerTakesOffOnceFindsItsDaysItemAndLeavesTheSleigh()
        {
            DateModel.instance.setOverrides(2026, 12, 7, 12, 0, 0);
            // With no days, the scene still holds the tracker and the notice that a found item
            // needs.
            Scene();
            var reindeer = Engine.Build(() =>
            {
                var r = Make<ReindeerFlashSequencer>("Reindeer");
                r.ReindeerIdle = new GameObject("Idle");
                r.ReindeerTakeoff = HomeSceneTests.Clip("Takeoff");
                r.SantaSleigh = new GameObject("Sleigh");
                r.gameObject.AddComponent<BoxCollider2D>();
                r.gameObject.AddComponent<Animator>();
                // The reindeer is itself the day-7 item, so tapping it both records the find and
                // starts its takeoff.
                r.gameObject.AddComponent<ScavengerHuntFound>().hideUntilDay = 7;
                return r;
            });
            Engine.RunFrames(1);
            Tap(reindeer);
            Assert.True(reindeer.ReindeerTakeoff.activeSelf && reindeer.ReindeerTakeoff.GetComponent<FTRuntime.SwfClipController>().isPlaying);
            // Day 7 sets tracker index 6.
            Assert.Equal("0000001000000000000000000", PlayerPrefs.GetString(ScavengerHuntTracker.PLAYERPREF_SH_TRACKER_KEY));
            // After 1.1 s the takeoff has ended: the sleigh is shown and both reindeer objects are
            // hidden.
            Engine.Tick(1.1f);
            Assert.True(reindeer.SantaSleigh.activeSelf);
            Assert.False(reindeer.ReindeerTakeoff.activeSelf || reindeer.ReindeerIdle.activeSelf);
        }
    }
}
