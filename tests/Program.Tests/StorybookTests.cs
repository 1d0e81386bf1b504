/*
 * Tests storybook components, each built on its own in an empty engine: a six-page book with a
 * page-turn animation and a contents button, the meet-the-gang modal, the book camera's bounds
 * changer and the book share manager. The turning clip's animation events are called directly
 * through ShowFirstPage and ShowSecondPage, and the Animator's recorded Triggers show which
 * animations were requested. The share tests drive the save path, native share and addressable
 * loading, counting releases through Addressables.Released.
 */
using System.IO;
using System.Collections.Generic;
using Advent.Core;
using Advent.Core.Books;
using StandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class StorybookTests : AppTest
    {
        /// <summary>
        /// Runs the app's BeforeSceneLoad initialize hooks before each test.
        /// </summary>
        public StorybookTests() => Hooks();

        // ---------- page turns ----------
        /// <summary>A six-page book without covers, its page-turn animation and a contents button that turns to p4.</summary>
        static (PageTurnAnimation turn, Button contents) TurningBook()
        {
            PageTurnAnimation turn = null;
            Button contents = null;
            // Covers are off and the book starts open, so pages p0 and p1 are shown first.
            BookTests.MakeBook<Book>(6, book =>
            {
                (book.enableFrontCover, book.initialState) = (false, Book.BookInitialState.Open);
                turn = Make<PageTurnAnimation>("Page Turn", book);
                turn.book = book;
                turn.anim = turn.gameObject.AddComponent<Animator>();
                turn.pageTurnSFX = new[] { Prefabs.Clip("page 1"), Prefabs.Clip("page 2") };
                contents = Make<Button>("Contents p4", book);
                // The contents button turns to page id "p4" through the turn animation rather than
                // jumping the book directly.
                var toc = contents.gameObject.AddComponent<TableOfContentsButton_PageTurn>();
                (toc.book, toc.pageID, toc.anim) = (book, "p4", turn);
            });
            Engine.RunFrames(1);
            return (turn, contents);
        }

        /// <summary>The turning clip's two animation events.</summary>
        static void PlayTurn(PageTurnAnimation turn)
        {
            turn.ShowFirstPage();
            turn.ShowSecondPage();
        }

        [Fact]
        public void APageTurnAnimatesWithASoundAndTheContentsJumpTurnsToItsPage()
        {
            var (turn, contents) = TurningBook();
            Assert.Equal("p0,p1", BookTests.Shown(turn.book));
            // NextPage sets the "TurnPage" trigger and plays one page sound; ShowFirstPage then
            // shows p3 beside p0, and ShowSecondPage lands on page 2 showing p2 and p3.
            turn.NextPage();
            Assert.Equal(new List<string> { "TurnPage" }, turn.anim.Triggers);
            Assert.Single(SFXPlayer.instance.GetComponent<AudioSource>().OneShots);
            turn.ShowFirstPage();
            Assert.Equal("p0,p3", BookTests.Shown(turn.book));
            turn.ShowSecondPage();
            Assert.Equal((2, "p2,p3"), (turn.book.currentPage, BookTests.Shown(turn.book)));

            // After the contents click, a PrevPage and one full turn land on p4 and p5.
            Click(contents);
            turn.PrevPage();
            PlayTurn(turn);
            Assert.Equal("p4,p5", BookTests.Shown(turn.book));
            // Turning back mirrors the animation object (x scale −1), and the full turn returns to
            // p2 and p3.
            turn.PrevPage();
            Assert.Equal(1f, -turn.transform.localScale.x);
            PlayTurn(turn);
            Assert.Equal("p2,p3", BookTests.Shown(turn.book));
        }

        [Fact]
        public void APressDuringATurnCommitsItAndNearTheEndCancelsTheAnimation()
        {
            var (turn, _) = TurningBook();
            // A second press during a turn commits the first, giving page 2 and two triggers; a
            // third press leaves page 4 and ends the triggers with "Cancel".
            turn.NextPage();
            turn.NextPage();
            Assert.Equal(2, turn.book.currentPage);
            Assert.Equal(new List<string> { "TurnPage", "TurnPage" }, turn.anim.Triggers);
            turn.NextPage();
            Assert.Equal(4, turn.book.currentPage);
            Assert.Equal("Cancel", turn.anim.Triggers[^1]);
        }

        // ---------- meet the gang ----------
        static MeetTheGangCanvas Gang() => Engine.Build(() =>
        {
            var c = Make<MeetTheGangCanvas>("Meet The Gang");
            (c.desktopModal, c.mobileModal, c.overlay) = (new GameObject("Desktop"), new GameObject("Mobile"), new GameObject("Overlay"));
            c.desktopScrollRect = Make<ScrollRect>("Scroll", c);
            (c.desktopLeftButton, c.desktopRightButton) = (new GameObject("Left"), new GameObject("Right"));
            // Half a second per scroll, so each 0.6-second tick below lets a scroll finish.
            c.desktopScrollDuration = 0.5f;
            return c;
        });

        [Fact]
        public void TheGangModalTogglesScrollsByHalvesAndItsButtonOpensTheBookAtTheCharactersPage()
        {
            Open(SceneNavigator.mainScene.sceneName);
            var gang = Gang();
            Engine.RunFrames(1);
            Assert.False(gang.desktopModal.activeSelf || gang.overlay.activeSelf);
            gang.Toggle();
            Assert.True(gang.desktopModal.activeSelf && gang.overlay.activeSelf);
            Assert.False(gang.desktopLeftButton.activeSelf);
            // Dragging is off while a scroll runs; one scroll moves to 0.5, and the second reaches
            // the end and hides the right button.
            gang.ScrollRight();
            Assert.False(gang.desktopScrollRect.horizontal);
            Engine.Tick(0.6f);
            Assert.Equal(0.5f, gang.desktopScrollRect.horizontalNormalizedPosition);
            Assert.True(gang.desktopScrollRect.horizontal && gang.desktopLeftButton.activeSelf && gang.desktopRightButton.activeSelf);
            gang.ScrollRight();
            Engine.Tick(0.6f);
            Assert.False(gang.desktopRightButton.activeSelf);
            gang.Toggle();
            Assert.False(gang.desktopModal.activeSelf);

            // The button stores page 7 in Book.JumpToPageOnStart, then navigates to its scene.
            var button = Make<MTGModalButton>("Linus");
            button.pageNumber = 7;
            button.GetComponent<SceneNavigationComponent>().sceneToNavigateTo = "Homebase";
            button.GoToBookPage();
            Assert.Equal(7, Book.JumpToPageOnStart);
            Assert.True(ArriveAt("Homebase"));
        }

        [Theory]
        [InlineData(1920, 1080, 30f)]
        [InlineData(1024, 768, 20f)]
        public void ABooksCameraGetsSmallerLimitsOnNarrowerScreens(int width, int height, float limit)
        {
            (Screen.width, Screen.height) = (width, height);
            var changer = Engine.Build(() =>
            {
                var c = Make<BookCameraController>("Book Camera").gameObject.AddComponent<BookCameraBoundsChanger>();
                (c.defaultWorldLimits, c.smallerWorldLimits) = (new Vector2(30, 30), new Vector2(20, 20));
                return c;
            });
            Engine.RunFrames(1);
            Assert.Equal(limit, changer.GetComponent<BookCameraController>().worldLimits.x);
        }

        // ---------- share ----------
        static BookShareManager Share() => Engine.Build(() =>
        {
            var s = Make<BookShareManager>("Share");
            (s.desktopUI, s.mobileUI, s.overlay) = (new GameObject("Desktop"), new GameObject("Mobile"), new GameObject("Overlay"));
            // The overlay starts hidden, so the tests can see Open turn it on.
            s.overlay.SetActive(false);
            s.desktopImagePreview = Make<RawImage>("Desktop Preview", s);
            s.mobileImagePreview = Make<RawImage>("Mobile Preview", s);
            s.cameraController = Make<BookCameraController>("Book Camera");
            return s;
        });

        [Fact]
        public void ASharedPictureIsPreviewedWithTheCameraLockedThenSavedOrShared()
        {
            var share = Share();
            Engine.RunFrames(1);
            // On desktop, Open shows the desktop UI and the overlay and locks camera panning and
            // zooming.
            share.Open(new Texture2D(4, 4) { name = "Recipe 12" });
            Assert.True(share.desktopUI.activeSelf && share.overlay.activeSelf && !share.mobileUI.activeSelf);
            Assert.Equal("Recipe 12", share.imageToShare.name);
            Assert.True(share.cameraController.disablePanning && share.cameraController.disableZooming);

            // With no save path set, download leaves the UI open; ShareImage writes to
            // NextSavePath and passes that file to NativeShare.
            share.DownloadImage();
            Assert.True(share.desktopUI.activeSelf);
            string path = Path.Combine(Application.temporaryCachePath, "recipe.png");
            SFB.StandaloneFileBrowser.NextSavePath = path;
            share.ShareImage();
            Assert.True(File.Exists(path));
            Assert.Equal(path, NativeShare.Shared[^1].files[0]);

            SFB.StandaloneFileBrowser.NextSavePath = path + "2";
            // A download that saves closes the UI and unlocks the camera; nothing was loaded as an
            // addressable, so no release is counted.
            share.DownloadImage();
            Assert.True(File.Exists(path + "2"));
            Assert.False(share.desktopUI.activeSelf || share.overlay.activeSelf);
            Assert.False(share.cameraController.disablePanning || share.cameraController.disableZooming);
            Assert.Equal(0, Addressables.Released);
        }

        [Fact]
        public void AnAddressablePictureOpensOnceLoadedAndIsReleasedOnCloseOrFailure()
        {
            // Only "Recipe3" is in the catalog, and a handheld device gets the mobile UI.
            Addressables.Catalog["Recipes"] = new List<string> { "Recipe3" };
            SystemInfo.deviceType = DeviceType.Handheld;
            var share = Share();
            // A failed load never shows the overlay but still releases once; opening and closing a
            // plain texture releases nothing.
            share.OpenAddressable("Missing");
            Engine.RunFrames(2);
            Assert.False(share.overlay.activeSelf);
            Assert.Equal(1, Addressables.Released);
            share.Open(new Texture2D(4, 4) { name = "Plain" });
            share.Close();
            Assert.Equal(1, Addressables.Released);

            // A loaded addressable fills the mobile preview; the first close releases it and a
            // second close releases nothing more.
            share.OpenAddressable("Recipe3");
            Engine.RunFrames(2);
            Assert.True(share.mobileUI.activeSelf && share.mobileImagePreview.texture != null);
            share.Close();
            Assert.False(share.mobileUI.activeSelf || share.overlay.activeSelf);
            Assert.Equal(2, Addressables.Released);
            share.Close();
            Assert.Equal(2, Addressables.Released);
        }
    }
}
