/*
 * Tests the puzzle template: picking a type, dragging pieces onto slots, the end popup with times,
 * and replay, reset, restart and exit. The constructor registers a "PuzzleTemplate" scene and
 * opens it, so every test starts with the type picker shown. That scene holds a game state machine
 * with one DTO per state, a UI manager, the picker, the end popup, the timers and three confirm
 * modals. Type builds board prefabs in which each piece pairs with exactly one slot. Pick clicks a
 * picker button, and Drag and Place feed pointer input one frame per step. The fields keep the
 * built objects so tests can read them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using Templates.Games.Puzzle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Puzzle = Templates.Games.Puzzle;

namespace Program.Tests
{
    public class PuzzleTemplateTests : AppTest
    {
        /// <summary>
        /// Best times are saved under this key plus "_" plus the type name, such as
        /// "PuzzleBest_Train".
        /// </summary>
        const string PrefKey = "PuzzleBest";
        Puzzle.UIManager ui;
        Puzzle.TimersView timers;
        GameTypeSelectPopup picker;
        GameEndPopup end;
        ConfirmModal resetModal, exitModal, restartModal;
        /// <summary>
        /// boards is the container the playable state builds each board into.
        /// </summary>
        Transform boards;

        public PuzzleTemplateTests()
        {
            // The build callback assigns the fields, and it runs only when Open loads the scene at
            // the end of the constructor.
            Scene("PuzzleTemplate", () =>
            {
                var canvas = Make<Canvas>("Canvas");
                boards = Make<RectTransform>("Boards", canvas);
                var onboarding = Make<OnboardingManager>("Onboarding");
                // Onboarding starts disabled, and the first test checks that entering play enables
                // it.
                onboarding.enabled = false;
                Set(onboarding, "OnboardingCanvas", new GameObject("Onboarding Canvas"));
                Set(onboarding, "PlayerPrefsFirstRunFlag", "PUZZLE_ONBOARDING");

                var types = ScriptableObject.CreateInstance<GameTypeAssetsSO>();
                // The picker lists the types in this order, so Pick(0) means Train with 2 pieces
                // and Pick(1) means Tree with 3.
                types.GameTypesAssets = new List<GameTypeAssetsDTO> { Type("Train", 2), Type("Tree", 3) };
                // The picker creates one of these buttons per type, and Pick reaches each button's
                // _button and _text fields.
                types.GameTypeSelectBtnPrefab = Engine.MakePrefab("Type Button", go =>
                {
                    var btn = go.AddComponent<GameTypeSelectBtn>();
                    Set(btn, "_button", go.AddComponent<Button>());
                    Set(btn, "_text", Make<TextMeshProUGUI>("Label", btn));
                }).GetComponent<GameTypeSelectBtn>();

                var machine = Make<Puzzle.GameStateMachine>("Game");
                // Each state gets its own DTO: the select state needs the types, and the playable
                // state needs the board container and the onboarding manager.
                Set(machine, "_gameSelectStateDTO", new GameSelectStateDTO { GameTypeAssetsSO = types });
                Set(machine, "_gamePlayableStateDTO", new PlayableStateDTO { BoardContainer = boards, OnboardingManager = onboarding });
                Set(machine, "_gameEndStateDTO", new EndGameStateDTO());

                ui = Make<Puzzle.UIManager>("UI", canvas);
                Set(ui, "_gamePrefKey", PrefKey);
                Set(ui, "_gameSelectPopup", picker = Make<GameTypeSelectPopup>("Picker", canvas));
                Set(picker, "_gameTypesContainer", Make<RectTransform>("Types", picker));
                // The picker is built inactive, yet the first test finds it active, so starting
                // the game is what shows it.
                picker.gameObject.SetActive(false);
                end = Make<GameEndPopup>("End", canvas);
                // The animation DTO field is declared on GameEndPopup's base type and its type is
                // not named here, so reflection finds the type and Activator creates it, with true
                // allowing a non-public constructor.
                var anim = Activator.CreateInstance(typeof(GameEndPopup).BaseType.GetField("_gameEndAnimationDTO", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType, true);
                Set(anim, "CanvasGroup", Make<CanvasGroup>("Body", end));
                Set(anim, "WinParticles", new List<games_particleSequencer>());
                Set(end, "_gameEndAnimationDTO", anim);
                Set(end, "_timeTxt", Make<TextMeshProUGUI>("Times", end));
                end.gameObject.SetActive(false);
                Set(ui, "_gameEndPopup", end);
                // These are plain objects the UI manager toggles per state; in play, for example,
                // the hint button is shown and the menu back button is hidden.
                foreach (string part in new[] { "_resetButton", "_hintButton", "_backButtonMenu", "_backButtonGame", "_gameUI" })
                    Set(ui, part, Make<RectTransform>(part, canvas).gameObject);
                Set(ui, "_timersView", timers = Make<Puzzle.TimersView>("Timers", canvas));
                Set(timers, "_currentTimeTxt", Make<TextMeshProUGUI>("Time", timers));
                // Modal builds each confirm modal inactive, so only the matching Show call opens
                // it.
                Set(ui, "_resetModal", resetModal = Modal("Reset", canvas));
                Set(ui, "_exitModal", exitModal = Modal("Exit", canvas));
                Set(ui, "_restartModal", restartModal = Modal("Restart", canvas));
            });
            Open("PuzzleTemplate");
        }

        /// <summary>A puzzle type whose board holds the given number of pieces, each with its own slot.</summary>
        static GameTypeAssetsDTO Type(string name, int pieces)
        {
            var board = Engine.MakePrefab(name + " Board", go =>
            {
                var manager = go.AddComponent<Puzzle.BoardManager>();
                var slots = Make<RectTransform>("Slots", manager);
                var container = Make<RectTransform>("Pieces", manager);
                Set(manager, "_hintImage", Make<Image>("Hint", manager).gameObject);
                Set(manager, "_boardSlotsContainer", slots);
                Set(manager, "_puzzlePiecesContainer", container);
                // Pieces are scattered within x -600 to -400 and y -300 to 300 in local
                // coordinates, which the first test checks for x.
                Set(manager, "_randomXRange", new Vector2(-600, -400));
                Set(manager, "_randomYRange", new Vector2(-300, 300));
                for (int i = 0; i < pieces; i++)
                {
                    var slot = Make<Puzzle.BoardSlotController>("Slot " + i, slots);
                    // Slot i sits at x = 200 * i, giving Train slots at 0 and 200, and piece i
                    // lists only slot i as its pair.
                    slot.transform.localPosition = new Vector3(200 * i, 0, 0);
                    Make<PuzzlePieceController>("Piece " + i, container).BoardSlotPairs = new List<Puzzle.BoardSlotController> { slot };
                }
            });
            return new GameTypeAssetsDTO { GameName = name, BoardPrefab = board.GetComponent<Puzzle.BoardManager>() };
        }

        static ConfirmModal Modal(string name, Component parent)
        {
            var modal = Make<ConfirmModal>(name, parent);
            modal.gameObject.SetActive(false);
            return modal;
        }

        /// <summary>
        /// Both properties search the scene on every read, so they follow a rebuilt board, and
        /// Board is null once no board is left.
        /// </summary>
        static Puzzle.BoardManager Board => UnityEngine.Object.FindObjectOfType<Puzzle.BoardManager>();
        static PuzzlePieceController[] Pieces => UnityEngine.Object.FindObjectsOfType<PuzzlePieceController>();

        void Pick(int type)
        {
            // The index is the button's position among the picker's children, in type order.
            Click(Get<Button>(picker.GetComponentsInChildren<GameTypeSelectBtn>()[type], "_button"));
            Engine.RunFrames(1);
        }

        /// <summary>Presses on the piece, moves the pointer to the point and lets go.</summary>
        static void Drag(PuzzlePieceController piece, Vector3 to)
        {
            // The pointer starts at the piece and moves to the target one frame after the press,
            // so the piece follows it; the handlers get null event data.
            Input.mousePosition = piece.transform.position;
            piece.OnPointerDown(null);
            Engine.RunFrames(1);
            Input.mousePosition = to;
            Engine.RunFrames(1);
            piece.OnPointerUp(null);
            Engine.RunFrames(1);
        }

        /// <summary>
        /// Place always drops a piece exactly on its own paired slot.
        /// </summary>
        static void Place(PuzzlePieceController piece) => Drag(piece, piece.BoardSlotPairs[0].transform.position);

        [Fact]
        public void PickingATypeBuildsItsBoardWithThePiecesScattered()
        {
            Assert.True(picker.gameObject.activeSelf);
            Assert.Equal(new[] { "Train", "Tree" }, picker.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
            Pick(1);
            Assert.False(picker.gameObject.activeSelf);
            Assert.Equal("Tree Board(Clone)", Board.name);
            Assert.Equal(3, Pieces.Length);
            Assert.All(Pieces, p => Assert.InRange(p.transform.localPosition.x, -600, -400));
            Assert.True(Get<GameObject>(ui, "_hintButton").activeSelf);
            Assert.False(Get<GameObject>(ui, "_backButtonMenu").activeSelf);
            Assert.True(Get<PlayableStateDTO>(UnityEngine.Object.FindObjectOfType<Puzzle.GameStateMachine>(), "_gamePlayableStateDTO").OnboardingManager.enabled);
        }

        [Fact]
        public void ADropNearItsSlotSnapsAndAFarOneOrAnotherPiecesSlotDoesNot()
        {
            Pick(0);
            var pieces = Pieces;
            var slot0 = pieces[0].BoardSlotPairs[0];
            // A drop 100 units right of the slot does not snap, while one at (50, 30), about 58
            // units away, does. The snap distance therefore lies between those two values.
            Drag(pieces[0], slot0.transform.position + new Vector3(100, 0, 0));
            Assert.False(pieces[0].IsOnFinalPosition);
            // Piece 1 is dropped right on slot 0, but that slot is not in its pair list, so it
            // does not snap.
            Drag(pieces[1], slot0.transform.position);
            Assert.False(pieces[1].IsOnFinalPosition);

            Drag(pieces[0], slot0.transform.position + new Vector3(50, 30, 0));
            Assert.True(pieces[0].IsOnFinalPosition);
            Assert.Same(pieces[0], slot0.GetAssignedPuzzlePiece);
            Assert.Equal(slot0.transform.position, pieces[0].transform.position);
            // Once a piece has snapped, pressing it and moving the pointer no longer moves it.
            pieces[0].OnPointerDown(null);
            Input.mousePosition = Vector3.zero;
            Engine.RunFrames(1);
            Assert.Equal(slot0.transform.position, pieces[0].transform.position);
        }

        [Fact]
        public void AllPlacedEndsWithTheTimesAndPlayAgainKeepsTheType()
        {
            Pick(0);
            var pieces = Pieces;
            Place(pieces[0]);
            // 2.05 seconds pass between the two placements, so the run time is 2 seconds, saved
            // under "PuzzleBest_Train" and shown as "00:02".
            Engine.Tick(2.05f);
            Place(pieces[1]);

            Assert.True(end.gameObject.activeSelf);
            Assert.Equal(2, PlayerPrefs.GetInt(PrefKey + "_Train"));
            Assert.Equal("Time: 00:02  |  Best Time: 00:02", Get<TextMeshProUGUI>(end, "_timeTxt").text);
            // One more second after the end leaves CurrentTime at "00:02", so the timer stops when
            // the puzzle is done.
            Engine.Tick(1f);
            Assert.Equal("00:02", timers.CurrentTime);

            // Play again skips the picker and rebuilds the board of the same type.
            end.OnPlayAgainClicked();
            Engine.RunFrames(2);
            Assert.False(picker.gameObject.activeSelf);
            Assert.Equal("Train Board(Clone)", Board.name);
        }

        [Fact]
        public void SelectPuzzleAndDoneDiscardTheType()
        {
            Pick(0);
            foreach (var piece in Pieces) Place(piece);
            // Select puzzle goes back to the picker and removes the board.
            end.OnSelectPuzzleClicked();
            Engine.RunFrames(2);
            Assert.True(picker.gameObject.activeSelf);
            Assert.Null(Board);

            Pick(0);
            foreach (var piece in Pieces) Place(piece);
            // Done clears the selected type and goes to Homebase.
            end.OnDonePlayingClicked();
            Assert.False(Puzzle.GameStateMachine.IsSelectedGameType());
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void HintTogglesTheImage()
        {
            Pick(0);
            // The hint image starts active, and each ShowHint call flips it.
            var hint = Get<GameObject>(Board, "_hintImage");
            Assert.True(hint.activeSelf);
            ui.ShowHint();
            Assert.False(hint.activeSelf);
            ui.ShowHint();
            Assert.True(hint.activeSelf);
        }

        [Fact]
        public void ResetAndRestartReplayTheTypeAndExitGoesBackToThePicker()
        {
            Pick(1);
            ui.ShowResetConfirmModal();
            // Confirming the reset rebuilds the same type with every piece off its slot again.
            resetModal.onConfirm();
            Engine.RunFrames(2);
            Assert.Equal("Tree Board(Clone)", Board.name);
            Assert.All(Pieces, p => Assert.False(p.IsOnFinalPosition));

            ui.ShowRestartModal();
            // Declining the restart leaves the board as it is; only confirming rebuilds it.
            restartModal.onDecline();
            ui.ShowRestartModal();
            restartModal.onConfirm();
            Engine.RunFrames(2);
            Assert.Equal("Tree Board(Clone)", Board.name);

            ui.ShowExitModal();
            exitModal.onConfirm();
            Engine.RunFrames(2);
            Assert.True(picker.gameObject.activeSelf);
            Assert.Null(Board);
        }

        [Fact]
        public void TheSoundManagerPlaysTheClipNamedInTheEvent()
        {
            // source is assigned inside the Build callback so the test can check it afterwards.
            AudioSource source = null;
            Engine.Build(() =>
            {
                var sounds = Make<SoundManager>("Sounds");
                source = sounds.gameObject.AddComponent<AudioSource>();
                var sfx = sounds.gameObject.AddComponent<PlaySfx>();
                sfx.source = source;
                // playOnAwake is off, so only a dispatched event starts playback.
                sfx.playOnAwake = false;
                Set(sounds, "_sfxPlayer", sfx);
                Set(sounds, "_audioSource", source);
                Set(sounds, "_audioClips", new List<SoundManager.AudioClipDTO> { new SoundManager.AudioClipDTO { ClipName = "snap", Clip = Prefabs.Clip("snap") } });
            });
            // A name with no matching entry leaves the clip null, and "snap" matches the single
            // entry and plays it.
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.PlaySoundClip, "missing");
            Assert.Null(source.clip);
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.PlaySoundClip, "snap");
            Assert.Equal("snap", source.clip.name);
            Assert.True(source.isPlaying);
        }
    }
}
