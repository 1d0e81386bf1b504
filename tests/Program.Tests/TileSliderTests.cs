/*
 * Builds a sliding-tile puzzle in code and checks it through simulated play. The setup wires a
 * Controller board, with tile and piece prefabs, to a UIScript that has a timer, a move counter,
 * size and help toggles, pictures, screens and a win script. Each test calls Start to deal a
 * board, then clicks pieces with simulated mouse input. The tests then check positions, counts,
 * saved PlayerPrefs and which screens are shown. A slide hands the tile from the clicked piece to
 * the gap piece, and the clicked piece becomes the new gap.
 */
using System.Linq;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class TileSliderTests : AppTest
    {
        UIScript ui;
        Controller board;
        TileSliderWinScript win;

        public TileSliderTests()
        {
            // Records this event so the win test can find it later in Events.
            Listen("VictoryAnimationTriggered");
            Make<Camera>("Main Camera").tag = "MainCamera";
            board = Make<Controller>("Board");
            // Each tile timing is 0.3 s, well under the one-second Tick that follows every start
            // and click.
            board.tilePrefab = Engine.MakePrefab("Tile", go =>
            {
                go.AddComponent<SpriteRenderer>();
                var tile = go.AddComponent<Tile>();
                Set(tile, "outerRadius", 3f);
                Set(tile, "timeToOuterRadius", 0.3f);
                Set(tile, "rotationSpeed", 90f);
                Set(tile, "timeToSolve", 0.3f);
            });
            board.boardPiecePrefab = Engine.MakePrefab("Piece", go =>
            {
                var piece = go.AddComponent<BoardPiece>();
                piece.validMoveClips = new[] { Prefabs.Clip("slide") };
                piece.validMoveSound = go.AddComponent<AudioSource>();
                piece.invalidMoveSound = go.AddComponent<AudioSource>();
            });
            // The UI object stays inactive while its fields are filled. Unity defers Awake and
            // OnEnable on inactive objects, so UIScript only starts up at SetActive(true), with
            // every reference already set.
            var go = new GameObject("UI");
            go.SetActive(false);
            ui = go.AddComponent<UIScript>();
            ui.gameController = board;
            board.uiScript = ui;
            ui.timerText = Make<TextMeshProUGUI>("Timer");
            ui.moveCount = Make<TextMeshProUGUI>("Moves");
            // Size index 0, 1 and 2 maps to 3, 4 and 5 rows, so Start(1) yields the 4-row board
            // the first test checks.
            ui.boardSizeArray = new[] { 3, 4, 5 };
            ui.sizeToggles = new[] { Make<Toggle>("3x3"), Make<Toggle>("4x4"), Make<Toggle>("5x5") };
            // Picture index 1 is the square 240 by 240 texture. Cut four across, it gives the
            // 60-wide sprites the first test expects.
            ui.boardPicArray = new[] { new Texture2D(300, 200), new Texture2D(240, 240) };
            ui.noHelpToggle = Make<Toggle>("No Help");
            ui.overlayPicToggle = Make<Toggle>("Overlay");
            ui.sidePicToggle = Make<Toggle>("Side");
            // Setting isOn fires onValueChanged, which this listener routes to OverlayPicToggle.
            ui.overlayPicToggle.onValueChanged.AddListener(_ => ui.OverlayPicToggle());
            ui.winScreen = new GameObject("Win Screen");
            ui.menuScreen = new GameObject("Menu");
            ui.resetModal = Make<ConfirmModal>("Reset Modal");
            ui.resetModal.gameObject.SetActive(false);
            ui.overlayPicture = Make<SpriteRenderer>("Overlay Picture");
            ui.sidePicture = Make<SpriteRenderer>("Side Picture");
            win = ui.winScript = Make<TileSliderWinScript>("Win");
            foreach (string text in new[] { "headerText", "bestMovesText", "bestTimeText", "newMovesText", "newTimeText" })
                Set(win, text, Make<TextMeshProUGUI>(text));
            go.SetActive(true);
            Engine.RunFrames(1);
        }

        /// <summary>
        /// Sorted by pieceNumber, so an index names the same piece whatever order the hierarchy
        /// returns.
        /// </summary>
        BoardPiece[] Pieces => board.GetComponentsInChildren<BoardPiece>().OrderBy(p => p.pieceNumber).ToArray();

        /// <summary>A click on a cell of the board, as the mouse gives it.</summary>
        void Click(BoardPiece piece)
        {
            // Turns the piece's world position into a screen point, so the board's own mouse
            // handling sees a click on that cell.
            Input.mousePosition = Camera.main.WorldToScreenPoint(piece.transform.position);
            Input.Press(KeyCode.Mouse0);
            // The button stays down for a whole frame so the press registers before the release.
            // Tick(1) then lets the slide settle before any assert.
            Engine.RunFrames(1);
            Input.Release(KeyCode.Mouse0);
            Engine.Tick(1);
        }

        void Start(int sizeIndex = 0, int shuffle = 150)
        {
            // Set before GameStart so the shuffle uses it. The default of 150 mixes the board,
            // while 1 leaves it one slide from solved.
            board.shuffleMoves = shuffle;
            ui.SetBoardSize(sizeIndex);
            ui.GameStart();
            Engine.Tick(1);
        }

        /// <summary>
        /// The gap piece has no tile and is skipped. Every other piece must hold the tile that
        /// carries its own number.
        /// </summary>
        bool Solved => Pieces.All(p => p.currentTile == null || p.currentTile.tileNumber == p.pieceNumber);

        [Fact]
        public void StartsAShuffledBoardOfTheChosenSizePictureAndHelp()
        {
            ui.SetPuzzlePic(1);
            ui.overlayPicToggle.isOn = true;
            Start(1);

            // Starting is expected to save the size, the picture and the help choice, with the
            // overlay option stored as 1.
            Assert.Equal(1, PlayerPrefs.GetInt("TileBoardSizeIndex"));
            Assert.Equal(1, PlayerPrefs.GetInt("TileBoardPicIndex"));
            Assert.Equal(1, PlayerPrefs.GetInt("TileHelpOptionsIndex"));
            Assert.Equal(4, Controller.numberOfRows);
            // A 4 by 4 board has 16 pieces, and the count of 15 leaves out the gap.
            Assert.Equal(15, board.CheckPieceCount());
            Assert.Equal(16, Pieces.Length);
            Assert.False(Solved);
            // Unity's Vector3 == compares within a small tolerance, so the check goes through
            // Assert.True rather than an exact Assert.Equal.
            Assert.All(Pieces.Where(p => p.currentTile != null), p => Assert.True(p.transform.position == p.currentTile.transform.position));
            Assert.Equal(60, board.GetComponentInChildren<SpriteRenderer>().sprite.rect.width);
            Assert.False(ui.menuScreen.activeSelf);
            Assert.Equal("0", ui.moveCount.text);
        }

        [Fact]
        public void ATileNextToTheGapSlidesCountsAMoveAndStartsTheTimerAndOthersShake()
        {
            Start();
            BoardPiece gap = Controller.emptyPiece;
            // A distance under 1.1 × scaledBoardSize selects a neighbour that shares an edge with
            // the gap. A diagonal neighbour lies about 1.41 times as far away.
            BoardPiece next = Pieces.First(p => (p.transform.position - gap.transform.position).magnitude < Controller.scaledBoardSize * 1.1f && p != gap);
            Tile tile = next.currentTile;

            Click(next);

            Assert.Same(tile, gap.currentTile);
            Assert.True(gap.transform.position == tile.transform.position);
            Assert.Same(next, Controller.emptyPiece);
            Assert.Equal("1", ui.moveCount.text);
            Assert.True(board.firstMoveMade);
            Assert.True(ui.time > 0);

            // This piece differs from the new gap in both x and y, so it shares no row or column
            // with it. Clicking it must not slide, must not count a move and must not shift its
            // tile.
            BoardPiece away = Pieces.First(p => p.transform.position.x != next.transform.position.x && p.transform.position.y != next.transform.position.y);
            Vector3 at = away.currentTile.transform.position;
            Click(away);
            Assert.Equal("1", ui.moveCount.text);
            Assert.True(at == away.currentTile.transform.position);
            Assert.True(away.invalidMoveSound.isPlaying);
        }

        [Fact]
        public void TheLastSlideWinsAndKeepsTheBestMovesAndTimeForTheSize()
        {
            // A stored best of 9 for size 3 must give way to the 1-move win.
            PlayerPrefs.SetInt("TileBestMoves3", 9);
            Start(0, 1);
            // With a single shuffle move, sliding piece 8 is expected to solve the board. Tick(3)
            // lets the win sequence run.
            Click(Pieces[8]);
            Engine.Tick(3);

            Assert.True(Solved);
            Assert.True(ui.winScreen.activeSelf);
            Assert.Contains(Events, e => e.name == "VictoryAnimationTriggered");
            Assert.Equal(1, PlayerPrefs.GetInt("TileBestMoves3"));
            Assert.Equal(ui.time, PlayerPrefs.GetFloat("TileBestTime3"));
            Assert.Equal("Best Moves: 1", win.bestMovesText.text);
            // The timer must stop once the game is won, so a further second leaves ui.time
            // unchanged.
            float time = ui.time;
            Engine.Tick(1);
            Assert.Equal(time, ui.time);
        }

        [Fact]
        public void TheHintShowsThePictureAndTheSolverPutsEveryTileInPlace()
        {
            Start();
            ui.ActivateOverlayPicture();
            // The overlay should be mostly opaque 1.5 s into the hint and fully faded by 3.5 s.
            Engine.Tick(1.5f);
            Assert.True(ui.overlayPicture.color.a > 0.8f);
            Engine.Tick(2);
            Assert.Equal(0, ui.overlayPicture.color.a);

            // A board solved by the solver is expected to leave the overlay shown without raising
            // the win screen.
            board.StartAISolver();
            Engine.Tick(8);
            Assert.True(Solved);
            Assert.All(Pieces.Where(p => p.currentTile != null), p => Assert.True(p.transform.position == p.currentTile.transform.position));
            Assert.True(ui.overlayPicture.color.a >= 0.9f);
            Assert.False(ui.winScreen.activeSelf);
        }

        [Fact]
        public void OnboardingShowsTheSavedSizeAndAskBeforeRestartingAtAnother()
        {
            var onboarding = new GameObject("Onboarding");
            // Kept inactive while being wired, like the UI object, so the rule starts up with all
            // its references set.
            onboarding.SetActive(false);
            var rule = onboarding.AddComponent<TileSliderStepRule>();
            rule.OnboardingManager = onboarding.AddComponent<OnboardingManager>();
            rule.UIScript = ui;
            rule.PuzzleSelectionScreen = Make<TileSliderPuzzleSelectionScreen>("Selection");
            rule.PuzzleSelectionScreen.OnShow = new UnityEngine.Events.UnityEvent();
            rule.PuzzleSelectionScreen.OnHide = new UnityEngine.Events.UnityEvent();
            rule.sizeToggles = ui.sizeToggles;
            Start(1);

            // Step 4 is expected to reflect the saved size, index 1 from Start(1), on the toggles.
            rule.ApplySpecialStepRule(4);
            Assert.Equal(new[] { false, true, false }, ui.sizeToggles.Select(t => t.isOn));

            rule.PuzzleSelectionScreen.Hide();
            rule.PrepareOnboarding();
            // Choosing another size while a game runs must go through the reset modal before the
            // board restarts.
            rule.SetBoardSize(2);
            rule.CloseOnboarding();
            Assert.True(ui.resetModal.gameObject.activeSelf);
            ui.resetModal.onConfirm();
            Engine.Tick(1);
            // Confirming restarts at index 2, which gives 5 rows, 25 pieces and 24 counted without
            // the gap.
            Assert.Equal(5, Controller.numberOfRows);
            Assert.Equal(24, board.CheckPieceCount());
        }
    }
}
