/*
 * Builds a train-building scene in code each time a test opens it. The scene has a start screen, a
 * build screen and a game screen managed by a board manager. The build screen holds draggable car
 * pieces and a train slot inside a scroll view. The game screen has a parallax layer, two tracks
 * and a control box, and a UI manager owns the reset and exit modals. Tests switch screens, drag
 * and click cars, and read the train both through GetTrain and from the JSON save under
 * persistentDataPath. A test may write that save before opening the scene to seed a train. A
 * standalone viewer that reads the same save name is tested separately.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Advent.Core;
using StandIn;
using TrainBuilder;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Train = TrainBuilder;

namespace Program.Tests
{
    public class TrainBuilderTests : AppTest
    {
        /// <summary>
        /// Save name shared by the build screen and the viewer, so both use the file that SavePath
        /// points at.
        /// </summary>
        const string File = "train_setup";
        static readonly string[] Cars = { "engine", "coal", "caboose" };
        /// <summary>
        /// Sprite name for each car, read while the scene is built. A test can reassign it before
        /// Open to give two cars the same sprite.
        /// </summary>
        string[] sprites = Cars;
        Train.BoardManager board;
        Train.UIManager ui;
        StartScreen start;
        TrainBuildScreen build;
        Train.GameScreen game;
        TrainSlotController slot;
        ScrollRect scroll;
        TrainBoxController box;
        RectTransform trainContainer;
        GameObject resetButton;
        ConfirmModal resetModal, exitModal;

        string SavePath => Path.Combine(Application.persistentDataPath, File + ".json");

        public TrainBuilderTests()
        {
            // The lambda describes the scene that Open("TrainBuilder") brings up. Tests that seed
            // the save or change sprites therefore do so before calling Open.
            Scene("TrainBuilder", () =>
            {
                var canvas = Make<Canvas>("Canvas");
                var audio = Make<TrainBuilderAudioManager>("Audio");
                foreach (string clip in new[] { "trainBoxOpen", "trainGrab", "trainDrop", "trainReturn", "switchToTrainTrack", "trainToggleOff", "trainToggleForward", "trainToggleBackward", "switchToToyBox" })
                    Set(audio, clip, Prefabs.Clip(clip));
                var machine = Make<Train.GameStateMachine>("Game");
                Set(machine, "_canvas", canvas);
                Set(machine, "_boardManager", board = Make<Train.BoardManager>("Board", canvas));

                start = Make<StartScreen>("Start", board);
                // Each button is made as a child of its screen and stored in the screen's private
                // field of that name.
                foreach (string b in new[] { "_trainBoxBtn", "_trainTrackBtn", "_startGameBtn" }) Set(start, b, Make<Button>(b, start));

                build = Make<TrainBuildScreen>("Build", board);
                build.TrainBuilderDataFilenameToLoad = File;
                Set(build, "_trainSlot", slot = Make<TrainSlotController>("Slot", build));
                slot.gameObject.AddComponent<RectTransform>();
                scroll = Make<ScrollRect>("Scroll", build);
                scroll.content = Make<RectTransform>("Content", scroll);
                Set(build, "_scrollRect", scroll);
                Set(build, "_trainCanvasGroup", Make<CanvasGroup>("Train", build));
                foreach (string b in new[] { "_trainBoxBtn", "_trainTrackBtn" }) Set(build, b, Make<Button>(b, build));
                var pieces = Make<RectTransform>("Box", Make<RectTransform>("Box Area", build));
                Set(build, "_trainPieceContainer", pieces);
                // One view prefab is shared by all three piece controllers.
                var view = View();
                for (int i = 0; i < Cars.Length; i++)
                {
                    var piece = Make<Image>(Cars[i], pieces);
                    piece.sprite = new Sprite { name = sprites[i] };
                    // Pieces are 200 by 100 and start at x = -300, 0 and 300 on y = -400. The drag
                    // test expects coal back at (0, -400) after a drop that misses.
                    piece.rectTransform.sizeDelta = new Vector2(200, 100);
                    piece.transform.localPosition = new Vector3(-300 + 300 * i, -400, 0);
                    var controller = piece.gameObject.AddComponent<TrainPieceController>();
                    Set(controller, "_trainPieceViewPrefab", view);
                    Set(controller, "scaledCanvas", canvas);
                }

                game = Make<Train.GameScreen>("Game Screen", board);
                foreach (string b in new[] { "_trainBoxBtn", "_trainTrackBtn" }) Set(game, b, Make<Button>(b, game));
                Set(game, "_controllerContainer", Make<RectTransform>("Gear Box", game));
                var layer = Make<RectTransform>("Hills", game);
                layer.anchoredPosition = new Vector2(0, -300);
                // The hills layer starts at its StartPosition (0, -300) and ends at zero, and
                // onboarding step 5 expects it at zero.
                Set(game, "_layers", new List<LayerSettings> { new LayerSettings { Layer = layer, StartPosition = new Vector3(0, -300), EndPosition = Vector3.zero } });
                var trains = Make<TrainController>("Trains", game);
                Set(game, "_trainController", trains);
                trainContainer = Make<RectTransform>("Train", trains);
                Make<RectTransform>("Smoke", trainContainer);
                Set(trains, "_trainContainer", trainContainer);
                // The first track runs right along y = 0 at full scale, and the second runs left
                // along y = 200 at half scale. Once the train reaches the second track, the game
                // test expects y = 200 and an x scale of -0.5, half size and mirrored.
                Set(trains, "_tracks", new List<TrainTrackSettings>
                {
                    new TrainTrackSettings { TrackDirection = TrainTrackDirection.Right, StartPosition = new Vector3(-500, 0), EndPosition = new Vector3(500, 0), Scale = 1 },
                    new TrainTrackSettings { TrackDirection = TrainTrackDirection.Left, StartPosition = new Vector3(500, 200), EndPosition = new Vector3(-500, 200), Scale = 0.5f },
                });
                box = Make<TrainBoxController>("Control Box", game);
                Set(trains, "_trainBoxController", box);
                foreach (string s in new[] { "_speedSlider", "_directionSlider" }) Set(box, s, Make<Slider>(s, box));
                foreach (string a in new[] { "_speedArrow", "_directionArrow" }) Set(box, a, Make<RectTransform>(a, box));
                foreach (string b in new[] { "_forwardBtn", "_stopBtn", "_backwardBtn" }) Set(box, b, Make<Button>(b, box));
                Set(board, "_gameScreens", new List<BaseGameScreen> { start, build, game });

                ui = Make<Train.UIManager>("UI", canvas);
                Set(ui, "_resetTrainBtn", resetButton = Make<RectTransform>("Reset Train", canvas).gameObject);
                Set(ui, "_resetTrainModal", resetModal = Make<ConfirmModal>("Reset Modal", canvas));
                Set(ui, "_exitModal", exitModal = Make<ConfirmModal>("Exit Modal", canvas));
            });
        }

        /// <summary>
        /// The wheel child carries TrainWheel so the game test can read its rotation.
        /// </summary>
        static TrainPieceView View() => Engine.MakePrefab("Car View", go =>
        {
            go.AddComponent<RectTransform>();
            go.AddComponent<TrainPieceView>();
            Make<RectTransform>("Wheel", go.transform).gameObject.AddComponent<TrainWheel>();
        }).GetComponent<TrainPieceView>();

        /// <summary>
        /// Includes inactive objects, so a piece is found wherever it has been hidden or
        /// reparented. Names are the car names given to Make.
        /// </summary>
        TrainPieceController Piece(string car) => build.GetComponentsInChildren<TrainPieceController>(true).First(p => p.name == car);

        /// <summary>Presses on the piece, moves the pointer and lets go there.</summary>
        static void Drag(TrainPieceController piece, Vector2 to)
        {
            // Each step gets its own frame, so the piece can follow the pointer before the
            // release. OnPointerUp carries the drop point in its position.
            Input.mousePosition = piece.transform.position;
            piece.OnPointerDown(new PointerEventData(null));
            Engine.RunFrames(1);
            Input.mousePosition = to;
            Engine.RunFrames(1);
            piece.OnPointerUp(new PointerEventData(null) { position = to });
            Engine.RunFrames(1);
        }

        /// <summary>
        /// Names come from GameObjects in GetTrain's order, so they are car names, not sprite
        /// names.
        /// </summary>
        string[] Built => build.GetTrain().Select(p => p.name).ToArray();
        /// <summary>
        /// Reads the save file directly, so it checks what was written rather than what the screen
        /// holds.
        /// </summary>
        string[] Saved => JsonUtility.FromJson<TrainBuilderDataObject>(System.IO.File.ReadAllText(SavePath)).Trains.Select(t => t.TextureName).ToArray();

        void ToScreen(ScreenTypes screen)
        {
            board.SetActiveScreen((int)screen);
            // Two seconds gives screen transitions time to finish before the asserts.
            Engine.Tick(2f);
        }

        [Fact]
        public void ScreensGoFromStartToBuildToGameAndBack()
        {
            Open("TrainBuilder");
            Assert.True(start.gameObject.activeSelf);
            Assert.False(game.gameObject.activeSelf);
            ToScreen(ScreenTypes.TrainBuildScreen);
            Assert.False(start.gameObject.activeSelf);
            // Opening the build screen is expected to open the box and show the reset button, and
            // the game screen hides the button again.
            Assert.True(build.trainBoxOpened);
            Assert.True(resetButton.activeSelf);
            ToScreen(ScreenTypes.GameScreen);
            Assert.True(game.gameObject.activeSelf);
            Assert.False(resetButton.activeSelf);
            ToScreen(ScreenTypes.TrainBuildScreen);
            Assert.False(game.gameObject.activeSelf);
            Assert.True(resetButton.activeSelf);
        }

        [Fact]
        public void DragsAddAndSwapCarsDoubleClickRemovesAndEachChangeIsSaved()
        {
            Open("TrainBuilder");
            ToScreen(ScreenTypes.TrainBuildScreen);
            // A drop at (40, 0) lands on the slot, so the engine joins the train and moves under
            // the scroll content.
            Drag(Piece("engine"), new Vector2(40, 0));
            Assert.Equal(new[] { "engine" }, Built);
            Assert.Same(scroll.content, Piece("engine").transform.parent);
            // A drop at (0, 300) misses the slot, so the coal stays out of the train and returns
            // to its start.
            Drag(Piece("coal"), new Vector2(0, 300));
            Assert.Equal(new[] { "engine" }, Built);
            Assert.Equal(new Vector3(0, -400, 0), Piece("coal").transform.localPosition);

            // Dropping the caboose onto the engine's place swaps the two. The engine leaves the
            // train and the save then lists only the caboose.
            Drag(Piece("caboose"), new Vector2(120, 0));
            Assert.Equal(new[] { "caboose" }, Built);
            Assert.False(Piece("engine").IsOnFinalPosition);
            Assert.Equal(new[] { "caboose" }, Saved);

            // A drop at (-30, 20) adds the coal after the caboose.
            Drag(Piece("coal"), new Vector2(-30, 20));
            Assert.Equal(new[] { "caboose", "coal" }, Built);
            // Two clicks in a row act as a double click and take the caboose out, and the save
            // follows.
            Piece("caboose").OnPointerClick(null);
            Piece("caboose").OnPointerClick(null);
            Assert.Equal(new[] { "coal" }, Built);
            Assert.Equal(new[] { "coal" }, Saved);
        }

        [Fact]
        public void TheSavedTrainIsLoadedAndResetEmptiesItThroughTheModal()
        {
            // Written before Open, so the build screen is expected to load this train even while
            // the start screen shows.
            System.IO.File.WriteAllText(SavePath, "{\"Trains\":[{\"TextureName\":\"caboose\"},{\"TextureName\":\"engine\"}]}");
            Open("TrainBuilder");
            Assert.Equal(new[] { "caboose", "engine" }, Built);
            ui.ShowResetTrainModal();
            // Declining keeps both cars. Confirming empties the train and the save and returns
            // every car off the track.
            resetModal.onDecline();
            Assert.Equal(2, Built.Length);
            ui.ShowResetTrainModal();
            resetModal.onConfirm();
            Assert.Empty(Built);
            Assert.Empty(Saved);
            Assert.All(Cars, c => Assert.False(Piece(c).IsOnFinalPosition));
        }

        [Fact]
        public void TwoSavedCarsOfOneSpriteAreBothPutBack()
        {
            // The caboose piece now shows the coal sprite too. The expected train holds the pieces
            // named coal and caboose, so both saved coal entries are matched by sprite and
            // reported by object name.
            sprites = new[] { "engine", "coal", "coal" };
            System.IO.File.WriteAllText(SavePath, "{\"Trains\":[{\"TextureName\":\"coal\"},{\"TextureName\":\"coal\"}]}");
            Open("TrainBuilder");
            Assert.Equal(new[] { "coal", "caboose" }, Built);
        }

        [Fact]
        public void TheGameScreenRunsTheCarsAlongTheTracksWithTheBoxsSpeedAndDirection()
        {
            System.IO.File.WriteAllText(SavePath, "{\"Trains\":[{\"TextureName\":\"engine\"},{\"TextureName\":\"coal\"}]}");
            Open("TrainBuilder");
            ToScreen(ScreenTypes.TrainBuildScreen);
            ToScreen(ScreenTypes.GameScreen);
            // Each saved car gets one view under the train container, and the second view is
            // expected at anchored position (-230, 0).
            var views = trainContainer.GetComponentsInChildren<TrainPieceView>();
            Assert.Equal(2, views.Length);
            Assert.Equal(new Vector2(-230, 0), ((RectTransform)views[1].transform).anchoredPosition);

            // At the starting slider setting, the train should cover 150 units in one second and
            // turn its wheels.
            float x = trainContainer.anchoredPosition.x;
            Engine.Tick(1f);
            // Precision 0 rounds both values to whole numbers, so frame-timing drift under half a
            // unit still passes.
            Assert.Equal(150f, trainContainer.anchoredPosition.x - x, 0);
            var wheel = views[0].GetComponentInChildren<TrainWheel>().transform;
            Assert.NotEqual(Quaternion.identity, wheel.localRotation);

            // With the speed slider at 0, the expected rate is 500 units per second. Two more
            // seconds bring the train onto the second track.
            Get<Slider>(box, "_speedSlider").value = 0f;
            x = trainContainer.anchoredPosition.x;
            Engine.Tick(1f);
            Assert.Equal(500f, trainContainer.anchoredPosition.x - x, 0);
            Engine.Tick(2f);
            Assert.Equal(200f, trainContainer.anchoredPosition.y);
            Assert.Equal(-0.5f, trainContainer.localScale.x);

            // Stop freezes both the position and the wheel rotation. Backward then gains +250 in x
            // within half a second on the left-running track.
            Click(Get<Button>(box, "_stopBtn"));
            x = trainContainer.anchoredPosition.x;
            var turned = wheel.localRotation;
            Engine.Tick(1f);
            Assert.Equal(x, trainContainer.anchoredPosition.x);
            Assert.Equal(turned, wheel.localRotation);
            Click(Get<Button>(box, "_backwardBtn"));
            Engine.Tick(0.5f);
            Assert.Equal(x + 250f, trainContainer.anchoredPosition.x, 0);
        }

        [Fact]
        public void OnANarrowScreenTheGearBoxMovesLeftOnceHoweverOftenTheTrackOpens()
        {
            // At 1024 by 768, the gear box is expected to shift once to x = -40, however many
            // times the game screen opens.
            Screen.SetResolution(1024, 768, false);
            Open("TrainBuilder");
            foreach (var screen in new[] { ScreenTypes.TrainBuildScreen, ScreenTypes.GameScreen, ScreenTypes.TrainBuildScreen, ScreenTypes.GameScreen }) ToScreen(screen);
            Assert.Equal(-40f, Get<RectTransform>(game, "_controllerContainer").anchoredPosition.x);
        }

        [Fact]
        public void OnboardingStepsJumpBetweenScreensAndExitGoesHome()
        {
            Open("TrainBuilder");
            // Step 1 is expected to leave the start screen, scroll the build view to its left end
            // and clear ScrollToLeft.
            ui.MoveToOnboardingStep(1);
            Engine.Tick(1.5f);
            Assert.False(start.gameObject.activeSelf);
            Assert.Equal(0f, scroll.horizontalNormalizedPosition);
            Assert.False(build.ScrollToLeft);
            // Step 5 goes straight to the game screen with the hills layer already at its end
            // position.
            ui.MoveToOnboardingStep(5);
            Engine.RunFrames(1);
            Assert.True(game.gameObject.activeSelf);
            Assert.Equal(Vector2.zero, Get<List<LayerSettings>>(game, "_layers")[0].Layer.anchoredPosition);

            ui.ShowExitModal();
            // Confirming exit is expected to arrive at Homebase.
            exitModal.onConfirm();
            Assert.True(ArriveAt("Homebase"));
        }

        static TrainSetupViewer Viewer() => Engine.Build(() =>
        {
            var viewer = Make<TrainSetupViewer>("Viewer");
            viewer.TrainBuilderDataFilenameToLoad = File;
            viewer.defaultTrain = new GameObject("Default Train");
            viewer.SortingNumber = 4;
            Set(viewer, "_trainPiecesContainer", Make<Transform>("Cars", viewer));
            Set(viewer, "_trainPiecePrefab", Engine.MakePrefab("Car", go => go.AddComponent<SpriteRenderer>()).GetComponent<SpriteRenderer>());
            // Each sprite is 250 by 100 pixels and is renamed, using the index from Select, after
            // the car at the same position. This lets saved TextureName values match sprites by
            // name.
            Set(viewer, "_availableSprites", Cars.Select(c => Sprite.Create(new Texture2D(250, 100), new Rect(0, 0, 250, 100), Vector2.zero)).Select((s, i) => { s.name = Cars[i]; return s; }).ToList());
            return viewer;
        });

        [Fact]
        public void TheViewerBuildsTheSavedCarsOrShowsTheDefaultTrain()
        {
            var none = Viewer();
            Engine.RunFrames(1);
            // With no save present, the viewer falls back to the default train.
            Assert.True(none.defaultTrain.activeSelf);

            System.IO.File.WriteAllText(SavePath, "{\"Trains\":[{\"TextureName\":\"engine\"},{\"TextureName\":\"caboose\"}]}");
            var saved = Viewer();
            Engine.RunFrames(1);
            Assert.False(saved.defaultTrain.activeSelf);
            var cars = saved.GetComponentsInChildren<SpriteRenderer>();
            Assert.Equal(new[] { "engine", "caboose" }, cars.Select(c => c.sprite.name));
            // Sprite.Create defaults to 100 pixels per unit, so each 250-pixel car is 2.5 units
            // wide. The second car therefore sits one car length left, at -2.5.
            Assert.Equal(-2.5f, cars[1].transform.localPosition.x);
            // Every car is expected on the Background layer at the viewer's SortingNumber, 4.
            Assert.All(cars, c => Assert.Equal(("Background", 4), (c.sortingLayerName, c.sortingOrder)));
            Engine.Tick(6f);
            // Over six seconds the viewer is expected to travel right, to somewhere between 6 and
            // 14.
            Assert.InRange(saved.transform.localPosition.x, 6f, 14f);
        }

        [Fact]
        public void TheViewerLeavesOutACarItHasNoSpriteFor()
        {
            // No sprite is named tender, so that entry is left out. The caboose is still built and
            // the default train stays hidden.
            System.IO.File.WriteAllText(SavePath, "{\"Trains\":[{\"TextureName\":\"tender\"},{\"TextureName\":\"caboose\"}]}");
            var viewer = Viewer();
            Engine.RunFrames(1);
            Assert.Equal(new[] { "caboose" }, viewer.GetComponentsInChildren<SpriteRenderer>().Select(c => c.sprite.name));
            Assert.False(viewer.defaultTrain.activeSelf);
        }
    }
}
