/*
 * Builds the marble solitaire scene in code and plays it through board slots. Build creates a
 * canvas with timer texts and a GameStateMachine, whose DTOs name the mode pref key, the default
 * Normal board, the Normal and Diamond board prefabs and the best time key. It also creates a
 * UIManager with the mode popups, the won and lost popups and three confirm modals, plus sound
 * components whose AudioSource records the last clip played. Press, Jump and Keep act on slots of
 * the active board found by Board, and Marbles counts the occupied slots. Each test opens the
 * scene, sometimes after setting prefs, and checks counts, slots, saved prefs, popups and the
 * scene reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using MarbleSolitaireGame;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Marble = MarbleSolitaireGame;

namespace Program.Tests
{
    public class MarbleSolitaireTests : AppTest
    {
        /// <summary>
        /// ModeKey stores the chosen board name, such as "Diamond". The best time is stored under
        /// TimeKey plus the mode, so the key is MarbleBestTime_Normal for the normal board.
        /// </summary>
        const string ModeKey = "MarbleGameMode", TimeKey = "MarbleBestTime";
        Marble.UIManager ui;
        Marble.TimersView timers;
        GameModeSelectPopup modePopup, onboardingPopup;
        GameWonPopup won;
        GameLostPopup lost;
        ConfirmModal modeModal, exitModal, restartModal;
        AudioSource clips;

        public MarbleSolitaireTests()
        {
            Scene("MarbleSolitaire", Build);
        }

        void Build()
        {
            Make<Camera>("Main Camera").tag = "MainCamera";
            var canvas = Make<Canvas>("Canvas");
            var boards = Make<RectTransform>("Boards", canvas);
            timers = Make<Marble.TimersView>("Timers", canvas);
            Set(timers, "_currentTimeTxt", Make<TextMeshProUGUI>("Time", timers));
            Set(timers, "_bestTimeTxt", Make<TextMeshProUGUI>("Best", timers));

            var machine = Make<Marble.GameStateMachine>("Game");
            // The select state picks which prefab to build under Boards from the pref at ModeKey,
            // falling back to the Normal board.
            Set(machine, "_gameSelectStateDTO", new GameSelectStateDTO
            {
                GameModeKey = ModeKey, DefaultBoardType = BoardType.Normal, BoardParent = boards,
                BoardPrefabs = new List<BaseBoardManager> { BoardPrefab(BoardType.Normal), BoardPrefab(BoardType.Diamond) },
            });
            Set(machine, "_gamePlayableStateDTO", new PlayableStateDTO { TimerView = timers, GameTimerKey = TimeKey });
            Set(machine, "_gameEndStateDTO", new Marble.EndGameStateDTO());

            ui = Make<Marble.UIManager>("UI", canvas);
            Set(ui, "_gameSelectPopup", modePopup = ModePopup("Mode Popup", canvas));
            Set(ui, "_gameSelectPopupOnboarding", onboardingPopup = ModePopup("Onboarding Mode Popup", canvas));
            Set(ui, "_gameWonPopup", won = Popup<GameWonPopup>("Won", canvas));
            Set(won, "_timersView", timers);
            Set(won, "_timeTxt", Make<TextMeshProUGUI>("Time", won));
            Set(ui, "_gameLostPopup", lost = Popup<GameLostPopup>("Lost", canvas));
            Set(ui, "_changeGameModeModal", modeModal = Modal("Mode Modal", canvas));
            Set(ui, "_exitModal", exitModal = Modal("Exit Modal", canvas));
            Set(ui, "_restartModal", restartModal = Modal("Restart Modal", canvas));

            var sounds = Make<Templates.Games.Puzzle.SoundManager>("Sounds");
            clips = sounds.gameObject.AddComponent<AudioSource>();
            var sfx = sounds.gameObject.AddComponent<PlaySfx>();
            sfx.source = clips;
            sfx.playOnAwake = false;
            Set(sounds, "_sfxPlayer", sfx);
            Set(sounds, "_audioSource", clips);
            // These names are the clips the sound manager can play. The tests compare
            // clips.clip.name with them to see which sound played last.
            Set(sounds, "_audioClips", new[] { "game_win", "game_lose", "marble_click0", "marble_click1", "marble_click2" }
                .Select(n => new Templates.Games.Puzzle.SoundManager.AudioClipDTO { ClipName = n, Clip = Prefabs.Clip(n) }).ToList());
            var effects = Make<SoundEffectsComponent>("SoundEffects");
            Set(effects, "source", effects.gameObject.AddComponent<AudioSource>());
            Set(effects, "clips", Enum.GetNames(typeof(SoundEffect)).Select(Prefabs.Clip).ToArray());
            Set(effects, "moveCardClips", new AudioClip[0]);
            Make<MarbleDragResetter>("Drag Resetter");
        }

        /// <summary>
        /// Each call makes its own slot and marble prefabs and wires them, with two child
        /// containers, into a board prefab of the given type.
        /// </summary>
        static BaseBoardManager BoardPrefab(BoardType type)
        {
            var slot = Engine.MakePrefab("Slot", go => { go.AddComponent<RectTransform>(); go.AddComponent<BoardSlotController>(); });
            var marble = Engine.MakePrefab("Marble", go =>
            {
                go.AddComponent<RectTransform>();
                Set(go.AddComponent<MarbleController>(), "_image", Make<Image>("Image", go.transform));
            });
            return Engine.MakePrefab(type + " Board", go =>
            {
                go.AddComponent<RectTransform>();
                var board = go.AddComponent<BaseBoardManager>();
                Set(board, "_boardType", type);
                Set(board, "_slotPrefab", slot.GetComponent<BoardSlotController>());
                Set(board, "_marblePrefab", marble.GetComponent<MarbleController>());
                Set(board, "_slotsContainer", Make<RectTransform>("Slots", board));
                Set(board, "_marblesContainer", Make<RectTransform>("Marbles", board));
            }).GetComponent<BaseBoardManager>();
        }

        static T Popup<T>(string name, Component parent) where T : Component
        {
            var popup = Make<T>(name, parent);
            // The won and lost popups keep their animation settings in a nonpublic field of their
            // base class. Its type is created through a nonpublic constructor, and CanvasGroup is
            // pointed at a Body child.
            var field = typeof(T).BaseType.GetField("_gameEndAnimationDTO", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var anim = Activator.CreateInstance(field.FieldType, true);
            Set(anim, "CanvasGroup", Make<CanvasGroup>("Body", popup));
            // WinParticles is given an empty list only when the DTO type has that field, so the
            // same helper serves both popup types.
            if (anim.GetType().GetField("WinParticles") is var particles && particles != null) particles.SetValue(anim, new List<games_particleSequencer>());
            field.SetValue(popup, anim);
            popup.gameObject.SetActive(false);
            return popup;
        }

        static GameModeSelectPopup ModePopup(string name, Component parent)
        {
            var popup = Make<GameModeSelectPopup>(name, parent);
            Set(popup, "_normalToggle", Make<Toggle>("Normal", popup));
            Set(popup, "_diamondToggle", Make<Toggle>("Diamond", popup));
            popup.gameObject.SetActive(false);
            return popup;
        }

        static ConfirmModal Modal(string name, Component parent)
        {
            var modal = Make<ConfirmModal>(name, parent);
            modal.gameObject.SetActive(false);
            return modal;
        }

        /// <summary>
        /// Finds whichever board is active, so after a restart or a mode change it returns the new
        /// board.
        /// </summary>
        static BaseBoardManager Board => UnityEngine.Object.FindObjectOfType<BaseBoardManager>();

        /// <summary>
        /// Returns null when the coordinates have no slot on the board.
        /// </summary>
        static BoardSlotController Slot(int x, int y) => Board.TryGetBoardSlot(new BoardCoords(x, y), out var slot) ? slot : null;

        /// <summary>
        /// A pointer down on the first slot picks a marble, and a pointer down on a second slot
        /// drops it there. The frame between lets the press be processed.
        /// </summary>
        static void Press(int x, int y)
        {
            Slot(x, y).OnPointerDown(null);
            Engine.RunFrames(1);
        }

        static void Jump(int fromX, int fromY, int toX, int toY)
        {
            Press(fromX, fromY);
            Press(toX, toY);
        }

        /// <summary>Leaves marbles only on the given holes, as a game played that far would.</summary>
        static void Keep(params (int x, int y)[] holes)
        {
            // Walks the full 7 by 7 grid and empties every slot not listed. Slots that can never
            // hold a marble, such as (0, 0), are emptied too.
            for (int y = 0; y < 7; y++)
                for (int x = 0; x < 7; x++)
                    if (!holes.Contains((x, y))) Slot(x, y).AssignMarble(null);
        }

        static int Marbles => Board.GetBoardStatus.GetBusySlotsCount;

        [Fact]
        public void AMarbleJumpsOverANeighbourIntoAFreeHoleAndCapturesIt()
        {
            Open("MarbleSolitaire");
            Assert.Equal(BoardType.Normal, Board.BoardType);
            // The Normal board starts with 32 marbles and only the centre hole (3, 3) free.
            Assert.Equal(32, Marbles);
            Assert.True(Slot(3, 3).IsFree);
            Assert.False(Slot(0, 0).CanAssignMarble);

            var jumped = Slot(3, 2).GetAssignedMarble;
            // Moving (3, 1) to (3, 3) jumps over (3, 2). That captures one marble and leaves both
            // starting holes free.
            Jump(3, 1, 3, 3);
            Assert.Equal(31, Marbles);
            Assert.True(Slot(3, 1).IsFree && Slot(3, 2).IsFree);
            Engine.Tick(0.5f);
            Assert.Equal(Slot(3, 3).transform.position, Slot(3, 3).GetAssignedMarble.transform.position);
            // After half a second the captured marble has moved to an anchored position of (0,
            // -415).
            Assert.Equal(-415f, ((RectTransform)jumped.transform).anchoredPosition.y, 3);
            Assert.Equal(0f, ((RectTransform)jumped.transform).anchoredPosition.x, 3);
            // Only the first 12 characters are compared, since any of marble_click0 to
            // marble_click2 may play.
            Assert.Equal("marble_click", clips.clip.name.Substring(0, 12));

            // (3, 2) was emptied by the first jump, so (5, 2) can jump over (4, 2) into it.
            Jump(5, 2, 3, 2);
            Assert.Equal(30, Marbles);
            Assert.True(Slot(4, 2).IsFree);
        }

        [Fact]
        public void IllegalDropsFailAndTheMarbleGoesBack()
        {
            Open("MarbleSolitaire");
            var marble = Slot(3, 4).GetAssignedMarble;
            // These drops are all rejected. (3, 4) to (3, 3) is one step with nothing jumped, (3,
            // 5) is occupied, (2, 2) to (3, 3) is diagonal, and (0, 3) is three holes away. The
            // count stays at 32 and the first marble moves back to its hole.
            Jump(3, 4, 3, 3);
            Jump(3, 4, 3, 5);
            Jump(2, 2, 3, 3);
            Jump(5, 1, 3, 3);
            Jump(0, 3, 3, 3);
            Assert.Equal(32, Marbles);
            Assert.Same(marble, Slot(3, 4).GetAssignedMarble);
            Engine.Tick(0.5f);
            Assert.Equal(Slot(3, 4).transform.position, marble.transform.position);
        }

        [Fact]
        public void UndoPutsTheJumpedMarbleBackAndTheMoverOnItsHole()
        {
            Open("MarbleSolitaire");
            var mover = Slot(3, 1).GetAssignedMarble;
            var jumped = Slot(3, 2).GetAssignedMarble;
            Jump(3, 1, 3, 3);
            ui.UndoButtonPressed();
            Assert.Equal(32, Marbles);
            Assert.Same(mover, Slot(3, 1).GetAssignedMarble);
            Assert.Same(jumped, Slot(3, 2).GetAssignedMarble);
            // The restored marble's first child has its rotation reset to identity.
            Assert.Equal(Quaternion.identity, jumped.transform.GetChild(0).localRotation);
            Assert.True(Slot(3, 3).IsFree);
            Engine.Tick(0.5f);
            Assert.Equal(Slot(3, 1).transform.position, mover.transform.position);
            // With no move left to undo, a second undo changes nothing.
            ui.UndoButtonPressed();
            Assert.Equal(32, Marbles);
        }

        [Fact]
        public void OneMarbleLeftWinsSavesTheBestTimeOfTheModeAndDoneGoesHome()
        {
            Open("MarbleSolitaire");
            // From (3, 1), (3, 2) and (3, 4), the first jump leaves marbles at (3, 3) and (3, 4).
            // The second jump, over (3, 4), leaves one marble, which wins.
            Keep((3, 1), (3, 2), (3, 4));
            Jump(3, 1, 3, 3);
            Engine.Tick(3.05f);
            Jump(3, 3, 3, 5);

            Assert.True(won.gameObject.activeSelf);
            // The 3.05 seconds between the jumps are saved as a whole 3 under the Normal key and
            // shown as 00:03 in both fields.
            Assert.Equal(3, PlayerPrefs.GetInt(TimeKey + "_Normal"));
            Assert.Equal("Best Time: 00:03 | Time: 00:03", Get<TextMeshProUGUI>(won, "_timeTxt").text);
            Assert.Equal("game_win", clips.clip.name);

            won.OnDonePlayingClicked();
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void NoLegalJumpLosesThenKeepPlayingUndoAndForfeit()
        {
            Open("MarbleSolitaire");
            // After the jump, marbles remain only at (3, 3) and (0, 2). Neither has a neighbour to
            // jump, so the game is lost.
            Keep((3, 1), (3, 2), (0, 2));
            Jump(3, 1, 3, 3);
            Assert.True(lost.gameObject.activeSelf);
            Assert.Equal("game_lose", clips.clip.name);
            Engine.Tick(2f);
            // The time shown is read after two seconds of the lost state and must change once play
            // resumes, which shows the loss had paused the timer.
            string paused = timers.CurrentTime;

            lost.OnKeepPlayingClicked();
            Assert.False(lost.gameObject.activeSelf);
            Engine.Tick(2f);
            Assert.NotEqual(paused, timers.CurrentTime);
            ui.UndoButtonPressed();
            Assert.Equal(3, Marbles);

            Jump(3, 1, 3, 3);
            lost.OnForfeitClicked();
            Assert.True(ArriveAt("HomeInterior_Art"));
        }

        [Fact]
        public void LostPlayAgainAndRestartReloadAFullBoard()
        {
            Open("MarbleSolitaire");
            Keep((3, 1), (3, 2), (0, 2));
            Jump(3, 1, 3, 3);
            // Play again, and confirming the restart modal, both deal a full board of 32 within
            // two frames.
            lost.OnPlayAgainClicked();
            Engine.RunFrames(2);
            Assert.Equal(32, Marbles);

            Jump(3, 1, 3, 3);
            ui.ShowRestartModal();
            restartModal.onConfirm();
            Engine.RunFrames(2);
            Assert.Equal(32, Marbles);
        }

        [Fact]
        public void ChangingTheModeThroughItsPopupAndConfirmLoadsTheDiamondBoard()
        {
            Open("MarbleSolitaire");
            ui.ShowGameSelectPopup();
            var normal = Get<Toggle>(modePopup, "_normalToggle");
            Assert.True(normal.isOn);
            // Choosing Diamond closes the popup and asks for confirmation. The mode pref and the
            // board change only once the modal is confirmed.
            Get<Toggle>(modePopup, "_diamondToggle").OnPointerClick(null);
            Assert.False(modePopup.gameObject.activeSelf);
            Assert.True(modeModal.gameObject.activeSelf);
            modeModal.onConfirm();
            Engine.RunFrames(2);

            Assert.Equal("Diamond", PlayerPrefs.GetString(ModeKey));
            Assert.Equal(BoardType.Diamond, Board.BoardType);
            Assert.Equal(40, Marbles);
            // The Diamond board holds 40 marbles, and (4, 2) can jump over (4, 3) into (4, 4),
            // taking the count to 39.
            Jump(4, 2, 4, 4);
            Assert.Equal(39, Marbles);
        }

        [Fact]
        public void OnboardingsModePickSendsTheChoiceStraightOn()
        {
            Scene("MarbleSolitaire", () =>
            {
                Build();
                var onboarding = Make<OnboardingManager>("Onboarding");
                var rule = onboarding.gameObject.AddComponent<MarbleSolitaireStepRule>();
                rule.gameModeSelect = onboardingPopup;
                Set(onboarding, "OnboardingSteps", new List<OnboardingStep> { Make<OnboardingStep>("Pick a mode", onboarding) });
                Set(onboarding, "OnboardingCanvas", Make<RectTransform>("Canvas", onboarding).gameObject);
                Set(onboarding, "StepRuleClass", rule);
                Set(onboarding, "PlayerPrefsFirstRunFlag", "MARBLE_ONBOARDING");
                Set(onboarding, "Overlay", new GameObject("Overlay"));
                Set(onboarding, "InvisibleOverlay", new GameObject("Invisible Overlay"));
            });
            Open("MarbleSolitaire");
            // MARBLE_ONBOARDING has not been set, so the onboarding popup opens in its first-run
            // mode.
            Assert.True(onboardingPopup.onboardingFirstRun);

            ui.SetupOnboardingGameSelect();
            onboardingPopup.Show();
            // In the onboarding popup, choosing Diamond saves the mode and loads that board with
            // no confirm modal.
            Get<Toggle>(onboardingPopup, "_diamondToggle").OnPointerClick(null);
            Engine.RunFrames(2);
            Assert.Equal("Diamond", PlayerPrefs.GetString(ModeKey));
            Assert.Equal(BoardType.Diamond, Board.BoardType);
        }

        [Fact]
        public void TheSavedModeChoosesTheBoardAndExitLeavesForTheLastHub()
        {
            // The saved Diamond mode makes the scene open with the 40-marble board, and confirming
            // exit leads to HomeInterior_Art.
            PlayerPrefs.SetString(ModeKey, "Diamond");
            Open("MarbleSolitaire");
            Assert.Equal(40, Marbles);
            ui.ShowExitModal();
            exitModal.onConfirm();
            Assert.True(ArriveAt("HomeInterior_Art"));
        }
    }
}
