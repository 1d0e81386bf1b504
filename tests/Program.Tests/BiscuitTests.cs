/*
 * Builds a BiscuitDecorator scene by hand and plays its decorating game through xunit tests. The
 * constructor registers toggle atlases and sprinkle sprites as resources, declares the scene's
 * contents with Build and opens it, so each test starts on the level-select canvas. Build wires
 * the builder, tray handler, share camera, game manager, timer, SFX, UI manager and level select,
 * filling serialized fields by name through Set and making prefabs with Biscuit, Card and
 * Completion. Tests start a level by card click or StartGame, decorate through tray buttons or the
 * builder directly, grade with Finish, then read results from PlayerPrefs, saved files and the
 * completion modal under the modals parent.
 */
using System.IO;
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    /// <summary>The biscuit decorating game: level select, decorating a level, grading and its modal.</summary>
    public class BiscuitTests : AppTest
    {
        /// <summary>
        /// Level 1's target: one Frosting toggle "frosting1" and one "sprinkle1" at (1,1) with
        /// scale 1; the tests that decorate level 0 match or miss against this.
        /// </summary>
        const string Level1 = "{\"toggles\":[{\"category\":\"Frosting\",\"item\":\"frosting1\"}],\"placeables\":[{\"PrefabName\":\"sprinkle1\",\"XPosition\":1,\"YPosition\":1,\"Scale\":1}],\"biscuitVersion\":1}";
        /// <summary>
        /// Level 2's target, also used for the third level: one Icing toggle "icing2", no
        /// placeables and biscuit version 2.
        /// </summary>
        const string Level2 = "{\"toggles\":[{\"category\":\"Icing\",\"item\":\"icing2\"}],\"placeables\":[],\"biscuitVersion\":2}";
        /// <summary>
        /// Scene objects kept so tests can reach them; Build runs when the constructor opens the
        /// scene, so they are all set before any test body.
        /// </summary>
        BiscuitDecoratorGameManager game;
        BiscuitDecoratorBuilderManager builder;
        BiscuitDecoratorBuilderInteractionManager im;
        LevelSelectManager select;
        BiscuitDecoratorUIManager ui;
        /// <summary>
        /// toggles and sprinkles parent the tray buttons that Tray indexes, and modals parents the
        /// completion modal that Modal looks up.
        /// </summary>
        Transform toggles, sprinkles, modals;

        /// <summary>
        /// Resources are registered before Open, so they are already in place when the scene loads
        /// and Build runs.
        /// </summary>
        public BiscuitTests()
        {
            foreach (string atlas in new[] { "Frosting", "Icing", "Outline" })
                Engine.RegisterResource($"Images/Toggles/{atlas}_SpriteAtlas", new SpriteAtlas());
            foreach (string s in new[] { "sprinkle1", "sprinkle2" })
                Engine.RegisterResource("Images/Icons/Sprinkles/" + s, Builders.OpaqueSprite(s));
            Scene("BiscuitDecorator", Build);
            Open("BiscuitDecorator");
        }

        void Build()
        {
            // Framework returns the builder and interaction managers; Biscuit then fills the
            // builder's info, parents, prefab options and handlers.
            Builders.Framework<BiscuitDecoratorBuilderManager, BiscuitDecoratorBuilderInteractionManager, BiscuitDecoratorBuilderTrayHandler>(out builder, out im);
            Biscuit(builder);
            // Toggle and sprinkle buttons get separate parents, so a child index in Tray picks
            // within one kind.
            toggles = Make<RectTransform>("Toggles").transform;
            sprinkles = Make<RectTransform>("Sprinkles").transform;
            var button = Builders.TrayButton();
            // Each section names its category, its item kind and its parent; maxSpriteIndex is 2
            // for every one, and the sprinkle sprites registered in the constructor sit under
            // "Images/Icons".
            CategorySectionInfo Section(string name, BuilderTrayHandler.ItemType type, string template, Transform parent) =>
                new CategorySectionInfo { categoryName = name, itemType = type, spriteNameTemplate = template, maxSpriteIndex = 2, categoryParent = parent.gameObject, categoryPrefab = button, resourcePath = "Images/Icons" };
            // The cast holds because Framework was given BiscuitDecoratorBuilderTrayHandler as the
            // tray handler type.
            var trays = (BiscuitDecoratorBuilderTrayHandler)im.trayHandler;
            Set(trays, "builderManager", builder);
            Set(trays, "builderInteractionManager", im);
            // Frosting and Icing both go under toggles as Toggle items; Sprinkles go under
            // sprinkles as Placeable items.
            Set(trays, "categorySectionInfos", new[] { Section("Frosting", BuilderTrayHandler.ItemType.Toggle, "frosting", toggles), Section("Icing", BuilderTrayHandler.ItemType.Toggle, "icing", toggles), Section("Sprinkles", BuilderTrayHandler.ItemType.Placeable, "sprinkle", sprinkles) });

            // The share camera carries a second builder of its own, an info card, image targets
            // and the canvas and save buttons, which the share test reads back.
            var share = Make<Camera>("Share Camera").gameObject.AddComponent<BiscuitDecoratorBuildShare>();
            share.cam = share.GetComponent<Camera>();
            // Biscuit returns its argument, so the new manager is configured and assigned in one
            // expression.
            share.ShareBuilder = Biscuit(new GameObject("Share Builder").AddComponent<BiscuitDecoratorBuilderManager>());
            share.ShareBuilder.gameObject.AddComponent<BiscuitDecoratorBuilderPlaceableHandler>();
            share.ShareBuilder.gameObject.AddComponent<BiscuitDecoratorBuilderToggleHandler>();
            Set(share, "infoCard", Card(new GameObject("Info Card")));
            Set(share, "biscuitImage", Make<RawImage>("Share Image"));
            share.previewImage = Make<RawImage>("Preview");
            share.ShareCanvas = new GameObject("Share Canvas");
            share.DesktopSaveButton = new GameObject("Desktop Save");
            share.MobileSaveButton = new GameObject("Mobile Save");

            // Three levels, each with a hint image; the hint test expects "target1" for level 0.
            game = Make<BiscuitDecoratorGameManager>("Game");
            game.gameInfo = ScriptableObject.CreateInstance<BiscuitDecoratorGameInfo>();
            // The first test expects the finished biscuit saved as Biscuits/Biscuit0.json under
            // persistentDataPath.
            game.gameInfo.userBiscuitsPath = "Biscuits";
            game.gameInfo.gameLevels = new[] { new TextAsset(Level1), new TextAsset(Level2), new TextAsset(Level2) };
            game.gameInfo.gameLevelImages = new[] { new Sprite { name = "target1" }, new Sprite { name = "target2" }, new Sprite { name = "target3" } };
            // The first test expects the modal's notes to start with this prefix followed by the
            // time.
            game.gameInfo.TIME_SAYING = "Time:";
            game.builderShare = share;
            game.timer = Make<BiscuitDecoratorTimer>("Timer");
            Set(game.timer, "currentTimeTxt", Make<TextMeshProUGUI>("Time"));
            game.sfxManager = Make<BiscuitDecoratorSFXManager>("SFX");
            // Each clip field gets a clip with the same name, so the tests can look for
            // "winGameSFX" or "loseGameSFX" by name in Builders.Playing().
            foreach (string clip in new[] { "winGameSFX", "loseGameSFX", "placeableSFX", "frostingSFX", "levelSelectSFX" }) Set(game.sfxManager, clip, Prefabs.Clip(clip));
            Set(game, "builderManager", builder);

            // The UI manager gets the builder canvas, the exit and hint modals, the completion
            // prefab and its parent, and the share component.
            ui = Make<BiscuitDecoratorUIManager>("UI");
            Set(game, "uiManager", ui);
            Set(ui, "builderCanvas", Make<Canvas>("Builder Canvas"));
            Set(ui, "trayHandler", trays);
            Set(ui, "overlay", Make<CanvasGroup>("Overlay").gameObject);
            Set(ui, "exitConfirmModal", Make<ConfirmModal>("Exit Modal"));
            Set(ui, "hintModal", new GameObject("Hint"));
            Set(ui, "hintImage", Make<Image>("Hint Image"));
            Set(ui, "gameCompletionPrefab", Engine.MakePrefab("Completion", Completion));
            Set(ui, "gameCompletionModalParent", (modals = Make<RectTransform>("Modals").transform).gameObject);
            Set(ui, "builderShare", share);

            // Level select lives on its own canvas, so select.gameObject.activeSelf tells whether
            // it is showing.
            var canvas = Make<Canvas>("Level Select");
            Set(ui, "levelSelectCanvas", canvas);
            select = canvas.gameObject.AddComponent<LevelSelectManager>();
            select.gameManager = game;
            // Cards made from this prefab go under "Cards", where CurrentCard takes the last one.
            Set(select, "biscuitCardPrefab", Engine.MakePrefab("Card", go => Card(go)).gameObject);
            Set(select, "biscuitCardParent", Make<RectTransform>("Cards", canvas).gameObject);
            Set(select, "starBakerGroup", Make<CanvasGroup>("Star Baker"));
            // The desktop level modal spawns one button per level from the nested prefab; the
            // NextLevel test expects three buttons.
            Set(select, "desktopLevelSelectModal", Engine.MakePrefab("Level Modal", go =>
            {
                var modal = go.AddComponent<LevelSelectModal>();
                Set(modal, "modalButtonParent", Make<RectTransform>("Buttons", modal).gameObject);
                Set(modal, "modalButtonPrefab", Engine.MakePrefab("Level Button", b =>
                {
                    var lb = b.AddComponent<LevelSelectModalButton>();
                    b.AddComponent<Button>();
                    Set(lb, "starsParent", Make<RectTransform>("Stars", lb).gameObject);
                    Set(lb, "stars", new[] { Make<Image>("Star", lb).gameObject, Make<Image>("Star", lb).gameObject });
                    Set(lb, "blueRibbon", Make<Image>("Ribbon", lb).gameObject);
                    Set(lb, "newText", Make<Image>("New", lb).gameObject);
                    Set(lb, "biscuitImage", Make<Image>("Image", lb));
                    Set(lb, "levelText", Make<TextMeshProUGUI>("Level", lb));
                    // The NextLevel test expects a locked level's image tinted with this black and
                    // an unlocked one tinted clear.
                    Set(lb, "tintColor", Color.black);
                    Set(lb, "tintMaterial", new Material());
                }));
            }));
        }

        /// <summary>
        /// Filled only where unset (??=), so the helper can run on a builder Framework already
        /// made; builderFilename and the base image fields are always overwritten. Both handlers
        /// are added only when the handler property is null and no placeable handler component
        /// exists.
        /// </summary>
        static BiscuitDecoratorBuilderManager Biscuit(BiscuitDecoratorBuilderManager b)
        {
            b.builderInfo ??= ScriptableObject.CreateInstance<BuilderSpecificInfo>();
            b.builderInfo.builderFilename = "Biscuit";
            b.PlaceablesParent ??= new GameObject("Placeables");
            b.TogglesParent ??= new GameObject("Toggles");
            // The placeable prefab is tagged "BuilderPlaceable" and has a sprite renderer plus a
            // child "Selection" renderer.
            b.PlaceablesOptions ??= new System.Collections.Generic.List<GameObject> { Engine.MakePrefab("PlaceableBase", go => { go.tag = "BuilderPlaceable"; go.AddComponent<SpriteRenderer>(); Make<SpriteRenderer>("Selection", go.transform); }) };
            b.TogglesOptions ??= new System.Collections.Generic.List<GameObject> { Engine.MakePrefab("ToggleBase", go => go.AddComponent<SpriteRenderer>()) };
            Set(b, "biscuitBaseImage", Make<SpriteRenderer>("Base", b));
            Set(b, "biscuitBaseImageLocation", "Images/Biscuits/base");
            if (b.PlaceablesHandler == null && b.GetComponent<BiscuitDecoratorBuilderPlaceableHandler>() == null)
            {
                b.PlaceablesHandler = b.gameObject.AddComponent<BiscuitDecoratorBuilderPlaceableHandler>();
                b.TogglesHandler = b.gameObject.AddComponent<BiscuitDecoratorBuilderToggleHandler>();
            }
            return b;
        }

        static LevelSelectCard Card(GameObject go)
        {
            var card = go.AddComponent<LevelSelectCard>();
            card.startGameButton = Make<Button>("Start", card);
            Set(card, "biscuitImage", Make<Image>("Image", card));
            Set(card, "timeText", Make<TextMeshProUGUI>("Time", card));
            Set(card, "levelText", Make<TextMeshProUGUI>("Level", card));
            Set(card, "itemsToHideOnUnplayed", new GameObject[0]);
            // Three star objects, matching the three-star grade the tests assert.
            Set(card, "stars", new[] { Make<Image>("Star1", card).gameObject, Make<Image>("Star2", card).gameObject, Make<Image>("Star3", card).gameObject });
            Set(card, "blueRibbon", Make<Image>("Ribbon", card).gameObject);
            Set(card, "newText", Make<Image>("New", card).gameObject);
            return card;
        }

        /// <summary>
        /// Makes the completion modal the UI manager instantiates under modals; the tests read its
        /// header, notes, stars group and user image.
        /// </summary>
        static void Completion(GameObject go)
        {
            var m = go.AddComponent<BiscuitDecoratorGameCompletionModal>();
            Set(m, "canvasGroup", go.AddComponent<CanvasGroup>());
            Set(m, "targetBiscuitImage", Make<Image>("Target", m));
            Set(m, "userBiscuitImage", Make<RawImage>("Yours", m));
            Set(m, "blueRibbon", Make<Image>("Ribbon", m).gameObject);
            Set(m, "regularButtons", Make<RectTransform>("Buttons", m).gameObject);
            Set(m, "lastLevelButtons", Make<RectTransform>("Last Buttons", m).gameObject);
            Set(m, "levelText", Make<TextMeshProUGUI>("Level", m));
            Set(m, "headerText", Make<TextMeshProUGUI>("Header", m));
            // A plain string; the first test expects the header to show it after an exact match.
            Set(m, "perfectHeaderText", "Perfect!");
            Set(m, "notesText", Make<TextMeshProUGUI>("Notes", m));
            Set(m, "notesGroup", Make<CanvasGroup>("Notes Group", m));
            Set(m, "starsGroup", Make<CanvasGroup>("Stars", m));
            Set(m, "stars", new[] { Make<Image>("S1", m).gameObject, Make<Image>("S2", m).gameObject, Make<Image>("S3", m).gameObject });
        }

        /// <summary>
        /// Cards stay children of the select canvas; the last one is taken as the card being shown.
        /// </summary>
        LevelSelectCard CurrentCard => select.GetComponentsInChildren<LevelSelectCard>().Last();
        /// <summary>
        /// Null until a completion modal exists under modals.
        /// </summary>
        BiscuitDecoratorGameCompletionModal Modal => modals.GetComponentInChildren<BiscuitDecoratorGameCompletionModal>();
        /// <summary>
        /// The index-th child of a tray parent, as a Button.
        /// </summary>
        Button Tray(Transform parent, int index) => parent.GetChild(index).GetComponent<Button>();

        /// <summary>
        /// Grades the current decoration, then runs frames until the completion modal appears, with
        /// 5 as the limit argument.
        /// </summary>
        void Finish()
        {
            game.FinishGame();
            Engine.RunUntil(() => Modal != null, 5);
        }

        [Fact]
        public void CardStartsItsLevelAndAMatchingBiscuitGetsThreeStarsRibbonAndUnlocksTheNext()
        {
            // On opening, level 1's card is shown and marked new.
            Assert.Equal("1", Get<TextMeshProUGUI>(CurrentCard, "levelText").text);
            Assert.True(Get<GameObject>(CurrentCard, "newText").activeSelf);
            // Starting a level hides level select and shows the builder canvas.
            Click(CurrentCard.startGameButton);
            Assert.True(Get<Canvas>(ui, "builderCanvas").gameObject.activeSelf);
            Assert.False(select.gameObject.activeSelf);

            // One toggle button, one sprinkle button, then a tap at (1,1), where Level1 places its
            // sprinkle.
            Click(Tray(toggles, 0));
            Click(Tray(sprinkles, 0));
            Builders.Tap(new Vector3(1, 1));
            // After two seconds of ticks the timer reads "00:02".
            Engine.Tick(2f);
            Assert.Equal("00:02", Get<TextMeshProUGUI>(game.timer, "currentTimeTxt").text);
            Finish();
            Assert.Contains("winGameSFX", Builders.Playing());
            Engine.Tick(7f);

            // The grade is stored as JSON under "BiscuitDecoratorGrade_" plus the level index; an
            // exact match without a hint gives 3 stars and the ribbon, and the unlock count reads
            // 2.
            var report = JsonUtility.FromJson<BiscuitGradeReport>(PlayerPrefs.GetString("BiscuitDecoratorGrade_0"));
            Assert.Equal(3, report.stars);
            Assert.True(report.blueRibbonAwarded);
            Assert.Equal(2, PlayerPrefs.GetInt("BiscuitDecorator_LevelsUnlocked"));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Biscuits", "Biscuit0.json")));
            Assert.Equal("Perfect!", Get<TextMeshProUGUI>(Modal, "headerText").text);
            Assert.StartsWith("Time: 00:0", Get<TextMeshProUGUI>(Modal, "notesText").text);
            Assert.Equal(1, Get<CanvasGroup>(Modal, "starsGroup").alpha);
            // The user's biscuit texture in the modal is 1080 pixels wide.
            Assert.Equal(1080, Get<RawImage>(Modal, "userBiscuitImage").texture.width);
        }

        [Fact]
        public void HintCostsTheRibbonAndAWrongBiscuitEarnsFewerStars()
        {
            // Using the hint shows level 0's target image and costs the ribbon, even though the
            // decoration below matches Level1 exactly.
            game.StartGame(0);
            game.Hint();
            Assert.True(Get<GameObject>(ui, "hintModal").activeSelf);
            Assert.Equal("target1", Get<Image>(ui, "hintImage").sprite.name);
            builder.ToggleOn("Frosting", "frosting1");
            builder.AddPlaceable("sprinkle1", 1, 1, 0);
            Finish();
            Assert.False(JsonUtility.FromJson<BiscuitGradeReport>(PlayerPrefs.GetString("BiscuitDecoratorGrade_0")).blueRibbonAwarded);

            // Play again clears the placed sprinkles after one frame.
            Modal.OnPlayAgainClicked();
            Engine.RunFrames(1);
            Assert.Empty(builder.CurrentActivePlaceables);
            // A second try with the wrong frosting and no sprinkle plays the lose sound, yet the
            // stored grade still reads 3 stars and the unlock count stays 2.
            builder.ToggleOn("Frosting", "frosting2");
            Finish();
            var report = JsonUtility.FromJson<BiscuitGradeReport>(PlayerPrefs.GetString("BiscuitDecoratorGrade_0"));
            Assert.Equal(3, report.stars);
            Assert.Equal(2, PlayerPrefs.GetInt("BiscuitDecorator_LevelsUnlocked"));
            Assert.Contains("loseGameSFX", Builders.Playing());
        }

        [Fact]
        public void OneSprinkleNearTwoTargetSprinklesMatchesOnlyOne()
        {
            // Level index 2 becomes two sprinkle1 targets at (1,1) and (1,1.5) with no toggles.
            game.gameInfo.gameLevels[2] = new TextAsset("{\"toggles\":[],\"placeables\":[{\"PrefabName\":\"sprinkle1\",\"XPosition\":1,\"YPosition\":1},{\"PrefabName\":\"sprinkle1\",\"XPosition\":1,\"YPosition\":1.5}],\"biscuitVersion\":1}");
            game.StartGame(2);
            // One sprinkle at (1,1.2) lies 0.2 from the first target and 0.3 from the second; 2
            // stars means it counts for only one of them.
            builder.AddPlaceable("sprinkle1", 1, 1.2f, 0);
            Finish();
            Assert.Equal(2, JsonUtility.FromJson<BiscuitGradeReport>(PlayerPrefs.GetString("BiscuitDecoratorGrade_2")).stars);
        }

        [Fact]
        public void NextLevelShowsTheNextCardAndTheModalListsLockedLevels()
        {
            game.StartGame(0);
            // sprinkle2 in place of level 1's frosting and sprinkle1 gives 2 stars.
            builder.AddPlaceable("sprinkle2", 1, 1, 0);
            Finish();
            Assert.Equal(2, JsonUtility.FromJson<BiscuitGradeReport>(PlayerPrefs.GetString("BiscuitDecoratorGrade_0")).stars);
            // Next level returns to level select after two seconds, with level 2's card shown.
            Modal.OnNextLevelClicked();
            Engine.Tick(2f);
            Assert.True(select.gameObject.activeSelf);
            Assert.Equal("2", Get<TextMeshProUGUI>(CurrentCard, "levelText").text);

            // Button 0 is played and shows its stars, button 1 is unlocked and tinted clear, and
            // button 2 is locked and tinted black.
            select.ShowLevelSelectModal();
            var buttons = select.GetComponentsInChildren<LevelSelectModalButton>();
            Assert.Equal(3, buttons.Length);
            Assert.True(Get<GameObject>(buttons[0], "starsParent").activeSelf);
            Assert.Equal(Color.clear, Get<Image>(buttons[1], "biscuitImage").material.GetColor("_TintColor"));
            Assert.Equal(Color.black, Get<Image>(buttons[2], "biscuitImage").material.GetColor("_TintColor"));
            // Clicking the locked level leaves card 2 in place; clicking level 1 switches the card
            // and, after one frame, no modal buttons remain.
            Click(buttons[2].GetComponent<Button>());
            Assert.Equal("2", Get<TextMeshProUGUI>(CurrentCard, "levelText").text);
            Click(buttons[0].GetComponent<Button>());
            Engine.RunFrames(1);
            Assert.Equal("1", Get<TextMeshProUGUI>(CurrentCard, "levelText").text);
            Assert.Empty(select.GetComponentsInChildren<LevelSelectModalButton>());
        }

        [Fact]
        public void ARibbonOnEveryLevelShowsTheStarBakerOnce()
        {
            // A 3-star grade with a ribbon is stored for all three levels before the scene is
            // reopened.
            foreach (int level in new[] { 0, 1, 2 })
                PlayerPrefs.SetString("BiscuitDecoratorGrade_" + level, JsonUtility.ToJson(new BiscuitGradeReport { stars = 3, blueRibbonAwarded = true }));
            Open("BiscuitDecorator");
            Engine.Tick(1f);
            // The star baker group becomes interactable, StarBiscuitSeen is set to 1, and
            // CheckStarBakerStatus then returns false.
            Assert.True(Get<CanvasGroup>(select, "starBakerGroup").interactable);
            Assert.Equal(1, PlayerPrefs.GetInt("StarBiscuitSeen"));
            Assert.False(game.CheckStarBakerStatus());
        }

        [Fact]
        public void ExitConfirmLeavesForTheLastHub()
        {
            // Confirming exit leads through the loader to the main scene.
            ui.onConfirmExit();
            Get<ConfirmModal>(ui, "exitConfirmModal").onConfirm();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }

        [Fact]
        public void LevelToolLoadsALevelAndSavesItsJsonAndImageBack()
        {
            // The level tool reads and writes its levels in a folder under the temporary cache.
            string folder = Path.Combine(Application.temporaryCachePath, "Levels");
            Directory.CreateDirectory(folder);
            var tool = Make<BiscuitDecoratorLevelBuilderManager>("Level Tool");
            tool.builderManager = builder;
            tool.uiManager = ui;
            tool.builderCapture = game.builderShare;
            tool.gameInfoToEdit = game.gameInfo;
            tool.levelSelector = Make<TMP_Dropdown>("Levels");
            tool.pathToLevels = tool.pathToImages = folder;
            // After one frame the tool has loaded the first level into the builder and lists all
            // three levels in the dropdown.
            Engine.RunFrames(1);
            Assert.Equal("frosting1", builder.CurrentActiveToggles["Frosting"].name);
            Assert.Equal(3, tool.levelSelector.options.Count);

            // Saving writes Level1.json and Level1.png; the tests wait for the png, then expect
            // the level's sprinkle1 followed by the added sprinkle2.
            builder.AddPlaceable("sprinkle2", -1, 0, 0);
            tool.SaveLevel();
            Engine.RunUntil(() => File.Exists(Path.Combine(folder, "Level1.png")), 5);
            var saved = JsonUtility.FromJson<BiscuitDecoratorDataObject>(File.ReadAllText(Path.Combine(folder, "Level1.json")));
            Assert.Equal(new[] { "sprinkle1", "sprinkle2" }, saved.placeables.Select(p => p.PrefabName));

            // Picking dropdown entry 1 loads Level2: its icing toggle, and a builderIndex of 2,
            // the same value as Level2's biscuitVersion.
            tool.levelSelector.value = 1;
            tool.onDropdownValueChanged();
            Assert.Equal("icing2", builder.CurrentActiveToggles["Icing"].name);
            Assert.Equal(2, builder.builderIndex);
        }

        [Fact]
        public void CompletionModalSharesTheCardAndLeavesForLevelSelectAsTheBackButtonDoes()
        {
            game.StartGame(0);
            Finish();
            var modal = Modal;
            // Sharing shows the share canvas with level 1's info card and the same texture as the
            // modal's user image.
            modal.OnShareClicked();
            Engine.RunFrames(2);
            var share = game.builderShare;
            Assert.True(share.ShareCanvas.activeSelf);
            Assert.Equal("1", Get<TextMeshProUGUI>(Get<LevelSelectCard>(share, "infoCard"), "levelText").text);
            Assert.Same(Get<RawImage>(modal, "userBiscuitImage").texture, Get<RawImage>(share, "biscuitImage").texture);
            // Returning to level select destroys the modal, so Unity's overloaded == reports it as
            // null.
            modal.OnSelectLevelClicked();
            Engine.RunFrames(1);
            Assert.True(select.gameObject.activeSelf);
            Assert.True(modal == null);

            game.StartGame(1);
            // The back button uses the UI's exit modal; confirming it shows level select without
            // leaving the scene.
            var back = Make<BackToLevelSelectButton>("Back");
            Set(back, "confirmModal", Get<ConfirmModal>(ui, "exitConfirmModal"));
            Set(back, "levelSelectCanvas", Get<Canvas>(ui, "levelSelectCanvas"));
            back.goBackToLevelSelect();
            Get<ConfirmModal>(ui, "exitConfirmModal").onConfirm();
            Assert.True(select.gameObject.activeSelf);
            Assert.Equal("BiscuitDecorator", ActiveScene);
        }
    }
}
