/*
 * Tests the coloring-sheet feature in a ColoringSheets scene built by hand. The gallery opens a
 * sheet in the workshop, palette swatches pick a colour, and simulated taps fill regions. The
 * results are read back from single pixels of the sheet's private palette texture. The 4x4 source
 * texture gives rows 0-1 green 5 and rows 2-3 green 6, the same numbers as the palette pixels the
 * tests check. Other tests cover undo, redo, erase and clear, saving to PNG, showing the saved
 * sheet in the gallery and the homebase, sharing on a phone, palette paging and loading a sheet as
 * an addressable.
 */
using System.IO;
using System.Linq;
using Advent.Core;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>Coloring sheets: gallery, palette, fills by palette index, history, save and display.</summary>
    public class ColoringTests : AppTest
    {
        ColoringSheetScreenManager screens;
        ColoringSheetInteractionManager sheet;
        ColorPaletteGenerator palette;
        ColoringSheetGalleryButton[] gallery;
        ColoringSheetGalleryExitButton exit;
        /// <summary>
        /// Reads the interaction manager's private tempPalette texture through Get; fill results
        /// are checked as single pixels of it.
        /// </summary>
        Texture2D Palette => Get<Texture2D>(sheet, "tempPalette");

        public ColoringTests()
        {
            // The first gallery button's image comes from this resource path, which is why it
            // shows a sprite named pic1.
            Engine.RegisterResource("Coloring Sheets/defaultGalleryImages/pic1", new Sprite { name = "pic1" });
            Scene("ColoringSheets", () =>
            {
                var events = Make<EventSystem>("EventSystem");
                screens = Make<ColoringSheetScreenManager>("Screens");
                screens.galleryScreen = new GameObject("Gallery");
                screens.workshopScreen = new GameObject("Workshop");
                sheet = screens.coloringSheetInteractionManager = Make<ColoringSheetInteractionManager>("Sheet", screens.workshopScreen.transform);
                sheet.coloringSheetImage = Make<RawImage>("Image", sheet);
                sheet.mask = Make<Mask>("Mask", sheet);
                // Adds the mask's object to the event system's PointerOver list, so pointer-over
                // checks find the sheet during taps.
                events.PointerOver.Add(sheet.mask.gameObject);
                sheet.brightnessSlider = Make<Slider>("Brightness", sheet);
                sheet.brightnessSliderHandle = Make<Image>("Handle", sheet);
                sheet.brightnessSliderBG = Make<RawImage>("Slider BG", sheet);
                sheet.clearModal = Make<ConfirmModal>("Clear Modal");
                sheet.undoButton = Make<Button>("Undo", sheet);
                sheet.redoButton = Make<Button>("Redo", sheet);
                sheet.debugText = Make<TMPro.TextMeshProUGUI>("Debug", sheet);
                sheet.reservedColors = new ColoringSheetReservedColorEntry[0];
                // Tap presses for one frame without moving, which keeps it within these distance
                // and duration thresholds.
                sheet.clickDistanceThreshold = 5;
                sheet.clickDurationThreshold = 1;
                // One swatch prefab serves both the palette and the nine recently-used buttons;
                // those nine are flagged, grouped as recent, and the first takes the last colour
                // used.
                var swatch = Engine.MakePrefab("Swatch", Swatch).GetComponent<SwatchButton>();
                sheet.recentlyUsedColorButtons = Enumerable.Range(0, 9).Select(i =>
                {
                    var b = Object.Instantiate(swatch, sheet.transform);
                    b.isRecentlyUsedColorButton = true;
                    b.groupID = "recent";
                    return b;
                }).ToArray();
                var texture = new Texture2D(4, 4);
                // Pixels run row by row from the bottom, so i = y * 4 + x; red is 255 only in
                // column 0, green is 5 in rows 0-1 and 6 in rows 2-3, so Tap(1, 3) hits i = 13
                // with red 0 and green 6.
                texture.SetPixels32(Enumerable.Range(0, 16).Select(i => new Color32(i % 4 == 0 ? (byte)255 : (byte)0, (byte)(i < 8 ? 5 : 6), 0, 255)).ToArray());
                // Only pic1 has a palette texture and a share file name; pic2 is loaded through
                // the addressable key sheet2 instead.
                sheet.coloringSheetEntries = new[] { new ColoringSheetInteractionManager.ColoringSheetEntry { name = "pic1", shareFileName = "Coloring Sheet", paletteTexture = texture },
                                                     new ColoringSheetInteractionManager.ColoringSheetEntry { name = "pic2", addressableTextureKey = "sheet2" } };
                palette = Make<ColorPaletteGenerator>("Palette", sheet);
                palette.buttonPrefab = swatch;
                // Two hex lines give two swatches, red then blue; the trailing newline adds none,
                // as the count check of 2 shows.
                palette.colorList = "FF0000\n0000FF\n";
                var sounds = Make<ColoringSheetSoundEffects>("Sounds");
                sounds.soundEffectEntries = new[] { ColoringSheetSoundEffects.SoundEffect.FillColor, ColoringSheetSoundEffects.SoundEffect.Undo, ColoringSheetSoundEffects.SoundEffect.ClearSheet }
                    .Select(e => new ColoringSheetSoundEffects.SoundEffectEntry { effect = e, clip = Prefabs.Clip(e.ToString()) }).ToArray();
                // Both gallery buttons use sheet index 0 and differ only by file name.
                gallery = new[] { "pic1", "pic2" }.Select((name, i) =>
                {
                    var g = Make<ColoringSheetGalleryButton>("Gallery " + name, screens.galleryScreen.transform);
                    g.workshopButton = Make<Button>("Open", g);
                    g.displayButton = Make<Button>("Display", g);
                    g.galleryImage = Make<Image>("Image", g);
                    g.displayButtonImage = Make<Image>("Display Image", g);
                    g.onDisplaySprite = new Sprite { name = "on" };
                    g.notOnDisplaySprite = new Sprite { name = "off" };
                    g.screenManager = screens;
                    g.sheetIndex = 0;
                    g.sheetFileName = name;
                    return g;
                }).ToArray();
                screens.galleryButtons = gallery;
                exit = Make<Button>("Exit", sheet).gameObject.AddComponent<ColoringSheetGalleryExitButton>();
                // The exit button's modal and screen manager are private fields, so Set assigns
                // them by name.
                Set(exit, "confirmModal", sheet.clearModal);
                Set(exit, "screenManager", screens);
            });
            Open("ColoringSheets");
        }

        static void Swatch(GameObject go)
        {
            var s = go.AddComponent<SwatchButton>();
            s.button = go.AddComponent<Button>();
            s.fillCircle = Make<Image>("Fill", s);
            s.highlight = Make<Image>("Highlight", s);
        }

        /// <summary>A tap on the sheet's texel (x, y) of its 4x4 texture.</summary>
        void Tap(int x, int y)
        {
            var size = sheet.coloringSheetImage.rectTransform.sizeDelta;
            // Maps the texel centre into coordinates centred on the image; with width 400, x = 1
            // gives 1.5 / 4 * 400 - 200 = -50. The press and the release each get their own frame.
            Input.mousePosition = new Vector3((x + 0.5f) / 4 * size.x - size.x / 2, (y + 0.5f) / 4 * size.y - size.y / 2);
            Input.Press(KeyCode.Mouse0);
            Engine.RunFrames(1);
            Input.Release(KeyCode.Mouse0);
            Engine.RunFrames(1);
        }

        /// <summary>
        /// Opens pic1 from the gallery and runs one frame before the swatches are read.
        /// </summary>
        void OpenSheet()
        {
            Click(gallery[0].workshopButton);
            Engine.RunFrames(1);
        }

        SwatchButton[] Swatches => palette.GetComponentsInChildren<SwatchButton>();

        [Fact]
        public void OpenedSheetFillsThePickedColourIntoTheTappedRegionOnly()
        {
            Assert.Equal("pic1", gallery[0].galleryImage.sprite.name);
            Assert.Equal("on", gallery[0].displayButtonImage.sprite.name);
            OpenSheet();
            Assert.True(screens.workshopScreen.activeSelf);
            Assert.Equal(2, Swatches.Length);
            Click(Swatches[0].button);
            Assert.Equal(Color.red, Swatches[0].fillCircle.color);

            // Texel (1, 0) has green 5, so palette pixel 5 turns red and pixel 6 stays white.
            Tap(1, 0);
            Assert.Equal(Color.red, Palette.GetPixel(5, 0));
            Assert.Equal(Color.white, Palette.GetPixel(6, 0));
            Assert.Contains("FillColor", Builders.Playing());
            // Texel (0, 3) has red 255 and green 6, and this tap must leave palette pixel 6 white.
            Tap(0, 3);
            Assert.Equal(Color.white, Palette.GetPixel(6, 0));
            Assert.Equal(Color.red, sheet.recentlyUsedColorButtons[0].color);
            Assert.True(BuilderInteractionManager.isDirty);
        }

        [Fact]
        public void UndoRedoEraseAndConfirmedClearRestoreThePalette()
        {
            OpenSheet();
            Click(Swatches[1].button);
            // Blue goes first into texel (1, 0) with green 5, then into texel (1, 3) with green 6,
            // so undo and redo act on palette pixel 6.
            Tap(1, 0);
            Tap(1, 3);
            sheet.Undo();
            Assert.Equal(Color.white, Palette.GetPixel(6, 0));
            sheet.Redo();
            Assert.Equal(Color.blue, Palette.GetPixel(6, 0));
            // In erase mode a tap turns the tapped region's palette pixel back to white.
            sheet.EraseClickMode();
            Tap(1, 0);
            Assert.Equal(Color.white, Palette.GetPixel(5, 0));

            sheet.OpenClearImageModal();
            // Confirming the clear whitens the palette at once, but the undo button is checked
            // only after a frame.
            sheet.clearModal.onConfirm();
            Assert.Equal(Color.white, Palette.GetPixel(6, 0));
            Engine.RunFrames(1);
            Assert.False(sheet.undoButton.interactable);
        }

        [Fact]
        public void SavedSheetReopensWithItsColoursAndGoesOnDisplayInGalleryAndHomebase()
        {
            OpenSheet();
            Click(Swatches[0].button);
            Tap(1, 0);
            // Leaving after a fill brings up the clear modal; declining it keeps the colours for
            // the save that follows.
            Click(exit.GetComponent<Button>());
            Assert.True(sheet.clearModal.gameObject.activeSelf);
            sheet.clearModal.onDecline();
            sheet.SaveColoringSheetToDisk();
            // The PNG is named after the sheet and is 1024 pixels wide, and the gallery thumbnail
            // then uses a texture of the same width.
            Assert.Equal(1024, Builders.Png(Path.Combine(Application.persistentDataPath, "pic1.png")).width);
            Click(exit.GetComponent<Button>());
            Assert.True(screens.galleryScreen.activeSelf);
            Assert.Equal(1024, gallery[0].galleryImage.sprite.texture.width);

            // Putting pic2 on display turns pic1's button to the off sprite; pic1 then goes back
            // on display for the homebase check.
            Click(gallery[1].displayButton);
            Assert.Equal("on", gallery[1].displayButtonImage.sprite.name);
            Assert.Equal("off", gallery[0].displayButtonImage.sprite.name);
            Click(gallery[0].displayButton);
            OpenSheet();
            Assert.Equal(Color.red, Palette.GetPixel(5, 0));

            // After one frame the homebase sprite shows the displayed sheet at 512 pixels wide and
            // hides the default sprite.
            var home = Engine.Build(() =>
            {
                var h = Make<ColoringSheetHomebaseSprite>("Home Sheet");
                h.coloringSheetRenderer = Make<SpriteRenderer>("Sheet", h);
                h.coloringSheetGameObject = h.coloringSheetRenderer.gameObject;
                h.defaultSpriteGameObject = new GameObject("Default");
                return h;
            });
            Engine.RunFrames(1);
            Assert.Equal(512, home.coloringSheetRenderer.sprite.texture.width);
            Assert.False(home.defaultSpriteGameObject.activeSelf);
        }

        [Fact]
        public void LeavingASheetKeepsItsOwnTextureForTheNextOpening()
        {
            OpenSheet();
            Click(exit.GetComponent<Button>());
            Engine.RunFrames(1);
            Assert.True(screens.galleryScreen.activeSelf);
            Assert.True(sheet.coloringSheetEntries[0].paletteTexture != null);
        }

        [Fact]
        public void PaletteNavigationPagesWithinItsBounds()
        {
            var nav = Make<ColorPaletteNavigation>("Navigation");
            nav.gridGroup = Make<UnityEngine.UI.GridLayoutGroup>("Grid");
            nav.gridGroup.cellSize = new Vector2(10, 10);
            nav.content = Make<RectTransform>("Content");
            // Paging up from the top leaves the content at 0, and five page-downs with 10-unit
            // cells leave it at 100.
            nav.PageUp();
            Assert.Equal(0, nav.content.anchoredPosition.y);
            foreach (int i in Enumerable.Range(0, 5)) nav.PageDown();
            Assert.Equal(100, nav.content.anchoredPosition.y);
        }

        [Fact]
        public void ShareOnAPhoneWritesTheSheetToTheCacheAndOffersIt()
        {
            OpenSheet();
            // With a handheld iPhone platform set, the share canvas offers the mobile save button
            // instead of the desktop one.
            SystemInfo.deviceType = DeviceType.Handheld;
            Application.platform = RuntimePlatform.IPhonePlayer;
            var share = Make<Camera>("Share Camera").gameObject.AddComponent<ColoringSheetBuilderShare>();
            share.cam = share.GetComponent<Camera>();
            share.coloringSheetInteractionManager = sheet;
            share.previewImage = Make<RawImage>("Preview");
            share.shareCanvasRawImage = Make<RawImage>("Shared");
            share.ShareCanvas = new GameObject("Share");
            share.DesktopSaveButton = new GameObject("Desktop");
            share.MobileSaveButton = new GameObject("Mobile");
            share.OpenShareCanvas();
            Assert.True(share.MobileSaveButton.activeSelf && !share.DesktopSaveButton.activeSelf);
            Assert.Same(sheet.GetColoringSheetRenderTexture, share.shareCanvasRawImage.texture);
            share.MobileSaveImage();
            var offered = Assert.Single(NativeShare.Shared);
            // The shared file goes to the temporary cache under the entry's share file name, and
            // the written image is 1080 pixels wide.
            Assert.Equal(Path.Combine(Application.temporaryCachePath, "Coloring Sheet.png"), offered.files.Single());
            Assert.Equal(1080, Builders.Png(offered.files.Single()).width);
        }

        [Fact]
        public void ASheetKeptAsAnAddressableLoadsAtOnceAndIsReleasedOnLeaving()
        {
            // Listing sheet2 under the coloring catalog key lets GoToWorkshopScreen(1) load pic2
            // straight away, with no frames run before its texture is checked.
            UnityEngine.AddressableAssets.Addressables.Catalog["coloring"] = new System.Collections.Generic.List<string> { "sheet2" };
            screens.GoToWorkshopScreen(1);
            Assert.Equal("pic2", sheet.ColoringSheetFileName);
            Assert.Same(sheet.GetColoringSheetRenderTexture, sheet.coloringSheetImage.texture);
            screens.GoToGalleryScreen();
            // Going back to the gallery releases exactly one addressable.
            Assert.Equal(1, UnityEngine.AddressableAssets.Addressables.Released);
        }
    }
}
