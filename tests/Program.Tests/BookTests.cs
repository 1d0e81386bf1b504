/*
 * Tests the book UI against the StandIn engine: page turning and covers, table of contents jumps,
 * date locks, the scavenger hunt picture book with its saved progress, the photo album pages and
 * the camera controller. MakeBook builds a book laid out as a scene holds it, and Shown reports
 * the active page IDs sorted, so each test drives the book through buttons or methods and then
 * checks which spread is visible. Found builds the hunt tracker and its pop-up, runs a frame so
 * they start, then records days. DateModel overrides fix the current date that locks and album
 * pages compare against.
 */
using System;
using System.Linq;
using Advent.Core;
using Advent.Core.Books;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Storage = StorageInterface.Storage;

namespace Program.Tests
{
    public class BookTests : AppTest
    {
        /// <summary>A book as its scene holds it: covers, two page anchors with pages p0.. alternating
        /// left and right, and the buttons wired to the book's methods.</summary>
        internal static T MakeBook<T>(int pages, Action<T> setup = null) where T : Book => Engine.Build(() =>
        {
            var book = Make<T>("Book");
            var ui = book.bookUI = Make<BookUIElements>("UI", book);
            ui.coverPage = Make<RectTransform>("Cover", book);
            ui.backCoverPage = Make<RectTransform>("Back Cover", book);
            // The anchors sit under bookGameObject, so scaling that object scales the pages with
            // it.
            ui.bookGameObject = Make<RectTransform>("Pages", book).gameObject;
            ui.leftPagePosition = Make<RectTransform>("Left", ui.bookGameObject.transform);
            ui.rightPagePosition = Make<RectTransform>("Right", ui.bookGameObject.transform);
            (ui.prevButton = Make<Button>("Prev", book)).onClick.AddListener(book.PrevPage);
            (ui.nextButton = Make<Button>("Next", book)).onClick.AddListener(book.NextPage);
            (ui.coverOpenButton = Make<Button>("Open", book)).onClick.AddListener(book.Open);
            // Even indices go left and odd right, so p0 and p1 form the first spread, and an odd
            // count leaves the last spread with only a left page.
            for (int i = 0; i < pages; i++)
            {
                var page = Make<BookPage>("Page " + i, i % 2 == 0 ? ui.leftPagePosition : ui.rightPagePosition);
                page.pageID = "p" + i;
                page.rectTransform = page.gameObject.AddComponent<RectTransform>();
            }
            // setup runs before the caller's first RunFrames, so fields set here are in place
            // before the book starts.
            setup?.Invoke(book);
            return book;
        });

        /// <summary>
        /// The true argument includes inactive objects, so hidden pages are found too.
        /// </summary>
        static BookPage Page(Book book, int i) => book.GetComponentsInChildren<BookPage>(true).First(p => p.pageID == "p" + i);
        /// <summary>
        /// Only active pages count; the IDs are sorted as strings, so an empty result means no page
        /// shows, and the order holds only while there are fewer than ten pages (p10 would sort
        /// before p2).
        /// </summary>
        internal static string Shown(Book book) => string.Join(",", book.GetComponentsInChildren<BookPage>().Select(p => p.pageID).OrderBy(id => id));
        /// <summary>
        /// Fails the test if any logged line starts with Exception or Error.
        /// </summary>
        static void NoErrors() => Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));

        /// <summary>
        /// Adds a contents button whose component of type T targets book and pageID; the lockable
        /// variant also needs its active and locked label objects.
        /// </summary>
        static Button Contents<T>(Book book, string pageID) where T : TableOfContentsButton
        {
            var button = Make<Button>("Contents " + pageID, book);
            var toc = button.gameObject.AddComponent<T>();
            toc.book = book;
            toc.pageID = pageID;
            if (toc is LockableTableOfContentsButton lockable)
            {
                lockable.activeText = new GameObject("Active");
                lockable.lockedText = new GameObject("Locked");
            }
            return button;
        }

        /// <summary>The main scene's scavenger hunt: its tracker (with its pop-up) records the found days.</summary>
        static void Found(params int[] days)
        {
            Engine.Build(() =>
            {
                var popup = Make<ScavengerPopUp>("Scavenger Pop-Up");
                Set(popup, "myText", Make<TextMeshProUGUI>("Text", popup));
                Set(popup, "scavengerPopup_t", popup.gameObject.AddComponent<RectTransform>());
                popup.Checkmark = popup.gameObject.AddComponent<Animator>();
                Make<ScavengerHuntTracker>("Tracker");
            });
            // One frame lets the tracker and pop-up start before any day is recorded.
            Engine.RunFrames(1);
            foreach (int day in days) ScavengerHuntTracker.foundItem(day);
        }

        [Fact]
        public void ABookOpensTurnsItsSpreadsAndJumpsFromTheTableOfContents()
        {
            Button toc = null;
            // The contents button targets P3 in capitals while the page ID is p3, yet the jump
            // lands on p2,p3.
            var book = MakeBook<Book>(5, b => { b.enableBackCover = true; toc = Contents<TableOfContentsButton>(b, "P3"); });
            var ui = book.bookUI;
            Engine.RunFrames(1);
            Assert.True(ui.coverPage.gameObject.activeSelf);
            // Before opening, only the front cover shows and no page is active.
            Assert.Equal("", Shown(book));

            Click(ui.coverOpenButton);
            Assert.Equal("p0,p1", Shown(book));
            // Two turns from p0,p1 pass p2,p3 and reach p4, which shows alone on the left because
            // five pages leave the last spread without a right page.
            Click(ui.nextButton);
            Click(ui.nextButton);
            Assert.Equal("p4", Shown(book));
            Assert.Same(ui.leftPagePosition, Page(book, 4).transform.parent);
            // With enableBackCover set, turning past the last spread shows the back cover.
            Click(ui.nextButton);
            Assert.True(ui.backCoverPage.gameObject.activeSelf);

            Click(toc);
            Assert.Equal("p2,p3", Shown(book));
            Assert.False(ui.backCoverPage.gameObject.activeSelf);
            // Two back turns from p2,p3 reach p0,p1 and then the front cover.
            Click(ui.prevButton);
            Click(ui.prevButton);
            Assert.True(ui.coverPage.gameObject.activeSelf);
            NoErrors();
        }

        [Fact]
        public void WithoutCoversTheEndsHideTheirButtonsAndAStartJumpOpensItsSpread()
        {
            Screen.height = 800;
            // JumpToPageOnStart is static; the book opens on the spread holding page 3 and sets it
            // back to -1, so books made later open normally.
            Book.JumpToPageOnStart = 3;
            var book = MakeBook<Book>(4, b => b.enableFrontCover = false);
            var ui = book.bookUI;
            Engine.RunFrames(1);
            Assert.Equal("p2,p3", Shown(book));
            Assert.Equal(-1, Book.JumpToPageOnStart);
            // The next button hides on the last spread, and NextPage there leaves currentPage at
            // 2.
            Assert.False(ui.nextButton.gameObject.activeSelf);
            book.NextPage();
            Assert.Equal(2, book.currentPage);

            // An unknown ID falls back to the first spread, where the previous button hides since
            // there is no front cover to return to.
            book.GoToPageID("nowhere");
            Assert.Equal("p0,p1", Shown(book));
            Assert.False(ui.prevButton.gameObject.activeSelf);
            Assert.True(ui.nextButton.interactable);
            // 1280 x 800 is narrower than 16:9, so the book shrinks to fit.
            Assert.Equal(0.8f, ui.bookGameObject.transform.localScale.x, 3);
        }

        [Fact]
        public void LockedPagesStayOutOfReachUntilTheirDay()
        {
            Hooks();
            // Day 3 is below the lock's dateThreshold of 5, so p4 starts locked.
            DateModel.instance.setOverrides(2026, 12, 3, 12, 0, 0);
            Button locked = null, open = null;
            var book = MakeBook<LockableAdventBook>(6, b =>
            {
                b.bookLocks = new[] { new LockableAdventBook.AdventBookLock { PageIDToLock = "p4", dateThreshold = 5 } };
                locked = Contents<LockableTableOfContentsButton>(b, "p4");
                open = Contents<LockableTableOfContentsButton>(b, "p3");
            });
            Engine.RunFrames(1);
            var lockedToc = locked.GetComponent<LockableTableOfContentsButton>();
            // A locked contents button is not clickable and shows its locked label in place of the
            // active one.
            Assert.False(locked.interactable);
            Assert.True(lockedToc.lockedText.activeSelf);
            Assert.False(lockedToc.activeText.activeSelf);
            Assert.True(open.interactable);

            Click(open);
            Assert.Equal("p2,p3", Shown(book));
            // On day 3 the next button hides at p2,p3, because the following spread starts with
            // the locked p4.
            Assert.False(book.bookUI.nextButton.gameObject.activeSelf);
            // Jumping to p5, on the locked spread, leaves the book where it was.
            book.GoToPageID("p5");
            Assert.Equal("p2,p3", Shown(book));

            // Moving the date to day 5 unlocks p4 without rebuilding the book, so the lock check
            // reads the date at call time.
            DateModel.instance.setOverrides(2026, 12, 5, 12, 0, 0);
            Assert.False(book.IsPageIDLocked("p4"));
            book.NextPage();
            Assert.Equal("p4,p5", Shown(book));
            NoErrors();
        }

        /// <summary>
        /// Day 0 has two pictures on p0 and day 1 one picture on p2; p0 also holds a reveal object
        /// carrying EnableIfScavengerItemFound.
        /// </summary>
        static LockableScavengerHuntBook ScavengerBook() => MakeBook<LockableScavengerHuntBook>(4, book =>
        {
            Picture(Page(book, 0), 0, 0);
            Picture(Page(book, 0), 0, 1);
            Picture(Page(book, 2), 1, 0);
            var reveal = Make<SetVisibilityOnPageComplete>("Day 1 Reveal", Page(book, 0));
            reveal.setVisible = true;
            reveal.gameObject.AddComponent<EnableIfScavengerItemFound>();
        });

        /// <summary>
        /// Builds a picture button with sketch and colour images and wires its click to the
        /// picture's Click.
        /// </summary>
        static void Picture(BookPage page, int day, int index)
        {
            var button = Make<Button>($"Picture {day}.{index}", page);
            var image = button.gameObject.AddComponent<ScavengerHuntBookImage>();
            image.dayIndex = day;
            image.imageIndex = index;
            image.sketchImage = Make<Image>("Sketch", button);
            image.colorImage = Make<Image>("Colour", button);
            button.onClick.AddListener(image.Click);
        }

        /// <summary>
        /// Sorting by day, then index, makes entries 0 and 1 the day-0 pictures and entry 2 the
        /// day-1 picture.
        /// </summary>
        static ScavengerHuntBookImage[] Pictures(Book book)
            => book.GetComponentsInChildren<ScavengerHuntBookImage>(true).OrderBy(i => i.dayIndex).ThenBy(i => i.imageIndex).ToArray();

        [Fact]
        public void ScavengerPicturesOfFoundDaysColourInAndComeBackColouredFromStorage()
        {
            Hooks();
            // Found day 1 opens the day-0 pictures and leaves day 1 shut; the next test shows day
            // 2 opening dayIndex 1.
            Found(1);
            var book = ScavengerBook();
            Engine.RunFrames(1);
            Listen(LockableScavengerHuntBook.ALLIMAGESFORDAYCLICKED);
            var pictures = Pictures(book);
            var reveal = book.GetComponentInChildren<SetVisibilityOnPageComplete>(true).GetComponent<CanvasGroup>();
            // The reveal object starts active but fully transparent.
            Assert.True(reveal.gameObject.activeSelf);
            Assert.Equal(0f, reveal.alpha);
            Assert.True(pictures[0].GetComponent<Button>().interactable);
            Assert.False(pictures[2].GetComponent<Button>().interactable);

            Click(pictures[0].GetComponent<Button>());
            // After 1.1 seconds the clicked picture is fully coloured with its sketch faded out,
            // and with one of two pictures done no event is raised yet.
            Engine.Tick(1.1f);
            Assert.Equal(1f, pictures[0].colorImage.color.a);
            Assert.Equal(0f, pictures[0].sketchImage.color.a);
            Assert.Empty(Events);
            Click(pictures[1].GetComponent<Button>());
            // The second day-0 click completes the day, raising one event with data (0, true) and
            // fading the reveal to full alpha.
            Engine.Tick(2.1f);
            Assert.Equal((0, true), Events[0].data);
            Assert.Equal(1f, reveal.alpha);
            // The save stored under ScavengerHuntSaveData in PlayerPrefs is checked only by its
            // prefix.
            Assert.StartsWith("3,0,", Storage.GetString("ScavengerHuntSaveData", "PlayerPrefs"));

            // The save is flushed and the user logs out and back in before the book is rebuilt, so
            // the rebuilt book starts after that round trip.
            Storage.SaveAll();
            Storage.LogoutUser();
            Storage.LoginUser("Advent Player");
            UnityEngine.Object.Destroy(book.gameObject);
            Engine.RunFrames(1);
            // Starting at page 2 opens p2,p3, which has the day-1 picture.
            Book.JumpToPageOnStart = 2;
            book = ScavengerBook();
            Engine.RunFrames(2);
            pictures = Pictures(book);
            // A completed picture comes back coloured and no longer clickable, the reveal comes
            // back at full alpha, and the unfinished day-1 picture stays uncoloured.
            Assert.True(pictures[1].colorImage.enabled);
            Assert.False(pictures[1].sketchImage.enabled);
            Assert.False(pictures[1].GetComponent<Button>().interactable);
            Assert.Equal(1f, book.GetComponentInChildren<CanvasGroup>(true).alpha);
            Assert.Equal("p2,p3", Shown(book));
            Assert.False(pictures[2].colorImage.enabled);
            NoErrors();
        }

        [Fact]
        public void ScavengerBookLeavesUnfoundDaysShutAndExitsToWhereItWasOpenedFrom()
        {
            Hooks();
            Found(2);
            // The first exit is expected to arrive at the scene stored in LAST_SCENE_VISIT.
            PlayerPrefs.SetString("LAST_SCENE_VISIT", "Homebase");
            var book = ScavengerBook();
            Engine.RunFrames(1);
            Assert.False(book.GetComponentInChildren<SetVisibilityOnPageComplete>(true).gameObject.activeSelf);
            Assert.False(Pictures(book)[0].GetComponent<Button>().interactable);
            Assert.True(Pictures(book)[2].GetComponent<Button>().interactable);

            // Each pass exits the current book, checks the arrival scene and builds a new book
            // there; the second exit, from Homebase, goes to HomeInterior_Art.
            foreach (string scene in new[] { "Homebase", "HomeInterior_Art" })
            {
                UnityEngine.Object.FindObjectOfType<LockableScavengerHuntBook>().ExitBook();
                Assert.True(ArriveAt(scene));
                ScavengerBook();
                Engine.RunFrames(1);
            }
            NoErrors();
        }

        static SantaPhotoAlbumPage AlbumPage(int day)
        {
            var page = Make<SantaPhotoAlbumPage>("Day " + day);
            page.day = day;
            page.santaImage = Make<Image>("Santa", page);
            page.lockImage = Make<Image>("Lock", page);
            page.hintText = Make<TextMeshProUGUI>("Hint", page);
            return page;
        }

        /// <summary>
        /// The lock image takes precedence over the hint text; with neither showing, the page
        /// counts as found.
        /// </summary>
        static string State(SantaPhotoAlbumPage p)
            => p.lockImage.gameObject.activeSelf ? "locked" : p.hintText.gameObject.activeSelf ? "hint" : "found";

        [Fact]
        public void PhotoAlbumShowsFoundPhotosAHintForTheNextDayAndLocksPastIt()
        {
            Hooks();
            DateModel.instance.setOverrides(2026, 12, 5, 12, 0, 0);
            Found(1, 2, 4);
            var pages = Engine.Build(() => new[] { 2, 3, 4, 6 }.Select(AlbumPage).ToArray());
            // On day 5 with days 1, 2 and 4 found, day 2 shows found, day 3 (the first unfound
            // day) shows the hint, and days 4 and 6 show locked.
            Assert.Equal("found,hint,locked,locked", string.Join(",", pages.Select(State)));
            Assert.Equal(0f, pages[1].santaImage.color.a);

            // Hint fades the hidden photo to 0.3 alpha by 0.6 seconds and back to 0 by 2.1
            // seconds; a second call plays the same fade again.
            pages[1].Hint();
            Engine.Tick(0.6f);
            Assert.Equal(0.3f, pages[1].santaImage.color.a, 3);
            Engine.Tick(1.5f);
            Assert.Equal(0f, pages[1].santaImage.color.a, 3);
            pages[1].Hint();
            Engine.Tick(0.6f);
            Assert.Equal(0.3f, pages[1].santaImage.color.a, 3);

            // After day 3 is found, turning day 4's page off and on refreshes it on enable, and it
            // now shows found at full alpha.
            ScavengerHuntTracker.foundItem(3);
            pages[2].gameObject.SetActive(false);
            pages[2].gameObject.SetActive(true);
            Assert.Equal("found", State(pages[2]));
            Assert.Equal(1f, pages[2].santaImage.color.a);
        }

        [Fact]
        public void TheBookCameraPansWithADragInsideTheWorldAndZoomsWithTheWheelAndButtons()
        {
            var cam = Make<Camera>("Main Camera");
            // An orthographic size of 540 gives a view 1080 units high.
            cam.orthographicSize = 540;
            var control = cam.gameObject.AddComponent<BookCameraController>();
            control.zoomIncrement = 100;
            control.zoomAnimationLength = 0.5f;
            var reset = control.DesktopResetCameraButton = new GameObject("Reset");
            control.MobileResetCameraButton = new GameObject("Reset Mobile");
            Engine.RunFrames(1);

            Input.mousePosition = new Vector3(640, 360);
            Input.Press(KeyCode.Mouse0);
            Engine.RunFrames(1);
            // A 100-pixel drag to the left moves the camera 150 units right, 1.5 world units per
            // pixel at this zoom.
            Input.mousePosition = new Vector3(540, 360);
            Engine.RunFrames(1);
            Assert.Equal(150f, cam.transform.position.x, 3);
            Input.mousePosition = new Vector3(240, 360);
            Engine.RunFrames(1);
            // The 1920-unit-wide view stops where its edge meets the world's (1280 - 960).
            Assert.Equal(320f, cam.transform.position.x, 3);
            Assert.True(control.IsCameraMoved());
            Input.Release(KeyCode.Mouse0);
            // Dragging alone leaves the reset button hidden.
            Assert.False(reset.activeSelf);

            Input.SetAxis("Mouse ScrollWheel", 1);
            Engine.RunFrames(1);
            Input.SetAxis("Mouse ScrollWheel", 0);
            // One wheel step zooms in by zoomIncrement, 540 to 440, and shows the reset button.
            Assert.Equal(440f, cam.orthographicSize, 3);
            Assert.True(reset.activeSelf);
            control.animateZoomIn();
            Engine.Tick(0.6f);
            control.animateZoomIn();
            Engine.Tick(0.6f);
            // Two animated zoom-ins from 440 stop at 340, the same closest zoom the wheel stops at
            // in the next test, so the second call goes no further.
            Assert.Equal(340f, cam.orthographicSize, 3);

            // Returning puts the camera back at the origin, hides the reset button and clears the
            // moved state.
            control.ReturnCamera(true);
            Engine.RunFrames(1);
            Assert.Equal(Vector3.zero, cam.transform.position);
            Assert.False(reset.activeSelf);
            Assert.False(control.IsCameraMoved());
        }

        [Fact]
        public void TheWheelZoomStopsAtTheLimitsAndTheReturnMovesTheCameraFromAnotherObject()
        {
            var cam = Make<Camera>("Main Camera");
            (cam.tag, cam.orthographicSize) = ("MainCamera", 540);
            var control = Make<BookCameraController>("Book Camera");
            Engine.RunFrames(1);
            // A wheel value of 10 would zoom far past the limit, but the size stops at 340.
            Input.SetAxis("Mouse ScrollWheel", 10);
            Engine.RunFrames(1);
            Input.SetAxis("Mouse ScrollWheel", 0);
            Assert.Equal(340f, cam.orthographicSize, 3);

            Input.mousePosition = new Vector3(640, 360);
            Input.Press(KeyCode.Mouse0);
            Engine.RunFrames(1);
            Input.mousePosition = new Vector3(540, 360);
            Engine.RunFrames(1);
            Input.Release(KeyCode.Mouse0);
            Assert.NotEqual(0f, cam.transform.position.x);
            // The animated return restores both the origin position and the starting size 540
            // within 0.6 seconds.
            control.animateReturnCamera();
            Engine.Tick(0.6f);
            Assert.Equal((Vector3.zero, 540f), (cam.transform.position, cam.orthographicSize));
        }
    }
}
