/*
 * Builds the whimsical puzzle scene around a game state machine, a scene manager with its buttons,
 * toggles and modals, a zoom controller and an options popup. It then checks play on that scene
 * through simulated drags, clicks and toggle taps. The setup runs each time the scene opens and
 * copies the level field into the machine's GameIndex, so Play sets the level before reopening.
 * Both board prefabs come from Board, whose pieces pair with slots and with joints on their
 * neighbours. The lookups below search the newest board in the shared container, because restarts
 * deal a replacement board.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using Templates.Whimsy.Games.Puzzle;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WhimsicalPuzzle;
using Xunit;
using BoardManager = WhimsicalPuzzle.BoardManager;
using GameStateMachine = WhimsicalPuzzle.GameStateMachine;
using GameTypeAssetsDTO = WhimsicalPuzzle.GameTypeAssetsDTO;
using GameTypeAssetsSO = WhimsicalPuzzle.GameTypeAssetsSO;
using PuzzlePieceController = WhimsicalPuzzle.PuzzlePieceController;

namespace Program.Tests
{
    /// <summary>
    /// The whimsical puzzle's scene on level 0 (two pieces) or level 1 (three in a row). Each piece
    /// holds the joints where its neighbours go, 100 to either side; its board slot is first in its
    /// pairs, then the neighbours' joints that take it.
    /// </summary>
    public class WhimsicalPuzzleTests : AppTest
    {
        /// <summary>
        /// The scene name the setup is registered under; Play and the persistence checks reopen the
        /// scene by this name.
        /// </summary>
        const string Level = "WhimsicalPuzzle";
        /// <summary>
        /// The index of the game type to deal, read into machine.GameIndex when the setup runs. 0
        /// deals the two-piece Sled prefab and 1 the three-piece Tree prefab, by their order in
        /// GameTypesAssets.
        /// </summary>
        int level;
        /// <summary>
        /// These fields are reassigned on every setup run, so after each Open they point at the
        /// current scene's objects.
        /// </summary>
        GameStateMachine machine;
        WhimsySceneManager manager;
        ZoomController zoom;
        OptionsPopup options;
        Transform boards;

        public WhimsicalPuzzleTests()
        {
            // The lambda only registers how to build the scene. The Open call below builds it, and
            // each later Open rebuilds it with fresh objects.
            Scene(Level, () =>
            {
                var assets = ScriptableObject.CreateInstance<GameTypeAssetsSO>();
                // Order matters here: index 0 is a two-piece board and index 1 a three-piece
                // board, matching the level numbers the tests pass to Play.
                assets.GameTypesAssets = new List<GameTypeAssetsDTO> { new GameTypeAssetsDTO { GameName = "Sled", BoardPrefab = Board(2) }, new GameTypeAssetsDTO { GameName = "Tree", BoardPrefab = Board(3) } };
                boards = Make<RectTransform>("Boards").transform;
                var timer = Make<WhimsyTimer>("Timer");
                machine = Make<GameStateMachine>("Game");
                machine.timer = timer;
                machine.GameIndex = level;
                // The private state DTOs are injected by reflection. The playable state deals
                // boards into the shared container and holds a disabled onboarding manager.
                Set(machine, "_gameSelectStateDTO", new GameSelectStateDTO { GameTypeAssetsSO = assets });
                Set(machine, "_gamePlayableStateDTO", new PlayableStateDTO { BoardContainer = boards, OnboardingManager = WhimsyPuzzleTests.Onboarding() });
                manager = Make<WhimsySceneManager>("Scene Manager");
                manager.timer = timer;
                manager.HintButton = Make<Button>("Hint");
                manager.RestartButton = Make<Button>("Restart");
                manager.OptionsButton = Make<Button>("Options");
                manager.LevelsButton = Make<Button>("Levels");
                // Panels and modals start inactive, so a test can assert that an action shows
                // them.
                manager.OptionsPanel = WhimsyPuzzleTests.Hidden<RectTransform>("Options Panel").gameObject;
                manager.ExitModal = WhimsyPuzzleTests.Hidden<ConfirmModal>("Exit Modal");
                manager.ResetModal = WhimsyPuzzleTests.Hidden<ConfirmModal>("Reset Modal");
                manager.WinPanel = WhimsyPuzzleTests.Hidden<RectTransform>("Win Panel").gameObject;
                manager.WinTimeText = Make<TextMeshProUGUI>("Win Time");
                // Snap and hint each use an on/off toggle pair. The start test expects snapping on
                // and the hint off.
                manager.Snap_Toggle_On = Make<Toggle>("Snap On");
                manager.Snap_Toggle_Off = Make<Toggle>("Snap Off");
                manager.Hint_Toggle_On = Make<Toggle>("Hint On");
                manager.Hint_Toggle_Off = Make<Toggle>("Hint Off");
                // Confirming the exit modal navigates to Homebase, which the levels test waits to
                // arrive at.
                manager.nav = Make<SceneNavigationComponent>("Level Select");
                manager.nav.sceneToNavigateTo = "Homebase";
                // Clip names are what the sound assertions compare: click for buttons, snap and
                // win from WhimsySFX, and the two select clips.
                manager.ClickSFX = Prefabs.Clip("click");
                var sfx = Make<WhimsySFX>("Whimsy SFX");
                sfx.snap = Prefabs.Clip("snap");
                sfx.win = Prefabs.Clip("win");
                sfx.Select = new List<AudioClip> { Prefabs.Clip("select1"), Prefabs.Clip("select2") };
                zoom = Make<ZoomController>("Zoom");
                // Zoom scales the same container the boards are dealt into, so the zoom test reads
                // that container's localScale.
                zoom._boardContainer = boards;
                options = Make<OptionsPopup>("Options Popup");
                options.game = machine;
                options.ShowHintOn = Make<Toggle>("Show Hint On", options);
                options.ShowHintOff = Make<Toggle>("Show Hint Off", options);
                options.SnappableOn = Make<Toggle>("Snappable On", options);
                options.SnappableOff = Make<Toggle>("Snappable Off", options);
                // The popup's window, overlay and its own reset modal are private, so they are set
                // by reflection. Confirming that modal is what applies a snapping change made in
                // the popup.
                Set(options, "ModalWindow", new GameObject("Options Window"));
                Set(options, "overlay", new GameObject("Overlay"));
                Set(options, "_resetModal", WhimsyPuzzleTests.Hidden<ConfirmModal>("Options Reset Modal"));
            });
            Open(Level);
        }

        /// <summary>
        /// Builds a board prefab with count slots in a row, 100 apart at y 0, one piece per slot,
        /// and joints between neighbours. For each adjacent pair i and i+1, piece i gets a child
        /// joint at x +100 named For i+1, which goes into piece i+1's pairs. Piece i+1 gets a joint
        /// at x -100 named For i, which goes into piece i's pairs. With count 3, piece 1 ends with
        /// the pairs slot 1, the joint on piece 0 and the joint on piece 2, and it owns the joints
        /// For 0 and For 2.
        /// </summary>
        static BoardManager Board(int count) => Engine.MakePrefab("Board", go =>
        {
            var board = go.AddComponent<BoardManager>();
            var slots = Make<RectTransform>("Slots", board);
            var pieces = Make<RectTransform>("Pieces", board);
            // The hint image is created active, yet the start test expects it hidden once the
            // level is dealt.
            Set(board, "_hintImage", Make<Image>("Hint", board).gameObject);
            // The final picture starts inactive and is reparented under the board, so it is cloned
            // with the prefab. The win test waits for its alpha to reach 1.
            board.FinalImage = WhimsyPuzzleTests.Hidden<Image>("Picture").gameObject;
            board.FinalImage.transform.SetParent(board.transform);
            Set(board, "_boardSlotsContainer", slots.transform);
            Set(board, "_puzzlePiecesContainer", pieces.transform);
            // Pieces are dealt at random offsets of 300 to 600 on each axis, well away from slots
            // at x 0 to 200.
            Set(board, "_randomXRange", new Vector2(300, 600));
            Set(board, "_randomYRange", new Vector2(300, 600));
            var row = Enumerable.Range(0, count).Select(i =>
            {
                var slot = Make<BoardSlotController>("Slot " + i, slots);
                // Slot i sits at local x i*100, the same spacing as the joints, so a fully joined
                // row also lines up with the slots.
                slot.transform.localPosition = new Vector3(i * 100, 0, 0);
                var piece = Make<PuzzlePieceController>("Piece " + i, pieces);
                piece.gameObject.AddComponent<Image>();
                // A piece's own slot is first in its pairs; the loop below appends joints after
                // it.
                piece.BoardSlotPairs = new List<BoardSlotController> { slot };
                return piece;
            }).ToList();
            // The i + 1 < count test stops before the last piece, which has no right neighbour;
            // with count 2 the loop runs once.
            for (int i = 0; i + 1 < count; i++)
            {
                row[i + 1].BoardSlotPairs.Add(Joint(row[i], 100, "For " + (i + 1)));
                row[i].BoardSlotPairs.Add(Joint(row[i + 1], -100, "For " + i));
            }
        }).GetComponent<BoardManager>();

        /// <summary>
        /// Creates a joint as a child of the owning piece at local x, so it moves with that piece.
        /// The caller adds it to the other piece's pairs.
        /// </summary>
        static PuzzleSlotController Joint(PuzzlePieceController owner, float x, string name)
        {
            var joint = Make<PuzzleSlotController>(name, owner);
            joint.transform.localPosition = new Vector3(x, 0, 0);
            return joint;
        }

        void Play(int index)
        {
            // Set before Open, because the scene setup copies this field into the machine when it
            // runs.
            level = index;
            Open(Level);
        }

        /// <summary>
        /// Last takes the final board in hierarchy order under the shared container, which is the
        /// one dealt most recently.
        /// </summary>
        BoardManager Board() => boards.GetComponentsInChildren<BoardManager>().Last();
        /// <summary>
        /// Inactive children are included, so hidden pieces and slots are still found.
        /// </summary>
        PuzzlePieceController Piece(int i) => Board().GetComponentsInChildren<PuzzlePieceController>(true).First(c => c.name == "Piece " + i);
        BoardSlotController Slot(int i) => Board().GetComponentsInChildren<BoardSlotController>(true).First(c => c.name == "Slot " + i);
        /// <summary>The joint on the given piece where piece i goes.</summary>
        Vector3 JointOn(int owner, int i) => Piece(owner).GetComponentsInChildren<PuzzleSlotController>().First(c => c.name == "For " + i).transform.position;
        /// <summary>
        /// The SFX player's private source. Its OneShots list holds the clips played in order,
        /// which the sound asserts read by name.
        /// </summary>
        static AudioSource Sfx => Get<AudioSource>(SFXPlayer.instance, "sfxSource");
        /// <summary>
        /// Read from the current board on each access, since a restart replaces the board.
        /// </summary>
        Image HintImage => Get<GameObject>(Board(), "_hintImage").GetComponent<Image>();

        /// <summary>
        /// Calls the toggle's pointer-click handler directly, so the toggle flips and raises its
        /// listeners as a real click would.
        /// </summary>
        static void Tap(Toggle toggle) => toggle.OnPointerClick(new PointerEventData(EventSystem.current));

        [Fact]
        public void StartsTheSceneLevelWithItsPiecesScatteredAndTheTimerRunning()
        {
            // Level 1 deals the three-piece board.
            Play(1);
            Assert.Equal(1, boards.childCount);
            Assert.Equal(3, Board().GetComponentsInChildren<PuzzlePieceController>().Length);
            // The y offset comes from the board's 300 to 600 random range.
            Assert.InRange(Piece(2).transform.localPosition.y, 300, 600);
            Assert.True(Board().Snappable);
            Assert.False(HintImage.gameObject.activeSelf);
            Assert.True(manager.Snap_Toggle_On.isOn);
            Assert.True(manager.Hint_Toggle_Off.isOn);
            // A positive elapsed time shows that the timer started when the level opened.
            Assert.True(manager.timer.TimePassed() > System.TimeSpan.Zero);
        }

        [Fact]
        public void APieceDroppedOnANeighboursJointJoinsItAndTheyDragTogether()
        {
            Play(1);
            // Drops piece 0 on the joint that piece 1 holds for it at x -100.
            WhimsyPuzzleTests.Drag(Piece(0), JointOn(1, 0));

            Assert.Contains(Piece(1), Piece(0)._links);
            Assert.Contains(Piece(0), Piece(1)._links);
            Assert.True(Piece(0).ConnectedToAllPieces);
            Assert.False(Piece(1).ConnectedToAllPieces);
            // After joining, piece 1 sits exactly its joint's 100 to the right of piece 0.
            Assert.Equal(Piece(0).transform.position + new Vector3(100, 0, 0), Piece(1).transform.position);
            Assert.False(manager.WinPanel.activeSelf);

            // Dragging piece 1 alone carries piece 0 along at the -100 offset, so piece 0 lands at
            // (-3100, -3000, 0).
            var far = new Vector3(-3000, -3000, 0);
            WhimsyPuzzleTests.Drag(Piece(1), far);
            Assert.Equal(far, Piece(1).transform.position);
            Assert.Equal(far - new Vector3(100, 0, 0), Piece(0).transform.position);
            // Take(5) checks only the first five one-shots in order, so any later sounds do not
            // affect the result.
            Assert.Equal(new[] { "select1", "snap", "snap", "select2", "select1" }, Sfx.OneShots.Select(c => c.name).Take(5));
        }

        [Fact]
        public void JoiningEveryPieceRevealsThePictureAndShowsTheWinPanelWithTimes()
        {
            // A stored best of 3600 seconds is beaten by any quick solve, so the saved best must
            // drop below a minute.
            PlayerPrefs.SetInt("WHIMSICAL_PUZZLE_TIME", 3600);
            // Listen records raised events into Events; the two joins must raise exactly one
            // victory event.
            Listen("VictoryAnimationTriggered");
            Play(1);
            // Piece 0 joins piece 1 from the left and piece 2 joins from the right, completing the
            // row.
            WhimsyPuzzleTests.Drag(Piece(0), JointOn(1, 0));
            WhimsyPuzzleTests.Drag(Piece(2), JointOn(1, 2));

            Assert.Single(Events);
            // Joints and slots share the 100 spacing, so the completed row ends with each piece on
            // its own slot.
            for (int i = 0; i < 3; i++) Assert.Equal(Slot(i).transform.position, Piece(i).transform.position);
            // At 3.5 s the picture has faded in and the pieces have faded out, but the panel is
            // still hidden. After 1.6 s more, 5.1 s in all, the panel shows.
            Engine.Tick(3.5f);
            Assert.Equal(1f, Board().FinalImage.GetComponent<Image>().color.a);
            Assert.Equal(0f, Piece(1).GetComponent<Image>().color.a, 2);
            Assert.False(manager.WinPanel.activeSelf);
            Assert.Contains("win", Sfx.OneShots.Select(c => c.name));

            Engine.Tick(1.6f);
            Assert.True(manager.WinPanel.activeSelf);
            int best = PlayerPrefs.GetInt("WHIMSICAL_PUZZLE_TIME");
            Assert.InRange(best, 0, 59);
            // The panel text is the run time, then three spaces, then the best time, both as
            // mm:ss. The best part must match the saved value.
            Assert.Matches(@"^Time: \d\d:\d\d   Best Time: " + System.TimeSpan.FromSeconds(best).ToString("mm':'ss") + "$", manager.WinTimeText.text);
        }

        [Fact]
        public void WithSnappingOnPiecesSnapToTheBoardAndPlacingAllWins()
        {
            // Level 0 deals the two-piece board, which starts with snapping on.
            Play(0);
            // A drop 30 off the slot on both axes is still close enough to snap.
            WhimsyPuzzleTests.Drag(Piece(0), Slot(0).transform.position + new Vector3(30, 30, 0));
            Assert.True(Piece(0).IsOnFinalPosition);
            Assert.Same(Slot(0).transform, Piece(0).transform.parent);
            // One frame after placing, piece 0 no longer holds its joint For 1.
            Engine.RunFrames(1);
            Assert.Empty(Piece(0).GetComponentsInChildren<PuzzleSlotController>());

            WhimsyPuzzleTests.Drag(Piece(1), Slot(1).transform.position);
            // The 5.1 s tick covers the win sequence that runs before the panel appears.
            Engine.Tick(5.1f);
            Assert.True(manager.WinPanel.activeSelf);
        }

        [Fact]
        public void TheTimerStopsAtTheWinNotWhenThePanelShows()
        {
            Play(0);
            WhimsyPuzzleTests.Drag(Piece(0), Slot(0).transform.position);
            WhimsyPuzzleTests.Drag(Piece(1), Slot(1).transform.position);
            // The time is read right after the last drop; it must not grow during the 5.1 s before
            // the panel shows.
            var time = manager.timer.TimePassed();
            Engine.Tick(5.1f);
            Assert.True(manager.WinPanel.activeSelf);
            Assert.Equal(time, manager.timer.TimePassed());
        }

        [Fact]
        public void SnappingIsSwitchedThroughTheResetConfirmAndSaved()
        {
            Play(0);
            var first = Board();
            // The panel is opened by hand so the test can see the tap close it.
            manager.OptionsPanel.SetActive(true);
            Tap(manager.Snap_Toggle_Off);
            Assert.False(manager.OptionsPanel.activeSelf);
            // Declining the reset puts the toggles back to snapping on.
            manager.ResetModal.onDecline();
            Assert.True(manager.Snap_Toggle_On.isOn);
            Assert.False(manager.Snap_Toggle_Off.isOn);

            Tap(manager.Snap_Toggle_Off);
            // Confirming reloads the board, and after one frame the old board is destroyed. Unity
            // reports a destroyed object through == null, which is why Assert.Null is not used.
            manager.ResetModal.onConfirm();
            Engine.RunFrames(1);
            Assert.True(first == null);
            Assert.Equal(0, PlayerPrefs.GetInt("WHIMSICAL_PUZZLE_SNAPPABLE"));
            Assert.False(Board().Snappable);
            Assert.True(manager.Snap_Toggle_Off.isOn);
            // Only the two toggle taps make sounds; the declined and confirmed modals add none.
            Assert.Equal(new[] { "click", "click" }, Sfx.OneShots.Select(c => c.name));

            // With snapping off, a drop right on the slot does not place the piece.
            WhimsyPuzzleTests.Drag(Piece(0), Slot(0).transform.position);
            Assert.False(Piece(0).IsOnFinalPosition);
            // Reopening the scene reads the saved snapping choice back into the board and the
            // toggles.
            Open(Level);
            Assert.False(Board().Snappable);
            Assert.True(manager.Snap_Toggle_Off.isOn);
        }

        [Fact]
        public void HintButtonFlashesTheHintAndTheShowHintSettingIsSaved()
        {
            Play(0);
            // A hint press shows the hint briefly: partly faded in at 0.3 s and hidden again 7 s
            // later.
            Click(manager.HintButton);
            Engine.Tick(0.3f);
            Assert.True(HintImage.gameObject.activeSelf);
            Assert.InRange(HintImage.color.a, 0.01f, 1f);
            Engine.Tick(7f);
            Assert.False(HintImage.gameObject.activeSelf);

            // Turning the hint toggle on saves the setting and leaves the hint showing at alpha
            // 0.3 after 3.5 s.
            Tap(manager.Hint_Toggle_On);
            Engine.Tick(3.5f);
            Assert.Equal(1, PlayerPrefs.GetInt("WHIMSICAL_PUZZLE_HINT"));
            Assert.True(HintImage.gameObject.activeSelf);
            Assert.Equal(0.3f, HintImage.color.a, 3);
            Assert.False(manager.Hint_Toggle_Off.isOn);
            // A press while the hint is on raises it toward full alpha, about 0.85 to 0.9 at 2.5
            // s. The hint then returns to 0.3 instead of hiding.
            Click(manager.HintButton);
            Engine.Tick(2.5f);
            Assert.InRange(HintImage.color.a, 0.85f, 0.9f);
            Engine.Tick(4.5f);
            Assert.True(HintImage.gameObject.activeSelf);
            Assert.Equal(0.3f, HintImage.color.a, 3);

            // Reopening reads the saved hint setting back into the board and the toggle.
            Open(Level);
            Assert.True(Board().HintVisable);
            Assert.True(HintImage.gameObject.activeSelf);
            Assert.True(manager.Hint_Toggle_On.isOn);
        }

        [Fact]
        public void OptionsPopupSavesTheHintAtOnceAndSnappingOnItsConfirmWithAReload()
        {
            Play(0);
            // The popup's hint toggle saves at once, with no confirm step.
            Tap(options.ShowHintOn);
            Engine.Tick(3.5f);
            Assert.Equal(1, PlayerPrefs.GetInt("WHIMSICAL_PUZZLE_HINT"));
            Assert.True(Board().HintVisable);
            Assert.True(HintImage.gameObject.activeSelf);

            var first = Board();
            // The snapping toggle only closes the window; the change waits for the reset modal's
            // confirm.
            Tap(options.SnappableOff);
            Assert.False(Get<GameObject>(options, "ModalWindow").activeSelf);
            Get<ConfirmModal>(options, "_resetModal").onConfirm();
            // Two frames let the reload finish before the old board is checked as destroyed.
            Engine.RunFrames(2);
            Assert.True(first == null);
            Assert.Equal(0, PlayerPrefs.GetInt("WHIMSICAL_PUZZLE_SNAPPABLE"));
            Assert.False(Board().Snappable);
            Assert.True(options.SnappableOff.isOn);
        }

        [Fact]
        public void RestartAndPlayAgainDealANewBoardOfTheSameLevel()
        {
            Play(1);
            var first = Board();
            // Restart asks first, and declining keeps the same board instance.
            Click(manager.RestartButton);
            Assert.True(manager.ResetModal.gameObject.activeSelf);
            manager.ResetModal.onDecline();
            Engine.RunFrames(1);
            Assert.Same(first, Board());

            Click(manager.RestartButton);
            // Confirming deals a new board of the same level, still with three pieces, and leaves
            // one board in the container.
            manager.ResetModal.onConfirm();
            Engine.RunFrames(1);
            Assert.True(first == null);
            Assert.Equal(1, boards.childCount);
            Assert.Equal(3, Board().GetComponentsInChildren<PuzzlePieceController>().Length);

            var second = Board();
            // The new board is solved by joining both neighbours to piece 1 before playing again.
            WhimsyPuzzleTests.Drag(Piece(0), JointOn(1, 0));
            WhimsyPuzzleTests.Drag(Piece(2), JointOn(1, 2));
            // Play again replaces the solved board with an unjoined one, so no piece has links.
            manager.OnPlayAgain();
            Engine.RunFrames(1);
            Assert.True(second == null);
            Assert.False(Piece(0).ConnectedToAllPieces);
            Assert.All(Board().GetComponentsInChildren<PuzzlePieceController>(), p => Assert.Empty(p._links));
        }

        [Fact]
        public void OptionsButtonOpensThePanelAndLevelsButtonLeavesForTheLevelSelect()
        {
            Play(0);
            Click(manager.OptionsButton);
            Assert.True(manager.OptionsPanel.activeSelf);

            // Levels asks before leaving, and declining keeps this scene active even after two
            // frames.
            Click(manager.LevelsButton);
            Assert.True(manager.ExitModal.gameObject.activeSelf);
            manager.ExitModal.onDecline();
            Engine.RunFrames(2);
            Assert.Equal(Level, ActiveScene);
            Click(manager.LevelsButton);
            manager.ExitModal.onConfirm();
            // Confirming navigates to Homebase, the target set on nav in the setup.
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void ZoomStepsTheBoardScaleWithinItsLimits()
        {
            Play(0);
            // Starting from the container's default scale of 1, two zoom-ins with time to settle
            // give 1.2.
            zoom.ZoomIn();
            Engine.Tick(0.2f);
            zoom.ZoomIn();
            Engine.Tick(0.2f);
            Assert.Equal(1.2f, boards.localScale.x, 3);
            // Twenty zoom-outs are more than the range allows, so the scale clamps at a floor of
            // about 0.1 to 0.2. Thirty zoom-ins likewise clamp at a ceiling near 2.
            for (int i = 0; i < 20; i++) zoom.ZoomOut();
            Engine.Tick(0.2f);
            Assert.InRange(boards.localScale.x, 0.099f, 0.201f);
            for (int i = 0; i < 30; i++) zoom.ZoomIn();
            Engine.Tick(0.2f);
            Assert.InRange(boards.localScale.x, 1.9f, 2.001f);
        }
    }
}
