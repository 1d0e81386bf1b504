/*
 * Covers the advent word-finder game. The constructor registers a WordFinder scene whose game
 * manager holds an easy level (SNOW, STAR) and a hard one (MISTLETOE), plus a sound manager with
 * two letter clips, difficulty toggles, a timer, a UI manager with its modals and an onboarding
 * rules object. Most private fields are wired by name through Set. Tests open or play the scene,
 * go through onboarding, then call game and UI methods. They check the level, timer text, sounds
 * played, saved preferences and the victory event listened for here.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.Games.WordFinder;
using Advent.UI;
using DTT.MiniGame.WordFinder;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class WordSearchTests : AppTest
    {
        AdventGameManager game;
        AdventUIManager ui;
        WordSearchStepRules rules;
        WordFinderLevel easy, hard;

        public WordSearchTests()
        {
            Scene("WordFinder", () =>
            {
                MainCamera();
                easy = ScriptableObject.CreateInstance<WordFinderLevel>();
                easy.words = new List<string> { "SNOW", "STAR" };
                hard = ScriptableObject.CreateInstance<WordFinderLevel>();
                hard.words = new List<string> { "MISTLETOE" };
                game = Make<AdventGameManager>("Game");
                Set(game, "easyLevel", easy);
                Set(game, "hardLevel", hard);
                game.sfxManager = Make<SFXManager>("SFX");
                Set(game.sfxManager, "gameManager", game);
                // With only two letter clips, successive letter sounds run l0, l1 and then repeat
                // the last one.
                Set(game.sfxManager, "letterSfxList", new List<AudioClip> { Prefabs.Clip("l0"), Prefabs.Clip("l1") });
                Set(game.sfxManager, "errorSFX", Prefabs.Clip("error"));
                Set(game.sfxManager, "foundSFX", Prefabs.Clip("found"));
                Set(game.sfxManager, "GameWon", Prefabs.Clip("won"));
                game.OnboardingEasyToggle = Make<Toggle>("Onboarding Easy");
                game.OnboardingHardToggle = Make<Toggle>("Onboarding Hard");
                game.OptionsEasyToggle = Make<Toggle>("Options Easy");
                game.OptonsHardToggle = Make<Toggle>("Options Hard");
                game.adventTimer = Make<AdventTimerUI>("Timer");
                Set(game.adventTimer, "timerText", Make<TextMeshProUGUI>("Time", game.adventTimer));

                ui = Make<AdventUIManager>("UI");
                Set(ui, "gameManager", game);
                Set(ui, "winModal", Make<RectTransform>("Win").gameObject);
                Set(ui, "timeText", Make<TextMeshProUGUI>("Win Time"));
                Set(ui, "difficultyModal", Make<RectTransform>("Difficulty").gameObject);
                // The UI manager shares the game's options toggles, so difficulty changes are seen
                // by both managers on one pair of toggles.
                Set(ui, "easyToggle", game.OptionsEasyToggle);
                Set(ui, "hardToggle", game.OptonsHardToggle);
                Set(ui, "exitConfirmModal", Make<ConfirmModal>("Exit"));
                Set(ui, "restartConfirmModal", Make<ConfirmModal>("Restart"));
                Set(ui, "wordHolder", Make<RectTransform>("Words").gameObject);
                Set(ui, "letterHolder", Make<RectTransform>("Letters").gameObject);
                rules = Make<WordSearchStepRules>("Rules");
                rules.manager = game;
            });
            // Listening is set up in the constructor so the victory test can find the event in
            // Events.
            Listen("VictoryAnimationTriggered");
        }

        /// <summary>
        /// Reads the timer label, which shows elapsed time as mm:ss.
        /// </summary>
        string Timer => Get<TextMeshProUGUI>(game.adventTimer, "timerText").text;
        /// <summary>
        /// Both play-again and difficulty changes go through this restart modal, whose onConfirm
        /// and onDecline the tests call directly.
        /// </summary>
        ConfirmModal Restart => Get<ConfirmModal>(ui, "restartConfirmModal");

        [Fact]
        public void OnboardingStartsTheFirstRunTheTimerRunsAndTheHardToggleSavesAndRestarts()
        {
            Open("WordFinder");
            rules.PrepareOnboarding();
            // Closing onboarding starts the first run on the easy level.
            rules.CloseOnboarding();
            Assert.Same(easy, game.CurrentLevel);
            // 65.5 seconds shows as 01:05, in minutes and seconds with the half second dropped.
            Engine.Tick(65.5f);
            Assert.Equal("01:05", Timer);

            // The hard onboarding toggle stores difficulty 1, switches to the hard level, turns
            // the options hard toggle on and restarts the timer at 00:00. After that, onboarding
            // no longer counts as an introduction.
            game.OnboardingHardToggle.OnPointerClick(null);
            Assert.Equal(1, PlayerPrefs.GetInt(AdventGameManager.DifficultyKey));
            Assert.Same(hard, game.CurrentLevel);
            Assert.True(game.IsHardDifficulty);
            Assert.True(game.OptonsHardToggle.isOn);
            Assert.Equal("00:00", Timer);
            rules.PrepareOnboarding();
            Assert.False(rules.IsIntroduction);
        }

        [Fact]
        public void LettersStepThroughTheirSoundsAndAWrongOrFoundWordPlaysItsSound()
        {
            Open("WordFinder");
            rules.PrepareOnboarding();
            rules.CloseOnboarding();
            // Three letters give l0, l1, l1 because the clip index stops at the last clip. The
            // wrong word SNOB plays error, and the next letter starts again at l0. SNOW, a word of
            // the level, plays found.
            game.SelectLetter();
            game.SelectLetter();
            game.SelectLetter();
            game.SubmitWord("SNOB");
            game.SelectLetter();
            game.SubmitWord("SNOW");
            Assert.Equal(new[] { "l0", "l1", "l1", "error", "l0", "found" }, SfxPlayed);
        }

        [Fact]
        public void FindingEveryWordSavesTheBestTimeShowsItAndRaisesTheVictoryEvent()
        {
            Assert.True(PlayGame("WordFinder"));
            // The stored best of 30 seconds beats this run's 125, so it stays 30. The win text
            // shows both times as mm:ss, with 125 seconds as 02:05.
            PlayerPrefs.SetFloat("WordFinder_BestTime", 30f);
            rules.PrepareOnboarding();
            rules.CloseOnboarding();
            Engine.Tick(125f);
            game.SubmitWord("SNOW");
            game.SubmitWord("STAR");
            Assert.Equal(30f, PlayerPrefs.GetFloat("WordFinder_BestTime"));
            Assert.Equal("Best Time: 00:30  |  Time: 02:05", Get<TextMeshProUGUI>(ui, "timeText").text);
            Assert.Contains(Events, e => e.name == "VictoryAnimationTriggered");
            Assert.Contains("won", SfxPlayed);
        }

        [Fact]
        public void PlayAgainDifficultyChangeAndExitAskToConfirm()
        {
            Open("WordFinder");
            game.StartGame();
            game.SubmitWord("SNOW");
            // Play again asks first; confirming hides the win modal and clears the found words.
            ui.ConfirmPlayAgain();
            Restart.onConfirm();
            Assert.False(Get<GameObject>(ui, "winModal").activeSelf);
            Assert.Empty(game.FoundWords);

            // Turning on the hard toggle asks to restart first and closes the difficulty modal.
            // Declining reopens the modal with the toggles and the level back on easy.
            game.OptonsHardToggle.isOn = true;
            Assert.False(Get<GameObject>(ui, "difficultyModal").activeSelf);
            Restart.onDecline();
            Assert.True(Get<GameObject>(ui, "difficultyModal").activeSelf);
            Assert.True(game.OptionsEasyToggle.isOn);
            Assert.False(game.OptonsHardToggle.isOn);
            Assert.Same(easy, game.CurrentLevel);

            // Confirming applies the hard level and saves difficulty 1.
            game.OptonsHardToggle.isOn = true;
            Restart.onConfirm();
            Assert.Same(hard, game.CurrentLevel);
            Assert.Equal(1, PlayerPrefs.GetInt(AdventGameManager.DifficultyKey));

            // Exit also asks first; confirming moves to the main scene.
            ui.OnExitButtonClicked();
            Get<ConfirmModal>(ui, "exitConfirmModal").onConfirm();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }
    }
}
