/*
 * Exercises the scene builders' shared framework, mostly in the tree builder scene, and also in
 * the kite, sampler, wreath, gallery, onboarding and home-display scenes built on it. The
 * constructor registers two ornament sprites, builds the tree scene through Builders.Framework and
 * a left tray filler, wires the exit, saved-message, sound and share objects, and opens the scene,
 * so every test starts inside it. Tests act through tray clicks (Pick), world-space taps and
 * drags, or direct manager calls. They then check the placed objects, the active toggles and the
 * design file written under the persistent data path. Builders gathers the scene setup reused by
 * every builder scene, plus the tap and drag helpers that map world points to screen points
 * through the main camera.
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
    /// <summary>The scene builders' shared framework, as the tree builder scene holds it.</summary>
    public class BuilderTests : AppTest
    {
        BuilderManager manager;
        BuilderInteractionManager im;
        ConfirmModal confirm;
        BuilderExitButton exit;
        BuilderShare share;
        /// <summary>
        /// The file that the tree builder's save and clear write to in these tests; the tests parse
        /// it with JsonUtility to check what was stored.
        /// </summary>
        string DesignFile => Path.Combine(Application.persistentDataPath, "TreeBuilderDataX.json");

        public BuilderTests()
        {
            // Each ornament name resolves to a fully opaque 1x1-unit sprite under the tree
            // placeables path, so taps anywhere on a placed ornament hit paint.
            foreach (string name in new[] { "ornament_1", "ornament_2" })
                Engine.RegisterResource("Images/Builders/Tree/placeables_sheet/" + name, Builders.OpaqueSprite(name));
            Scene("TreeBuilder", () =>
            {
                // The manager, interaction manager and tree tray handler share one root object;
                // the placeable and toggle handlers are added to that same object.
                var scene = Builders.Framework<BuilderManager, BuilderInteractionManager, TreeBuilderTrayHandler>(out manager, out im);
                manager.PlaceablesHandler = manager.gameObject.AddComponent<TreeBuilderPlaceableHandler>();
                manager.TogglesHandler = manager.gameObject.AddComponent<TreeBuilderToggleHandler>();
                // Ornaments is a placeable tray and Garland a toggle tray, each with icons up to
                // index 2; the first test expects the trays in this order.
                Builders.LeftFiller(im, new[]
                {
                    new BuilderTrayHandler.CategoryButtonInfo { categoryName = "Ornaments", itemType = BuilderTrayHandler.ItemType.Placeable, spriteNameTemplate = "ornament_", maxSpriteIndex = 2, resourcePath = "Images/Builders/Tree/Icons" },
                    new BuilderTrayHandler.CategoryButtonInfo { categoryName = "Garland", itemType = BuilderTrayHandler.ItemType.Toggle, spriteNameTemplate = "garland", maxSpriteIndex = 2, resourcePath = "Images/Builders/Tree/Icons" },
                });
                confirm = im.confirmModal;
                // The exit button navigates to Homebase through its SceneNavigationComponent and
                // shares the interaction manager's confirm modal.
                exit = Make<Button>("Exit").gameObject.AddComponent<BuilderExitButton>();
                exit.GetComponent<SceneNavigationComponent>().sceneToNavigateTo = "Homebase";
                Set(exit, "confirmModal", confirm);
                Make<RectTransform>("Saved Message").gameObject.AddComponent<BuilderSavedMessage>();
                var sfx = Make<BuilderSFX_Tree>("Builder SFX");
                // The clips are named "tray", "item" and "snoopy", the one-shot order the first
                // test expects for opening a tray, picking an item and placing it.
                sfx.FirstColumnSelection = Prefabs.Clip("tray");
                sfx.SecondColumnSelection = Prefabs.Clip("item");
                sfx.SnoopyAudioClips.Add(Prefabs.Clip("snoopy"));
                sfx.GarlandsAudioClips.Add(Prefabs.Clip("garland"));
                // The share camera renders a second builder in display mode, with its own tree
                // handlers, into the preview image.
                share = Make<Camera>("Share Camera").gameObject.AddComponent<BuilderShare>();
                share.cam = share.GetComponent<Camera>();
                share.ShareBuilder = Builders.Manager<BuilderManager>("Share Builder");
                share.ShareBuilder.DisplayMode = true;
                share.ShareBuilder.PlaceablesHandler = share.ShareBuilder.gameObject.AddComponent<TreeBuilderPlaceableHandler>();
                share.ShareBuilder.TogglesHandler = share.ShareBuilder.gameObject.AddComponent<TreeBuilderToggleHandler>();
                share.previewImage = Make<RawImage>("Preview");
                share.ShareCanvas = new GameObject("Share Canvas");
                share.DesktopSaveButton = new GameObject("Desktop Save");
                share.MobileSaveButton = new GameObject("Mobile Save");
                share.InteractionManager = im;
            });
            Open("TreeBuilder");
        }

        void Pick(string tray, int index)
        {
            // The category button is found by its "CAT_" + tray object name; clicking its frame
            // opens the tray before the item is clicked.
            Click(GameObject.Find("CAT_" + tray).GetComponent<BuilderCategoryButton>().frame);
            Click(TrayItem(tray, index).GetComponent<Button>());
        }

        /// <summary>
        /// The tray is looked up by name, and Single throws if none or several trays have it; index
        /// is the child order in the tray's scroll content.
        /// </summary>
        GameObject TrayItem(string tray, int index) => im.trayHandler.menuTrays.Single(t => t.name == tray).menuObject.GetComponent<ItemScrollMenu>().ScrollingContent.content.GetChild(index).gameObject;
        /// <summary>
        /// Children of the placeables parent in hierarchy order, so index 0 is the ornament added
        /// first.
        /// </summary>
        GameObject[] Placed => manager.PlaceablesParent.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();

        [Fact]
        public void CategoryButtonOpensItsTrayAndAnIconDropsThatOrnamentWhereTapped()
        {
            Assert.Equal(new[] { "Ornaments", "Garland" }, im.trayHandler.menuTrays.Select(t => t.name));
            // Index 1 in the Ornaments tray is ornament_2, which the tap at (1, 1) then places at
            // that spot and marks the design dirty.
            Pick("Ornaments", 1);
            Assert.True(GameObject.Find("OrnamentsMenu").activeSelf);

            Builders.Tap(new Vector3(1, 1));

            var ornament = Assert.Single(Placed);
            Assert.Equal("ornament_2", ornament.name);
            Assert.Equal(new Vector3(1, 1, 0), ornament.transform.localPosition);
            Assert.True(BuilderInteractionManager.isDirty);
            Assert.Equal(new[] { "tray", "item", "snoopy" }, Builders.OneShots());
        }

        [Fact]
        public void TappedOrnamentIsEditedThenDraggedOutsideTheAreaAndRemoved()
        {
            // With 1-unit sprites at scale 0.6, the first ornament spans x -0.3 to 0.3 and the
            // second 0.2 - 0.3 = -0.1 to 0.5, so a tap at -0.2 hits only the first.
            manager.AddPlaceable("ornament_1", 0, 0, 0, 0.6f);
            manager.AddPlaceable("ornament_2", 0.2f, 0, 0, 0.6f);
            var bottom = Placed[0];
            Builders.Tap(new Vector3(-0.2f, 0));
            Assert.True(im.EditModePanel.activeSelf);
            Assert.Same(bottom, im.EditedObject);

            // Each call steps once: scale 0.6 to 0.65, rotation 0 to 340, flip on, sorting order
            // up to 6.
            im.ScaleModify(true);
            im.RotationModify(true);
            im.FlipModify(true);
            im.LayerModify(true);
            Assert.Equal(0.65f, bottom.transform.localScale.x, 3);
            Assert.Equal(340f, bottom.transform.eulerAngles.z, 2);
            Assert.True(bottom.GetComponent<SpriteRenderer>().flipX);
            Assert.Equal(6, bottom.GetComponent<SpriteRenderer>().sortingOrder);

            // The drag keeps the grab offset: x = 0 + (2 - (-0.2)) = 2.2 and y = 0 + (2 - 0) = 2.
            Builders.Drag(new Vector3(-0.2f, 0), new Vector3(2, 2));
            Assert.True(new Vector3(2.2f, 2, 0) == bottom.transform.position);
            // x 9 lies outside the 6x6 area, whose edges are at ±3, so the drop removes the
            // ornament; the extra frame lets the destroy complete before the checks.
            Builders.Drag(new Vector3(2, 2), new Vector3(9, 2));
            Engine.RunFrames(1);
            Assert.Single(Placed);
            Assert.True(bottom == null);
        }

        [Fact]
        public void SavedDesignLoadsBackWhenTheBuilderOpensAgain()
        {
            Listen(BuilderSavedMessage.BUILDER_SAVED_EVENT);
            // The ornament is given position (1.5, -1), rotation 40, scale 0.7 and flip on, the
            // values the reload must bring back.
            manager.AddPlaceable("ornament_1", 1.5f, -1, 40, 0.7f, -1, true);
            im.ToggleTouched("Garland", "garland2", TrayItem("Garland", 1));
            // Saving clears the static dirty flag and raises the saved event exactly once.
            im.SaveButton();
            Assert.False(BuilderInteractionManager.isDirty);
            Assert.Single(Events);
            Assert.True(File.Exists(DesignFile));

            // Opening the scene again rebuilds it, and the builder loads the design from the saved
            // file.
            Open("TreeBuilder");
            var ornament = Assert.Single(Placed);
            Assert.Equal(new Vector3(1.5f, -1, 0), ornament.transform.localPosition);
            Assert.Equal(40f, ornament.transform.eulerAngles.z, 2);
            Assert.Equal(0.7f, ornament.transform.localScale.y, 3);
            Assert.True(ornament.GetComponent<SpriteRenderer>().flipX);
            Assert.Equal("garland2", manager.CurrentActiveToggles["Garland"].name);
            // The tray item's first child is the check object from TrayButton; it shows for the
            // toggle that is active after loading.
            Assert.True(TrayItem("Garland", 1).transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void ToggleTwiceTurnsItOffAndClearConfirmEmptiesTheSavedDesign()
        {
            Pick("Garland", 0);
            Assert.True(manager.CurrentActiveToggles.ContainsKey("Garland"));
            // Picking the same toggle a second time switches it off and removes its category.
            Pick("Garland", 0);
            Assert.Empty(manager.CurrentActiveToggles);

            manager.AddPlaceable("ornament_1", 0, 0, 0);
            // The clear only takes effect through the modal's onConfirm. One frame later the
            // placeables are gone and the file holds an empty placeables list, so clearing also
            // rewrites the save.
            im.OnClickConfirmClear();
            confirm.onConfirm();
            Engine.RunFrames(1);
            Assert.Empty(Placed);
            Assert.Empty(JsonUtility.FromJson<BuilderDataObject>(File.ReadAllText(DesignFile)).placeables);
        }

        [Fact]
        public void WithASortingOffsetTheLayerButtonMovesTheOrnamentAndTheSaveKeepsItsOrder()
        {
            // With an offset of 10, raising the first ornament's layer gives it sorting order 16,
            // yet the file stores sorting numbers 5 and 6 without the offset.
            manager.sortingNumberOffset = 10;
            manager.AddPlaceable("ornament_1", 0, 0, 0);
            manager.AddPlaceable("ornament_2", 1, 0, 0);
            manager.LayerModify(true, Placed[0]);
            Assert.Equal(16, Placed[0].GetComponent<SpriteRenderer>().sortingOrder);
            manager.SaveToFile();
            Assert.Equal(new[] { 5, 6 }, JsonUtility.FromJson<BuilderDataObject>(File.ReadAllText(DesignFile)).placeables.Select(p => p.SortingNumber));
        }

        [Fact]
        public void AFlippedOrTurnedOrnamentIsPickedWhereItsPaintShows()
        {
            manager.AddPlaceable("ornament_1", 0, 0, 0, -1, -1, true);
            manager.AddPlaceable("ornament_1", 2, 0, 180);
            // The 4x4 texture is set row by row, four pixels per row; i % 4 < 2 paints only the
            // left two columns and leaves the right half clear.
            Placed[0].GetComponent<SpriteRenderer>().sprite.texture.SetPixels(Enumerable.Range(0, 16).Select(i => i % 4 < 2 ? Color.white : Color.clear).ToArray());
            Pick("Ornaments", 0);
            // A tap at 0.3, right of the first ornament's centre, lands on paint only because its
            // flip mirrors the painted half to the right.
            Builders.Tap(new Vector3(0.3f, 0));
            Assert.Same(Placed[0], im.EditedObject);
            // The tap at 2.3 falls on the second ornament's right side, where its 180 degree turn
            // puts the sprite's left side.
            Builders.Tap(new Vector3(2.3f, 0));
            Assert.Same(Placed[1], im.EditedObject);
            // With the Ornaments tray open, tapping an ornament selects it for editing instead of
            // dropping a new one, so the count stays at two.
            Assert.Equal(2, Placed.Length);
        }

        [Fact]
        public void ExitAsksToConfirmOnlyWhileTheDesignIsUnsaved()
        {
            // The unsaved toggle makes the design dirty, so exit shows the confirm modal and
            // leaves nothing selected for editing; declining keeps the scene open.
            im.ToggleTouched("Garland", "garland1", TrayItem("Garland", 0));
            Builders.Tap(new Vector3(0, 0));
            Click(exit.GetComponent<Button>());
            Assert.True(confirm.gameObject.activeSelf);
            Assert.Null(im.EditedObject);
            confirm.onDecline();
            Assert.Equal("TreeBuilder", ActiveScene);

            // After saving, exit navigates straight to Homebase without asking.
            im.SaveButton();
            Click(exit.GetComponent<Button>());
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void ShareRendersTheSavedDesignAndSavesItOnDesktopOrSharesItOnMobile()
        {
            manager.AddPlaceable("ornament_1", 0, 0, 0);
            im.SaveButton();
            // The two frames let the share builder load the saved design and render the preview at
            // 1080 pixels wide.
            share.OpenShareCanvas();
            Engine.RunFrames(2);
            Assert.True(share.ShareCanvas.activeSelf);
            Assert.True(share.DesktopSaveButton.activeSelf);
            Assert.Single(share.ShareBuilder.CurrentActivePlaceables);
            Assert.Equal(1080, share.previewImage.texture.width);

            string picked = Path.Combine(Application.temporaryCachePath, "mine.png");
            // The next save dialog returns this path, and the written PNG is then decoded to check
            // its width.
            SFB.StandaloneFileBrowser.NextSavePath = picked;
            share.DesktopSaveImage();
            Assert.Equal(1080, Builders.Png(picked).width);

            // On Android, MobileSaveImage writes a cached PNG and passes that single file to a
            // share.
            Application.platform = RuntimePlatform.Android;
            share.MobileSaveImage();
            string cached = Path.Combine(Application.temporaryCachePath, "saveimage_treebuilder.png");
            Assert.True(File.Exists(cached));
            Assert.Equal(cached, Assert.Single(NativeShare.Shared).files.Single());
            share.CloseShareCanvas();
            Assert.False(share.ShareCanvas.activeSelf);
        }

        [Fact]
        public void GalleryPutsADesignOnDisplayAndOpensAnotherInTheBuilder()
        {
            // Design 1 holds ornament_2 at x 2; the gallery's display button and edit frame for
            // design n sit at x 4n, with the button at y -2 and the frame at y 0.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "TreeBuilderData1.json"), "{\"placeables\":[{\"PrefabName\":\"ornament_2\",\"XPosition\":2,\"Scale\":1,\"SortingNumber\":5}],\"toggles\":[]}");
            // The gallery reuses the tree manager's info asset, so the gallery and the builder
            // share the same builder info.
            var info = manager.builderInfo;
            GalleryDisplayButton[] displays = null;
            Scene("TreeBuilder_Gallery", () =>
            {
                // Only the camera, area and modal are needed here; the manager and interaction
                // manager it returns are discarded.
                Builders.Framework<BuilderManager, BuilderInteractionManager, TreeBuilderTrayHandler>(out _, out _);
                displays = new[] { 1, 2 }.Select(n =>
                {
                    var frame = Make<BoxCollider2D>("TreeToEdit" + n);
                    frame.transform.position = new Vector3(n * 4, 0);
                    frame.gameObject.AddComponent<GalleryEditValue>().builderEditValue = "TreeBuilderData" + n;
                    var button = Make<BoxCollider2D>("DisplayButton" + n);
                    button.transform.position = new Vector3(n * 4, -2);
                    var display = button.gameObject.AddComponent<GalleryDisplayButton>();
                    Set(display, "OnDisplayButton", new GameObject("On"));
                    Set(display, "NotOnDisplayButton", new GameObject("Off"));
                    Set(display, "filename", "TreeBuilderData" + n);
                    Set(display, "builderInfo", info);
                    return display;
                }).ToArray();
                var gallery = Make<GalleryManager>("Gallery");
                Set(gallery, "DisplayButtons", displays.Select(d => d.gameObject).ToList());
                Set(gallery, "builderInfo", info);
            });
            Open("TreeBuilder_Gallery");
            Assert.True(Get<GameObject>(displays[1], "OnDisplayButton").activeSelf);
            Assert.True(Get<GameObject>(displays[0], "NotOnDisplayButton").activeSelf);

            // Tapping the first display button stores its file name as the tree on display and
            // swaps which button shows as on.
            Builders.Tap(new Vector3(4, -2));
            Assert.Equal("TreeBuilderData1", PlayerPrefs.GetString("TreeOnDisplay"));
            Assert.True(Get<GameObject>(displays[0], "OnDisplayButton").activeSelf);
            Assert.False(Get<GameObject>(displays[1], "OnDisplayButton").activeSelf);

            // Tapping the first frame opens the tree builder on TreeBuilderData1, which loads the
            // ornament written above.
            Builders.Tap(new Vector3(4, 0));
            Assert.True(ArriveAt("TreeBuilder"));
            Assert.Equal("TreeBuilderData1", manager.JsonFilename);
            Assert.Equal("ornament_2", Assert.Single(Placed).name);
        }

        [Theory]
        [InlineData(typeof(TreeBuilderSpecialStepRules), "TreeBuilder")]
        [InlineData(typeof(WreathBuilderStepRule), "WreathBuilder")]
        [InlineData(typeof(KiteBuilderStepRule), "KiteDecorator")]
        [InlineData(typeof(SnowmanBuilderStepRule), "SnowmanBuilder")]
        [InlineData(typeof(StockingDecorartorStepRule), "StockingDecorator")]
        [InlineData(typeof(SnoopyDressUpStepRule), "SnoopyDressup")]
        [InlineData(typeof(SnowflakeMakerStepRule), "SnowflakeBuilder")]
        public void FirstRunTourGoesOnToItsBuilderAtTheThirdStep(System.Type rule, string builderScene)
        {
            // Each case pairs a step-rule type with the builder scene that its onboarding should
            // open.
            Open("Homebase");
            var onboarding = Engine.Build(() =>
            {
                var m = Make<OnboardingManager>("Onboarding");
                var rules = (StepRules)m.gameObject.AddComponent(rule);
                // The rule types differ in which of these fields they declare, so only the fields
                // the given type has are set; the lookup covers public and non-public instance
                // fields.
                foreach (var f in new[] { "onClickSound", "GetStartedButton", "Nextbutton" })
                    if (rule.GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)
                        Set(rules, f, f == "onClickSound" ? m.gameObject.AddComponent<OnClickSound>() : new GameObject(f));
                // Three steps: the first CompleteStep stays on Homebase, and the second moves on
                // to the builder scene.
                Set(m, "OnboardingSteps", Enumerable.Range(0, 3).Select(i => Make<OnboardingStep>("Step " + i)).ToList());
                Set(m, "OnboardingCanvas", new GameObject("Canvas"));
                Set(m, "StepRuleClass", rules);
                Set(m, "PlayerPrefsFirstRunFlag", builderScene + "_ONBOARDING");
                Set(m, "Overlay", new GameObject("Overlay"));
                Set(m, "InvisibleOverlay", new GameObject("Invisible"));
                return rules;
            });
            Engine.RunFrames(1);
            onboarding.CompleteStep();
            Assert.Equal("Homebase", ActiveScene);
            onboarding.CompleteStep();
            Assert.True(ArriveAt(builderScene));
        }

        [Fact]
        public void KitePickedInTheSelectorIsDecoratedFromBothTraysWithTheirSoundsAndReopensSaved()
        {
            // The atlas holds the top and crossbar sprites, and the sticker sprite is registered
            // under the kite placeables path.
            Engine.RegisterResource("Images/Builders/Kite/Toggles/ColorBaseAtlas", new UnityEngine.U2D.SpriteAtlas { sprites = { new Sprite { name = "butterfly_top" }, new Sprite { name = "butterfly_crossbar" } } });
            Engine.RegisterResource("Images/Builders/KiteBuilder/Placeables/sticker_1", Builders.OpaqueSprite("sticker_1"));
            KiteBuilderManager kite = null;
            BuilderInteractionManager kim = null;
            Scene("KiteSelect", () =>
            {
                Make<EventSystem>("EventSystem");
                Make<Camera>("Main Camera");
                // Tapping the selector collider at the origin takes the player to the
                // KiteDecorator scene.
                Make<BoxCollider2D>("KiteDecorator").gameObject.AddComponent<KiteSelector>();
            });
            Scene("KiteDecorator", () =>
            {
                Builders.Framework<KiteBuilderManager, BuilderInteractionManager, KiteBuilderTrayHandler>(out kite, out kim);
                kite.builderInfo.builderFilename = "KiteData1";
                kite.TogglesOptions = new[] { "top_color", "crossbar_color" }.Select(n => Engine.MakePrefab(n, go => go.AddComponent<SpriteRenderer>())).ToList();
                kite.PlaceablesHandler = kite.gameObject.AddComponent<KiteBuilderPlaceableHandler>();
                kite.TogglesHandler = kite.handler = kite.gameObject.AddComponent<KiteBuilderToggleHandler>();
                // Colour index 2 is blue; picking the third Top_Color item makes the top toggle
                // blue.
                kite.handler.colorTable = new System.Collections.Generic.List<Color> { Color.white, Color.red, Color.blue };
                // Stickers is the only placeable category; every other category is a toggle.
                BuilderTrayHandler.CategoryButtonInfo Tray(string name, string template, int max) => new BuilderTrayHandler.CategoryButtonInfo
                { categoryName = name, spriteNameTemplate = template, maxSpriteIndex = max, itemType = name == "Stickers" ? BuilderTrayHandler.ItemType.Placeable : BuilderTrayHandler.ItemType.Toggle };
                // The left filler (rightSide false) gets the colour and top-pattern trays, and the
                // right one gets stickers, bows, tails and the bottom pattern.
                foreach (var (side, infos) in new[] { (false, new[] { Tray("Top_Color", "top", 2), Tray("Bottom_Color", "bottom", 0), Tray("Crossbar_Color", "crossbar", 0), Tray("Top_Pattern", "toppattern", 0) }),
                                                      (true, new[] { Tray("Stickers", "sticker_", 1), Tray("Bows", "bow", 0), Tray("Tails", "tail", 0), Tray("Bottom_Pattern", "bottompattern", 0) }) })
                {
                    var filler = Make<KiteBuilderTrayFiller>(side ? "Right Tray" : "Left Tray");
                    filler.rightSide = side;
                    filler.interactionManager = kim;
                    filler.layoutParent = Make<RectTransform>("Categories", filler);
                    filler.categoryButtonPrefab = Builders.CategoryButton();
                    filler.itemMenuParent = Make<RectTransform>("Menus", filler);
                    filler.itemMenuPrefab = Builders.ItemMenu();
                    filler.categoryButtonInfos = infos;
                }
                var sounds = Make<KiteBuilderSoundController>("Sounds");
                Set(sounds, "openTraySfx", Prefabs.Clip("open"));
                Set(sounds, "leftTrayCycleSfx", new System.Collections.Generic.List<AudioClip> { Prefabs.Clip("left") });
                Set(sounds, "rightTrayCycleSfx", new System.Collections.Generic.List<AudioClip> { Prefabs.Clip("right") });
            });
            Open("KiteSelect");
            Builders.Tap(Vector3.zero);
            Assert.True(ArriveAt("KiteDecorator"));

            Click(GameObject.Find("CAT_Top_Color").GetComponent<BuilderCategoryButton>().frame);
            Click(GameObject.Find("Top_ColorMenu").GetComponent<ItemScrollMenu>().ScrollingContent.content.GetChild(2).GetComponent<Button>());
            Assert.Equal(Color.blue, kite.CurrentActiveToggles["Top_Color"].GetComponent<SpriteRenderer>().color);
            Click(GameObject.Find("CAT_Stickers").GetComponent<BuilderCategoryButton>().frame);
            Click(GameObject.Find("StickersMenu").GetComponent<ItemScrollMenu>().ScrollingContent.content.GetChild(0).GetComponent<Button>());
            Builders.Tap(new Vector3(-1, 2));
            // The one-shots are the tray opening, a left-tray cycle, and the tray opening again
            // for stickers.
            Assert.Equal(new[] { "open", "left", "open" }, Builders.OneShots());
            kim.SaveButton();

            // The reload restores the "top2" toggle and the sticker, and shows an active crossbar
            // child even though no crossbar was picked.
            Open("KiteDecorator");
            Assert.Equal("top2", kite.CurrentActiveToggles["Top_Color"].name);
            Assert.Equal("sticker_1", Assert.Single(kite.CurrentActivePlaceables).name);
            Assert.True(kite.TogglesParent.transform.Cast<Transform>().Any(t => t.name.StartsWith("crossbar") && t.gameObject.activeSelf));
        }

        [Fact]
        public void SamplerShowsTheFrameAndBackgroundItsFileNamesWithDefaultAndPickedToggles()
        {
            BuilderManager sampler = null;
            BuilderInteractionManager sim = null;
            GameObject[] frames = null;
            Scene("SamplerBuilder", () =>
            {
                Builders.Framework<BuilderManager, BuilderInteractionManager, SamplerBuilderTrayHandler>(out sampler, out sim);
                // With extractBuilderIndexFromFileName set, "SamplerData3" gives index 3: the
                // third of the five frames is active and "background3" is chosen.
                sampler.builderInfo.builderFilename = "SamplerData3";
                sampler.builderInfo.extractBuilderIndexFromFileName = true;
                // Lights starts on light1 by default and takes lightSortOrder 3; the bow picked
                // later takes bowSortOrder 7.
                sampler.builderInfo.defaultToggles = new[] { new BuilderSpecificInfo.DefaultToggle { type = BuilderTrayHandler.ItemType.Select, category = "Lights", item = "light1" } };
                sampler.BackgroundOptions = Enumerable.Range(1, 3).Select(n => new Sprite { name = "background" + n }).ToList();
                sampler.Background = Make<SpriteRenderer>("Background");
                sampler.frameLoader = Make<SamplerBuilderFrameLoader>("Frames");
                frames = Enumerable.Range(1, 5).Select(n => new GameObject("frame" + n)).ToArray();
                for (int n = 0; n < 5; n++) Set(sampler.frameLoader, "frame" + (n + 1), frames[n]);
                sampler.PlaceablesHandler = sampler.gameObject.AddComponent<SamplerBuilderPlaceableHandler>();
                var toggles = sampler.gameObject.AddComponent<SamplerBuilderToggleHandler>();
                toggles.bowSortOrder = 7;
                toggles.lightSortOrder = 3;
                sampler.TogglesHandler = toggles;
                Builders.LeftFiller(sim, new[] { new BuilderTrayHandler.CategoryButtonInfo { categoryName = "Bows", itemType = BuilderTrayHandler.ItemType.Toggle, spriteNameTemplate = "bow", maxSpriteIndex = 2 } });
            });
            Open("SamplerBuilder");
            Assert.Equal(new[] { false, false, true, false, false }, frames.Select(f => f.activeSelf));
            Assert.Equal("background3", sampler.Background.sprite.name);
            Assert.Equal(3, sampler.CurrentActiveToggles["Lights"].GetComponent<SpriteRenderer>().sortingOrder);

            Click(GameObject.Find("CAT_Bows").GetComponent<BuilderCategoryButton>().frame);
            // Child 1 of the Bows tray is "bow2", which comes back after light1 when the saved
            // design is reopened.
            Click(GameObject.Find("BowsMenu").GetComponent<ItemScrollMenu>().ScrollingContent.content.GetChild(1).GetComponent<Button>());
            Assert.Equal(7, sampler.CurrentActiveToggles["Bows"].GetComponent<SpriteRenderer>().sortingOrder);
            sim.SaveButton();
            Open("SamplerBuilder");
            Assert.Equal(new[] { "light1", "bow2" }, sampler.GetToggleNamesForUI());
        }

        [Fact]
        public void WreathBowIsToggledOnItsLayerAndPlacementsCycleTheirSounds()
        {
            Engine.RegisterResource("Images/Builders/WreathBuilder/Placeables/holly_1", Builders.OpaqueSprite("holly_1"));
            WreathBuilderManager wreath = null;
            BuilderInteractionManager wim = null;
            Scene("WreathBuilder", () =>
            {
                Builders.Framework<WreathBuilderManager, BuilderInteractionManager, TreeBuilderTrayHandler>(out wreath, out wim);
                wreath.TogglesOptions.Add(Engine.MakePrefab("bow1", go => go.AddComponent<SpriteRenderer>()));
                wreath.PlaceablesHandler = wreath.gameObject.AddComponent<WreathBuilderPlaceableHandler>();
                wreath.TogglesHandler = wreath.gameObject.AddComponent<WreathBuilderToggleHandler>();
                Builders.LeftFiller(wim, new[] { new BuilderTrayHandler.CategoryButtonInfo { categoryName = "Bows", itemType = BuilderTrayHandler.ItemType.Toggle, spriteNameTemplate = "bow", maxSpriteIndex = 1 } });
                var sfx = Make<BuilderSFX_Wreath>("SFX");
                sfx.FirstColumnSelection = sfx.SecondColumnSelection = sfx.SelectPlacedObject = Prefabs.Clip("select");
                sfx.PlacementClips = new System.Collections.Generic.List<AudioClip> { Prefabs.Clip("place1"), Prefabs.Clip("place2") };
            });
            Open("WreathBuilder");
            // The bow toggle is placed on the "Middleground" sorting layer.
            wim.ToggleTouched("Bows", "bow1", Object.Instantiate(Builders.TrayButton()));
            Assert.Equal("Middleground", wreath.CurrentActiveToggles["Bows"].GetComponent<SpriteRenderer>().sortingLayerName);
            // After the holly icon is chosen, each tap places another holly, and the placement
            // clips alternate place1, place2, place1.
            wim.OrnamentIconClicked("holly_1", Object.Instantiate(Builders.TrayButton()));
            Builders.Tap(new Vector3(1, 0));
            Builders.Tap(new Vector3(-1, 0));
            Builders.Tap(new Vector3(0, 2));
            Assert.Equal(3, wreath.CurrentActivePlaceables.Count);
            // The first child is the placeable base's Selection object, still hidden after
            // placing.
            Assert.False(wreath.CurrentActivePlaceables[0].transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(new[] { "place1", "place2", "place1" }, Builders.OneShots().Where(c => c.StartsWith("place")));
            // Calling ToggleOn for the bow that is already on returns false and leaves no active
            // toggles.
            Assert.False(wreath.ToggleOn("Bows", "bow1"));
            Assert.Empty(wreath.CurrentActiveToggles);
        }

        [Fact]
        public void GalleryBackButtonReturnsToTheSceneItWasEnteredFromUnlessExcluded()
        {
            // A last scene of VideoScene is not excluded, so the back button returns there.
            PlayerPrefs.SetString("LAST_SCENE_VISIT", "VideoScene");
            var back = Make<BuilderGalleryBackToLastSceneButton>("Back");
            back.galleryKey = "Tree";
            back.excludedScenes = new[] { "TreeBuilder" };
            Engine.RunFrames(1);
            back.OnClick();
            Assert.True(ArriveAt("VideoScene"));

            // When the last scene is the excluded TreeBuilder, the back button goes to Homebase
            // instead.
            PlayerPrefs.SetString("LAST_SCENE_VISIT", "TreeBuilder");
            var other = Make<BuilderGalleryBackToLastSceneButton>("Other Back");
            other.galleryKey = "Wreath";
            other.excludedScenes = new[] { "TreeBuilder" };
            Engine.RunFrames(1);
            other.OnClick();
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void DesignOnDisplayIsBuiltInTheHomeSceneOnceTheBuilderHasBeenUsed()
        {
            // The file named in TreeOnDisplay holds one ornament_2; only the TreeBuilt flag is
            // set.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "TreeBuilderData1.json"), "{\"placeables\":[{\"PrefabName\":\"ornament_2\",\"Scale\":1,\"SortingNumber\":5}],\"toggles\":[]}");
            PlayerPrefs.SetString("TreeOnDisplay", "TreeBuilderData1");
            PlayerPrefs.SetInt("TreeBuilt", 1);
            BuilderShowDefault Home(string flag) => Engine.Build(() =>
            {
                var tree = Builders.Manager<BuilderManager>("Home Tree");
                tree.DisplayMode = true;
                tree.PlaceablesHandler = tree.gameObject.AddComponent<TreeBuilderPlaceableHandler>();
                tree.TogglesHandler = tree.gameObject.AddComponent<TreeBuilderToggleHandler>();
                var show = Make<BuilderShowDefault>("Show");
                show.defaultGameObject = new GameObject("Default Tree");
                show.builderPrefab = tree.gameObject;
                show.PlayerPrefsFlag = flag;
                return show;
            });
            var used = Home("TreeBuilt");
            var unused = Home("WreathBuilt");
            // Once the TreeBuilt home has built its tree, its default object is hidden; the home
            // whose flag is unset keeps its default and leaves the builder inactive.
            Engine.RunFrames(2);
            Assert.False(used.defaultGameObject.activeSelf);
            Assert.Equal("ornament_2", Assert.Single(used.builderPrefab.GetComponent<BuilderManager>().CurrentActivePlaceables).name);
            Assert.True(unused.defaultGameObject.activeSelf);
            Assert.False(unused.builderPrefab.activeSelf);
        }
    }

    /// <summary>What the builder scenes hold in common, and a player's taps and drags on them.</summary>
    public static class Builders
    {
        /// <summary>The left tray filler, its category and menu parents and prefabs.</summary>
        public static void LeftFiller(BuilderInteractionManager im, BuilderTrayHandler.CategoryButtonInfo[] infos)
        {
            // The category and menu parents are made at the scene root, and the filler is given
            // fresh prefabs on each call.
            var filler = AppTest.Make<BuilderLeftTrayFiller>("Left Tray");
            (filler.interactionManager, filler.categoryButtonInfos) = (im, infos);
            (filler.layoutParent, filler.itemMenuParent) = (AppTest.Make<RectTransform>("Categories"), AppTest.Make<RectTransform>("Menus"));
            (filler.categoryButtonPrefab, filler.itemMenuPrefab) = (CategoryButton(), ItemMenu());
        }

        /// <summary>
        /// A 4x4 all-white texture at 4 pixels per unit makes a 1x1-unit sprite with a centred
        /// pivot, so a placeable's scale equals its width in world units.
        /// </summary>
        public static Sprite OpaqueSprite(string name)
        {
            var texture = new Texture2D(4, 4);
            texture.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray());
            var sprite = Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 4);
            sprite.name = name;
            return sprite;
        }

        /// <summary>Camera, event system, an interactable area (6x6 at the origin), the manager with its
        /// interaction manager and tray handler, placeable and toggle bases, confirm modal.</summary>
        public static GameObject Framework<TManager, TInteraction, TTrays>(out TManager manager, out TInteraction im)
            where TManager : BuilderManager where TInteraction : BuilderInteractionManager where TTrays : BuilderTrayHandler
        {
            AppTest.Make<EventSystem>("EventSystem");
            var cam = AppTest.Make<Camera>("Main Camera");
            // The MainCamera tag is what makes Camera.main, used by Tap and Drag, find this
            // camera.
            cam.tag = "MainCamera";
            var scroll = cam.gameObject.AddComponent<ScrollingSceneCamera>();
            // The scrolling component is handed to the interaction manager but kept disabled, so
            // the view stays fixed while the tests map world points.
            scroll.enabled = false;
            var area = AppTest.Make<BoxCollider2D>("Area");
            // Centred at the origin with size 6x6, the area spans ±3 on each axis; drops outside
            // it remove a placeable.
            area.tag = "BuilderInteractableArea";
            area.size = new Vector2(6, 6);
            manager = Manager<TManager>("Builder");
            var root = manager.gameObject;
            im = root.AddComponent<TInteraction>();
            im.builderManager = manager;
            im.BuilderCam = scroll;
            im.EditModePanel = new GameObject("Edit Panel");
            im.confirmModal = AppTest.Make<ConfirmModal>("Confirm");
            // The modal starts hidden, so tests can see from activeSelf when a confirmation is
            // asked.
            im.confirmModal.gameObject.SetActive(false);
            var trays = root.AddComponent<TTrays>();
            // Only handlers derived from TreeBuilderBasedTrayHandler are given the managers and
            // the tray button prefab; other handlers are only assigned to the interaction manager.
            if (trays is TreeBuilderBasedTrayHandler tree)
            {
                tree.builderManager = manager;
                tree.builderInteractionManager = im;
                tree.TrayButtonPrefab = TrayButton();
            }
            im.trayHandler = trays;
            return root;
        }

        /// <summary>A builder with its info asset, parents and the placeable and toggle bases.</summary>
        public static T Manager<T>(string name) where T : BuilderManager
        {
            var manager = new GameObject(name).AddComponent<T>();
            // Each manager gets its own fresh info asset, so per-scene settings such as
            // builderFilename do not leak between builders.
            manager.builderInfo = ScriptableObject.CreateInstance<BuilderSpecificInfo>();
            manager.PlaceablesParent = new GameObject("Placeables");
            manager.TogglesParent = new GameObject("Toggles");
            manager.PlaceablesOptions = new System.Collections.Generic.List<GameObject> { Engine.MakePrefab("PlaceableBase", go =>
            {
                // Placeables are tagged BuilderPlaceable, and each carries a hidden Selection
                // child as its first child.
                go.tag = "BuilderPlaceable";
                go.AddComponent<SpriteRenderer>();
                AppTest.Make<SpriteRenderer>("Selection", go.transform).gameObject.SetActive(false);
            }) };
            manager.TogglesOptions = new System.Collections.Generic.List<GameObject> { Engine.MakePrefab("ToggleBase", go => go.AddComponent<SpriteRenderer>()) };
            return manager;
        }

        public static GameObject TrayButton() => Engine.MakePrefab("TrayButton", go =>
        {
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            // Inside Builders the bare name TrayButton refers to this method, so global:: is
            // needed to reach the component type.
            go.AddComponent<global::TrayButton>();
            var check = new GameObject("Check");
            check.transform.SetParent(go.transform, false);
            new GameObject("Mark").transform.SetParent(check.transform, false);
            // The check child, with its mark, starts hidden; it is shown on the tray item of an
            // active toggle.
            check.SetActive(false);
        });

        public static BuilderCategoryButton CategoryButton() => Engine.MakePrefab("Category", go =>
        {
            var b = go.AddComponent<BuilderCategoryButton>();
            // frame is the Button that the tests click to open a category's tray.
            b.frame = go.AddComponent<Button>();
            b.icon = AppTest.Make<Image>("Icon", b);
            b.selected = AppTest.Make<Image>("Selected", b);
        }).GetComponent<BuilderCategoryButton>();

        public static GameObject ItemMenu() => Engine.MakePrefab("ItemMenu", go =>
        {
            go.AddComponent<RectTransform>();
            var menu = go.AddComponent<ItemScrollMenu>();
            menu.ScrollingContent = AppTest.Make<ScrollRect>("Scroll", menu);
            // Tray items are listed under this content transform, which is where TrayItem and the
            // scene tests read children.
            menu.ScrollingContent.content = AppTest.Make<RectTransform>("Content", menu.ScrollingContent);
            AppTest.Make<Button>("CloseButton", menu);
        });

        public static Texture2D Png(string path)
        {
            var texture = new Texture2D(2, 2);
            // LoadImage replaces the placeholder 2x2 size with the PNG's own dimensions.
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }

        /// <summary>
        /// Names of the clips played as one-shots on the SFX player's private source, in the order
        /// they were played.
        /// </summary>
        public static string[] OneShots() => AppTest.Get<AudioSource>(SFXPlayer.instance, "sfxSource").OneShots.Select(c => c.name).ToArray();

        /// <summary>The clips the scene's audio sources are playing.</summary>
        public static string[] Playing() => Object.FindObjectsOfType<AudioSource>().Where(s => s.clip != null && s.isPlaying).Select(s => s.clip.name).ToArray();

        static Vector3 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

        public static void Tap(Vector3 world)
        {
            // Press and release happen at the same point, each followed by a frame.
            Input.mousePosition = Screen(world);
            Input.Press(KeyCode.Mouse0);
            Engine.RunFrames(1);
            Input.Release(KeyCode.Mouse0);
            Engine.RunFrames(1);
        }

        public static void Drag(Vector3 from, Vector3 to)
        {
            // The button is pressed at from, moved to to while held during a frame, then released
            // there.
            Input.mousePosition = Screen(from);
            Input.Press(KeyCode.Mouse0);
            Engine.RunFrames(1);
            Input.mousePosition = Screen(to);
            Engine.RunFrames(1);
            Input.Release(KeyCode.Mouse0);
            Engine.RunFrames(1);
        }
    }
}
