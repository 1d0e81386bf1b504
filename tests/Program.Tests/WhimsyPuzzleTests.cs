/*
 * Builds the puzzle template scene. It has a picker of two puzzles, Tree and Star, each dealt from
 * its own two-slot board prefab, plus the UI manager, end popup, timers view and sound component.
 * It then checks picking, snapping, finishing, best times, modals and sounds. The setup reruns on
 * each scene load and refills the fields, so after a reload the tests read the new objects. A test
 * starts a game through Pick, which clicks a picker button, and solves it by dragging each piece
 * onto its slot. Best times are saved under the UI's pref key joined to the puzzle name, as in
 * Puzzle_Tree.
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
using Xunit;
using PuzzleOnDestroy = Templates.Whimsy.Games.Puzzle.OnDestroyEvent;
using PuzzleSound = Templates.Whimsy.Games.Puzzle.SoundEffect;
using PuzzleSounds = Templates.Whimsy.Games.Puzzle.SoundEffectsComponent;

namespace Program.Tests
{
    /// <summary>The puzzle template's scene: a picker of two two-piece puzzles, its UI, timers and sounds.
    /// From Templates.Whimsy.Games the end popup's SoundEffectsComponent is the global one.</summary>
    public class WhimsyPuzzleTests : AppTest
    {
        /// <summary>
        /// The scene name the setup is registered under and reopened by.
        /// </summary>
        const string Puzzle = "WhimsyPuzzleTemplate";
        GameStateMachine machine;
        UIManager ui;
        GameTypeSelectPopup picker;
        GameEndPopup end;
        TimersView timers;
        SoundEffectsComponent sounds;
        Transform boards;

        public WhimsyPuzzleTests()
        {
            Scene(Puzzle, () =>
            {
                var assets = ScriptableObject.CreateInstance<GameTypeAssetsSO>();
                // The picker's button prefab: one button is made per puzzle, with the puzzle name
                // written into _text.
                assets.GameTypeSelectBtnPrefab = Engine.MakePrefab("Puzzle Button", go =>
                {
                    var button = go.AddComponent<GameTypeSelectBtn>();
                    Set(button, "_button", go.AddComponent<Button>());
                    Set(button, "_text", Make<TextMeshProUGUI>("Name", button));
                }).GetComponent<GameTypeSelectBtn>();
                // Each puzzle gets its own board prefab, and the list order gives the picker
                // order, Tree then Star.
                assets.GameTypesAssets = new[] { "Tree", "Star" }.Select(n => new GameTypeAssetsDTO { GameName = n, BoardPrefab = Board() }).ToList();
                boards = Make<RectTransform>("Boards").transform;
                machine = Make<GameStateMachine>("Game");
                Set(machine, "_gameSelectStateDTO", new GameSelectStateDTO { GameTypeAssetsSO = assets });
                Set(machine, "_gamePlayableStateDTO", new PlayableStateDTO { BoardContainer = boards, OnboardingManager = Onboarding() });
                ui = Make<UIManager>("UI");
                // The exit, restart and reset modals start hidden; tests call their onConfirm and
                // onDecline directly.
                foreach (string modal in new[] { "_exitModal", "_restartModal", "_resetModal" }) Set(ui, modal, Hidden<ConfirmModal>(modal));
                Set(ui, "_gameSelectPopup", picker = Hidden<GameTypeSelectPopup>("Picker"));
                Set(picker, "_gameTypesContainer", Make<RectTransform>("Buttons", picker));
                Set(ui, "_gameEndPopup", end = Engine.Build(() => Hidden<GameEndPopup>("End")));
                Set(end, "_timeTxt", Make<TextMeshProUGUI>("Times", end));
                // The end popup's fade settings: its alpha runs on this CanvasGroup and it plays
                // the Win effect, both of which the end test checks.
                var fade = Get<object>(end, "_gameEndAnimationDTO");
                Set(fade, "CanvasGroup", end.gameObject.AddComponent<CanvasGroup>());
                Set(fade, "SoundEffect", SoundEffect.Win);
                // These UI parts only need to exist so they can be switched on and off; _gameUI is
                // the one the tests check.
                foreach (string part in new[] { "_resetButton", "_hintButton", "_backButtonMenu", "_backButtonGame", "_gameUI" }) Set(ui, part, new GameObject(part));
                Set(ui, "_gameOptionsPopup", Hidden<RectTransform>("Options").gameObject);
                Set(ui, "_timersView", timers = Make<TimersView>("Timers"));
                Set(timers, "_bestTimeTxt", Make<TextMeshProUGUI>("Best", timers));
                Set(timers, "_currentTimeTxt", Make<TextMeshProUGUI>("Current", timers));
                // The prefix for best-time keys, as in Puzzle_Tree for the Tree puzzle.
                Set(ui, "_gamePrefKey", "Puzzle");
                sounds = Make<SoundEffectsComponent>("SoundEffects");
                Set(sounds, "source", sounds.gameObject.AddComponent<AudioSource>());
                // Eleven clips, each named by casting its index to SoundEffect, so the sound
                // checks compare clip names such as Win, Hint and Undo.
                Set(sounds, "clips", Enumerable.Range(0, 11).Select(i => Prefabs.Clip(((SoundEffect)i).ToString())).ToArray());
            });
            Open(Puzzle);
        }

        /// <summary>A board of two slots 100 apart, each with its piece; pieces are dealt 300 to 600 away.</summary>
        static BoardManager Board() => Engine.MakePrefab("Board", go =>
        {
            var board = go.AddComponent<BoardManager>();
            var slots = Make<RectTransform>("Slots", board);
            var pieces = Make<RectTransform>("Pieces", board);
            Set(board, "_hintImage", Make<Image>("Hint", board).gameObject);
            Set(board, "_boardSlotsContainer", slots.transform);
            Set(board, "_puzzlePiecesContainer", pieces.transform);
            // With x and y offsets of 300 to 600, every dealt piece starts well away from the
            // slots at 0 and 100.
            Set(board, "_randomXRange", new Vector2(300, 600));
            Set(board, "_randomYRange", new Vector2(300, 600));
            for (int i = 0; i < 2; i++)
            {
                var slot = Make<BoardSlotController>("Slot " + i, slots);
                slot.transform.localPosition = new Vector3(i * 100, 0, 0);
                // Each piece pairs only with its own slot; this board has no joints.
                Make<PuzzlePieceController>("Piece " + i, pieces).BoardSlotPairs = new List<BoardSlotController> { slot };
            }
        }).GetComponent<BoardManager>();

        /// <summary>
        /// An onboarding manager with a bare canvas, disabled so that its own updates do not run;
        /// the whimsical puzzle tests reuse it.
        /// </summary>
        public static OnboardingManager Onboarding()
        {
            var onboarding = Make<OnboardingManager>("Onboarding");
            Set(onboarding, "OnboardingCanvas", new GameObject("Onboarding Canvas"));
            onboarding.enabled = false;
            return onboarding;
        }

        /// <summary>
        /// Makes a component on a new object and deactivates it, for panels and modals that the
        /// tests expect to appear later.
        /// </summary>
        public static T Hidden<T>(string name) where T : Component
        {
            var c = Make<T>(name);
            c.gameObject.SetActive(false);
            return c;
        }

        /// <summary>Presses on the piece, moves the pointer to the target for a frame and lets go.</summary>
        public static void Drag(Templates.Whimsy.Games.Puzzle.PuzzlePieceController piece, Vector3 to)
        {
            var e = new PointerEventData(EventSystem.current);
            // The pointer starts on the piece, so each drop lands exactly on the target, as the
            // position checks assume.
            Input.mousePosition = piece.transform.position;
            piece.OnPointerDown(e);
            Input.mousePosition = to;
            Engine.RunFrames(1);
            piece.OnPointerUp(e);
        }

        /// <summary>
        /// Searches the shared board container, inactive objects included.
        /// </summary>
        T Find<T>(string name) where T : Component => boards.GetComponentsInChildren<T>(true).First(c => c.name == name);
        PuzzlePieceController Piece(int i) => Find<PuzzlePieceController>("Piece " + i);
        BoardSlotController Slot(int i) => Find<BoardSlotController>("Slot " + i);
        /// <summary>
        /// The buttons currently under the picker; this is empty once a puzzle is picked.
        /// </summary>
        GameTypeSelectBtn[] Choices => picker.GetComponentsInChildren<GameTypeSelectBtn>();

        void Pick(int i)
        {
            // Clicks the i-th button's private Button, then runs one frame for the board to be
            // dealt.
            Click(Get<Button>(Choices[i], "_button"));
            Engine.RunFrames(1);
        }

        void Solve()
        {
            // Drops each piece straight on its own slot, then lets one frame pass for the finish.
            for (int i = 0; i < 2; i++) Drag(Piece(i), Slot(i).transform.position);
            Engine.RunFrames(1);
        }

        [Fact]
        public void PickingAPuzzleDealsItsBoardWithThePiecesScattered()
        {
            // The picker is the first thing shown, with the game UI hidden.
            Assert.True(picker.gameObject.activeSelf);
            Assert.Equal(new[] { "Tree", "Star" }, Choices.Select(b => Get<TextMeshProUGUI>(b, "_text").text));
            Assert.False(Get<GameObject>(ui, "_gameUI").activeSelf);

            Pick(1);

            Assert.False(picker.gameObject.activeSelf);
            Assert.Empty(Choices);
            Assert.True(Get<GameObject>(ui, "_gameUI").activeSelf);
            // Unity names an instantiated prefab with a (Clone) suffix, so this child is the dealt
            // board.
            Assert.Equal("Board(Clone)", boards.GetChild(0).name);
            // The static selection stays set while a puzzle is in play; going home clears it.
            Assert.True(GameStateMachine.IsSelectedGameType());
            for (int i = 0; i < 2; i++)
            {
                // The x offsets come from the 300 to 600 range.
                Assert.InRange(Piece(i).transform.localPosition.x, 300, 600);
                Assert.False(Piece(i).IsOnFinalPosition);
            }
        }

        [Fact]
        public void ADroppedPieceSnapsToItsOwnSlotOnlyWhenClose()
        {
            Pick(0);
            // Piece 0 dropped on slot 1, 100 away, stays unplaced because only its own slot
            // counts.
            Drag(Piece(0), Slot(1).transform.position);
            Assert.False(Piece(0).IsOnFinalPosition);

            // An offset of (50, 40), about 64 units, still snaps and moves the piece exactly onto
            // the slot.
            Drag(Piece(0), Slot(0).transform.position + new Vector3(50, 40, 0));

            Assert.True(Piece(0).IsOnFinalPosition);
            Assert.Equal(Slot(0).transform.position, Piece(0).transform.position);
            Assert.Same(Slot(0).transform, Piece(0).transform.parent);
            Assert.False(Slot(0).IsFree);
            Assert.False(end.gameObject.activeSelf);
        }

        [Fact]
        public void PlacingEveryPieceShowsTheEndPopupWithTimeAndBestTime()
        {
            // A saved best of 5 s shows as 00:05 as soon as the puzzle is picked.
            PlayerPrefs.SetInt("Puzzle_Tree", 5);
            Pick(0);
            Assert.Equal("00:05", Get<TextMeshProUGUI>(timers, "_bestTimeTxt").text);
            Drag(Piece(0), Slot(0).transform.position);
            // Three seconds of play show as 00:03 in the running timer.
            Engine.Tick(3f);
            Assert.Equal("00:03", Get<TextMeshProUGUI>(timers, "_currentTimeTxt").text);

            Drag(Piece(1), Slot(1).transform.position);

            Assert.True(end.gameObject.activeSelf);
            // The 3 s solve beats 5 s, so both halves read 00:03 and the saved value becomes 3;
            // the text keeps its leading space.
            Assert.Equal(" Best Time: 00:03 | Time: 00:03", Get<TextMeshProUGUI>(end, "_timeTxt").text);
            Assert.Equal(3, PlayerPrefs.GetInt("Puzzle_Tree"));
            // Only the end popup's Win effect plays on the shared source.
            Assert.Equal("Win", Get<AudioSource>(sounds, "source").OneShots.Single().name);
            var fade = end.GetComponent<CanvasGroup>();
            // The popup fades from alpha 0 to 1 in about 2 s.
            Assert.Equal(0f, fade.alpha);
            Engine.Tick(2.1f);
            Assert.Equal(1f, fade.alpha);
        }

        [Fact]
        public void ASlowerSolveKeepsTheBestTime()
        {
            // A saved best of 2 s is below the 3 s solve, so both the text and the saved value
            // keep 2.
            PlayerPrefs.SetInt("Puzzle_Tree", 2);
            Pick(0);
            Drag(Piece(0), Slot(0).transform.position);
            Engine.Tick(3f);
            Drag(Piece(1), Slot(1).transform.position);
            Assert.Equal(" Best Time: 00:02 | Time: 00:03", Get<TextMeshProUGUI>(end, "_timeTxt").text);
            Assert.Equal(2, PlayerPrefs.GetInt("Puzzle_Tree"));
        }

        [Fact]
        public void EndPopupPlaysAgainPicksAnotherPuzzleOrGoesHome()
        {
            Pick(1);
            Solve();
            // Play again deals the same puzzle anew without the picker, leaving one board rather
            // than two.
            end.OnPlayAgainClicked();
            Engine.RunFrames(2);
            Assert.False(picker.gameObject.activeSelf);
            Assert.Equal(1, boards.childCount);

            Solve();
            // Select puzzle brings back the picker with its two buttons rebuilt, not added to.
            end.OnSelectPuzzleClicked();
            Engine.RunFrames(2);
            Assert.True(picker.gameObject.activeSelf);
            Assert.Equal(2, Choices.Length);

            Pick(0);
            Solve();
            // Done playing goes to Homebase and clears the static selection.
            end.OnDonePlayingClicked();
            Assert.True(ArriveAt("Homebase"));
            Assert.False(GameStateMachine.IsSelectedGameType());
        }

        [Fact]
        public void RestartAndResetReplayThePuzzleWhileExitReturnsToThePicker()
        {
            Pick(0);
            // Restart and reset are checked the same way: each opens its own modal, which is
            // declined and then confirmed.
            foreach (var (open, modal) in new (System.Action, string)[] { (() => ui.ShowRestartModal(), "_restartModal"), (() => ui.ShowResetConfirmModal(), "_resetModal") })
            {
                // Kept for comparison: a decline keeps this UIManager, while a confirm reloads the
                // scene and the setup assigns a new one.
                var before = ui;
                open();
                Get<ConfirmModal>(ui, modal).onDecline();
                Engine.RunFrames(2);
                Assert.Same(before, ui);
                open();
                Get<ConfirmModal>(ui, modal).onConfirm();
                Engine.RunFrames(2);
                Assert.NotSame(before, ui);
                // After the reload the same puzzle is replayed directly, with the picker hidden
                // and one board.
                Assert.False(picker.gameObject.activeSelf);
                Assert.Equal(1, boards.childCount);
            }

            // Exiting instead returns to the picker and removes the board.
            ui.ShowExitModal();
            Get<ConfirmModal>(ui, "_exitModal").onConfirm();
            Engine.RunFrames(2);
            Assert.True(picker.gameObject.activeSelf);
            Assert.Equal(0, boards.childCount);
        }

        [Fact]
        public void OptionsButtonOpensAndClosesTheOptionsPopup()
        {
            Pick(0);
            var options = Get<GameObject>(ui, "_gameOptionsPopup");
            // ShowOptions toggles the popup, so a second call hides it.
            ui.ShowOptions();
            Assert.True(options.activeSelf);
            ui.ShowOptions();
            Assert.False(options.activeSelf);
        }

        [Fact]
        public void InterruptableEffectsCutTheirOwnSoundAndOneShotsWaitUnlessOverlapping()
        {
            // Registers the AudioEvent prefab with an OnDestroyEvent used to count live events,
            // then reloads the domain and the scene so that static sound state starts fresh.
            Engine.RegisterResource("Prefabs/AudioEvent", Engine.MakePrefab("AudioEvent", go => { go.AddComponent<AudioSource>(); go.AddComponent<PuzzleOnDestroy>(); }));
            Engine.ReloadDomain(App);
            Open(Puzzle);
            // A second sound component on the same object, sharing the first one's source and
            // clips.
            var effects = sounds.gameObject.AddComponent<PuzzleSounds>();
            Set(effects, "source", Get<AudioSource>(sounds, "source"));
            Set(effects, "clips", Get<AudioClip[]>(sounds, "clips"));
            Engine.RunFrames(1);
            // Counts live AudioEvent instances by their OnDestroyEvent marker.
            int Playing() => Object.FindObjectsOfType<PuzzleOnDestroy>().Length;

            PuzzleSounds.PlayEffectInterruptable(PuzzleSound.Hint);
            Engine.RunFrames(1);
            // Repeating an interruptible effect leaves one event alive and one recorded Hint on
            // AudioEvent's shared source, and that event ends within 1.1 s.
            PuzzleSounds.PlayEffectInterruptable(PuzzleSound.Hint);
            Engine.RunFrames(1);
            Assert.Equal(1, Playing());
            Assert.Equal("Hint", AudioEvent.audioSource.OneShots.Single().name);
            Engine.Tick(1.1f);
            Assert.Equal(0, Playing());

            var clip = Prefabs.Clip("Deal");
            // A second PlayOneShot of the same clip adds no event, while overlap: true adds one.
            AudioEvent.PlayOneShot(clip);
            AudioEvent.PlayOneShot(clip);
            Assert.Equal(1, Playing());
            AudioEvent.PlayOneShot(clip, overlap: true);
            Assert.Equal(2, Playing());
            // PlayEffect goes straight to the component's source, where Undo is the only one-shot
            // recorded.
            PuzzleSounds.PlayEffect(PuzzleSound.Undo);
            Assert.Equal("Undo", Get<AudioSource>(sounds, "source").OneShots.Single().name);
        }
    }
}
