using System.IO;
using System.Linq;
using Advent.Core.Books;
using SFB;
using UnityEngine.AddressableAssets;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>005's storybook picture share (the copy built in place of 006's).</summary>
    public class BookShareTests : AppTest
    {
        BookShareManager share;
        BookCameraController cam;

        void ShareScreen()
        {
            share = Make<BookShareManager>("Book Share");
            share.desktopUI = Make<RectTransform>("Desktop").gameObject;
            share.mobileUI = Make<RectTransform>("Mobile").gameObject;
            share.overlay = Make<RectTransform>("Overlay").gameObject;
            share.desktopImagePreview = Make<RawImage>("Desktop Preview");
            share.mobileImagePreview = Make<RawImage>("Mobile Preview");
            share.cameraController = cam = Make<BookCameraController>("Book Camera");
            cam.enabled = false;
        }

        [Fact]
        public void OpeningAPagePicturePreviewsItLocksTheCameraAndSavingWritesItAndCloses()
        {
            ShareScreen();
            share.Open(new Texture2D(4, 4) { name = "Page 3" });
            Assert.True(share.desktopUI.activeSelf && share.overlay.activeSelf && !share.mobileUI.activeSelf);
            Assert.True(cam.disablePanning && cam.disableZooming);

            string path = Path.Combine(Application.temporaryCachePath, "page3.png");
            StandaloneFileBrowser.NextSavePath = path;
            share.DownloadImage();
            Assert.True(File.Exists(path));
            Assert.False(share.overlay.activeSelf);
            Assert.False(cam.disablePanning || cam.disableZooming);
        }

        [Fact]
        public void OnAPhoneTheAddressablePictureIsSharedFromTheCache()
        {
            SystemInfo.deviceType = DeviceType.Handheld;
            Application.platform = RuntimePlatform.Android;
            Addressables.Catalog["recipes"] = new System.Collections.Generic.List<string> { "Recipe1" };
            ShareScreen();
            share.OpenAddressable("Recipe1");
            Engine.RunFrames(2);
            Assert.True(share.mobileUI.activeSelf);
            share.ShareImage();
            var shared = NativeShare.Shared.Last();
            Assert.Equal(Path.Combine(Application.temporaryCachePath, "Recipe1.png"), shared.files.Single());
            Assert.Equal("A recipe for you!", shared.subject);
        }

        [Fact]
        public void ACancelledSaveKeepsTheScreenOpen()
        {
            ShareScreen();
            share.Open(new Texture2D(4, 4) { name = "Page 3" });
            share.DownloadImage();
            Assert.True(share.overlay.activeSelf);
        }
    }
}
