/*
 * Builds the MemoryLights scene in code and plays it by clicking the four light buttons. The
 * GameController gets text fields, audio clips, four lights, a start button and start panel, and a
 * selection panel whose CanvasGroup shows the menu state. The UI manager and high-score popup show
 * results. Begin picks a mode and presses start, and WaitForTurn runs the engine until a GameState
 * is reached. Repeat clicks back the whole sequence held in game.Moves, while PressWrong presses a
 * light other than the first expected one. The constructor listens for VictoryAnimationTriggered
 * so the tests can check it fired.
 */
using System.Linq;
using Advent.Core;
using MemoryLights;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MemoryLightsTests : AppTest
    {
        GameController game;
        SelectionPanel selection;
        MemoryLights_UIManager ui;
        HighScorePopup popup;

        public MemoryLightsTests()
        {
            Scene("MemoryLights", () =>
            {
                game = Make<GameController>("Game");
                var text = game.gameObject.AddComponent<TextController>();
                foreach (string t in new[] { "MovesText", "TotalMovesText", "ModeText", "TimeText", "TurnText", "WinPanelTitleText", "WinPanelBodyText" })
                    Set(text, t, Make<TextMeshProUGUI>(t, game));
                text.Timer = Make<Transform>("Timer", game);
                var audio = game.gameObject.AddComponent<AudioController>();
                audio.ButtonAudio = Enumerable.Range(0, 4).Select(i => Prefabs.Clip("light" + i)).ToArray();
                audio.WrongChoiceAudio = Prefabs.Clip("wrong");
                audio.roundOverAudio = Prefabs.Clip("roundOver");
                audio.playAgainAudio = Prefabs.Clip("playAgain");
                for (int i = 0; i < 4; i++)
                {
                    game.Buttons[i] = Make<ButtonController>("Light " + i);
                    game.Buttons[i].gameObject.AddComponent<Image>();
                    game.Buttons[i].gameObject.AddComponent<Button>();
                }
                game.StartButton = Fader("Start");
                game.StartPanel = Fader("Start Panel");
                selection = Make<SelectionPanel>("Panel", Make<Canvas>("Menu"));
                selection.group = selection.gameObject.AddComponent<CanvasGroup>();
                selection.controller = game;
                selection.ExitConfirm = Make<ConfirmModal>("Back");
                game.selection = selection;
                ui = Make<MemoryLights_UIManager>("UI");
                ui.GameController = game;
                ui.WinModal = Make<RectTransform>("Win").gameObject;
                ui.VictoryScreen = Make<RectTransform>("Victory").gameObject;
                ui.WinModalScoreText = Make<TextMeshProUGUI>("Score");
                ui.WinModalHighScoreText = Make<TextMeshProUGUI>("High Score");
                popup = Make<HighScorePopup>("High Score Popup");
                Set(popup, "highScorePopup", Make<RectTransform>("Slide", popup));
            });
            Listen("VictoryAnimationTriggered");
        }

        static ButtonFade Fader(string name)
        {
            var fade = Make<ButtonFade>(name);
            fade.gameObject.AddComponent<Image>();
            fade.gameObject.AddComponent<CanvasGroup>();
            fade.button = fade.gameObject.AddComponent<Button>();
            return fade;
        }

        /// <summary>
        /// The mode is chosen first because start is pressed straight after.
        /// </summary>
        void Begin(System.Action select)
        {
            select();
            Click(game.StartButton.button);
        }

        void WaitForTurn(GameState state) => Assert.True(Engine.RunUntil(() => game.State == state));

        void Repeat()
        {
            WaitForTurn(GameState.PlayerTurn);
            // ToList takes a copy, so if Moves grows while the clicks run, the loop cannot fail.
            foreach (int move in game.Moves.ToList()) Click(Get<Button>(game.Buttons[move], "btn"));
        }

        /// <summary>
        /// Adding one modulo 4 always picks a different light from the first expected one. For
        /// example, expected 3 gives light 0.
        /// </summary>
        void PressWrong() => Click(Get<Button>(game.Buttons[(game.Moves[0] + 1) % 4], "btn"));

        [Fact]
        public void ThePlayerRepeatsTheComputersGrowingSequenceAndAMistakeEndsWithTheBestScoreAndWinModal()
        {
            Assert.True(PlayGame("MemoryLights"));
            Begin(selection.SelectClassic);
            // Starting a game hides the selection panel by setting its alpha to 0.
            Assert.Equal(0f, selection.group.alpha);
            Repeat();
            WaitForTurn(GameState.ComputerTurn);
            Repeat();
            Assert.Equal(2, game.Moves.Count);
            Assert.Equal("02", game.GetComponent<TextController>().MovesText.text);
            WaitForTurn(GameState.PlayerTurn);
            // A mistake after two repeated rounds ends Classic with a score of 2. That score is
            // saved as the Classic best and shown in the win modal.
            PressWrong();

            Assert.Equal(2f, PlayerPrefs.GetFloat(GameController.BestTimeKey_Classic));
            Assert.True(ui.WinModal.activeSelf);
            Assert.True(ui.VictoryScreen.activeSelf);
            Assert.Equal("2", ui.WinModalScoreText.text);
            Assert.Contains(Events, e => e.name == "VictoryAnimationTriggered");
            Assert.Contains("wrong", SfxPlayed);
            Assert.Equal("CONGRATULATIONS!", game.GetComponent<TextController>().WinPanelTitleText.text);

            ui.OnPlayAgain();
            Assert.False(ui.WinModal.activeSelf);
            Assert.Equal(GameState.Startup, game.State);
            Assert.Contains("playAgain", SfxPlayed);
        }

        [Fact]
        public void TimedRunsOutMemoryReplaysOnlyTheNewestLightAndEachModeKeepsItsOwnBest()
        {
            Open("MemoryLights");
            Begin(selection.SelectTimed);
            WaitForTurn(GameState.PlayerTurn);
            // In Timed mode, waiting 10.5 seconds without pressing a light ends the game. Only the
            // Timed best key is written.
            Engine.Tick(10.5f);
            Assert.Equal(GameState.End, game.State);
            Assert.True(PlayerPrefs.HasKey(GameController.BestTimeKey_Timed));
            Assert.False(PlayerPrefs.HasKey(GameController.BestTimeKey_Classic));

            Engine.Tick(3f);
            Begin(selection.SelectMemory);
            Repeat();
            int plays = SfxPlayed.Count;
            WaitForTurn(GameState.PlayerTurn);
            Assert.Equal(2, game.Moves.Count);
            // After the first round in Memory mode, Moves holds two lights, yet only one more
            // sound plays, the newest light.
            Assert.Equal(plays + 1, SfxPlayed.Count);
            Assert.Equal("Memory", game.GetComponent<TextController>().ModeText.text);
        }

        [Fact]
        public void InMultiThePlayersTakeTurnsAddingALight()
        {
            Open("MemoryLights");
            Begin(selection.SelectMulti);
            // In Multi, player one adds a light, and player two repeats it and then adds their
            // own. The sequence becomes 2, 1, and player one pressing 3 instead of 2 ends the
            // game.
            Assert.Equal(GameState.PlayerOne, game.State);
            Click(Get<Button>(game.Buttons[2], "btn"));
            Assert.Equal(GameState.PlayerTwo, game.State);
            Assert.Equal("Player 2", game.GetComponent<TextController>().TurnText.text);
            Click(Get<Button>(game.Buttons[2], "btn"));
            Click(Get<Button>(game.Buttons[1], "btn"));
            Assert.Equal(GameState.PlayerOne, game.State);
            Assert.Equal(new[] { 2, 1 }, game.Moves);
            Click(Get<Button>(game.Buttons[3], "btn"));
            Assert.Equal(GameState.End, game.State);
        }

        [Fact]
        public void BeatingAStoredBestSlidesInTheHighScorePopupOnce()
        {
            Open("MemoryLights");
            // The stored Classic best of 1 is beaten once two rounds are repeated.
            PlayerPrefs.SetFloat(GameController.BestTimeKey_Classic, 1f);
            var slide = Get<RectTransform>(popup, "highScorePopup");
            float hidden = slide.anchoredPosition.x;
            Begin(selection.SelectClassic);
            Repeat();
            WaitForTurn(GameState.ComputerTurn);
            Repeat();
            Engine.Tick(1f);
            // One second later the popup has slid to x 0, and two seconds after that it is back at
            // its starting x.
            Assert.Equal(0f, slide.anchoredPosition.x, 3);
            Engine.Tick(2f);
            Assert.Equal(hidden, slide.anchoredPosition.x, 3);
            Assert.True(game.HighScoreShown);
        }

        [Fact]
        public void GoingBackToTheMenuAsksToConfirm()
        {
            Open("MemoryLights");
            Begin(selection.SelectClassic);
            game.BackButton();
            selection.ExitConfirm.onConfirm();
            // Confirming the exit brings the menu back, visible and interactable.
            Assert.Equal(1f, selection.group.alpha);
            Assert.True(selection.group.interactable);
        }

        [Fact]
        public void ANewGameAfterGoingBackShowsTheStartButtonAndJudgesTheModesOwnBest()
        {
            // The Classic best of 5 is stored first. Memory is started and left twice, the second
            // time only 0.2 seconds in, and is then selected without pressing start.
            PlayerPrefs.SetFloat(GameController.BestTimeKey_Classic, 5f);
            Open("MemoryLights");
            Begin(selection.SelectMemory);
            WaitForTurn(GameState.PlayerTurn);
            game.BackButton();
            selection.ExitConfirm.onConfirm();
            Begin(selection.SelectMemory);
            Engine.Tick(0.2f);
            game.BackButton();
            selection.ExitConfirm.onConfirm();
            selection.SelectMemory();
            Engine.Tick(1f);
            // After a second the start button is fully visible at normal scale, and the move delay
            // is back to StartDelay.
            Assert.Equal(1f, game.StartButton.canvasGroup.alpha);
            Assert.Equal(Vector3.one, game.StartButton.transform.localScale);
            Assert.Equal(game.StartDelay, game.currentMoveDelay);
            Click(game.StartButton.button);
            Repeat();
            WaitForTurn(GameState.PlayerTurn);
            PressWrong();
            // One repeated round in Memory mode still reaches the victory screen, even though the
            // Classic best of 5 is stored.
            Assert.True(ui.VictoryScreen.activeSelf);
        }
    }
}
