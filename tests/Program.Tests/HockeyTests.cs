/*
 * Plays the hockey shootout through a simulated mouse and engine ticks. The constructor registers
 * a "HockeyShootout" scene with a puck that shoots on drag, a goal trigger wired to the puck, and
 * a goalie in a crease. It also adds a game controller with its displays and end modal, a
 * mode-select modal, onboarding, named sound clips and a Woodstock animator, and it listens for
 * the victory event. Shoot presses, drags down and releases over three frames. The tests cover an
 * arcade goal, a blocked shot and an expired time trial, a drag too short to shoot, return
 * navigation and onboarding's start-button label.
 */
using System.Collections.Generic;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Program.Tests
{
    public class HockeyTests : AppTest
    {
        HockeyShootoutGameController game;
        HockeyGameModeSelectModal modes;
        HockeyDragAndShoot puck;
        HockeyGoalie goalie;
        OnboardingManager onboarding;

        public HockeyTests()
        {
            Scene("HockeyShootout", () =>
            {
                MainCamera();
                Make<EventSystem>("EventSystem");
                puck = Make<HockeyDragAndShoot>("Puck");
                puck.tag = "Player";
                puck.rb = puck.gameObject.AddComponent<Rigidbody>();
                // The puck needs a collider to touch the goal trigger and the goalie's collider.
                puck.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 1);
                puck.puckSprite = Make<SpriteRenderer>("Sprite", puck);
                puck.goalText = Make<RectTransform>("Goal!").gameObject;
                puck.missText = Make<RectTransform>("Miss!").gameObject;
                puck.startPosition = Make<Transform>("Start");
                puck.startPosition.position = new Vector3(0, -3, 0);
                puck.puckTrail = Make<TrailRenderer>("Trail", puck).gameObject;
                puck.tl = Make<LineRenderer>("Line").gameObject.AddComponent<TrajectoryLine>();
                // With these settings a 100-pixel drag shoots and a 10-pixel drag does not, as the
                // tests show.
                puck.minMaxPower = new Vector2(0.1f, 1f);
                puck.power = 2000f;
                puck.maxDrag = 0.5f;
                puck.minDrag = 0.2f;
                var goal = Make<HockeyGoalHitBox>("Goal");
                var box = goal.gameObject.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(3, 1, 1);
                // The goal sits at y 4, straight above the puck's start at y -3, so a shot
                // straight up crosses it.
                goal.transform.position = new Vector3(0, 4, 0);
                goal.onGoal = new UnityEngine.Events.UnityEvent();
                // The goal event calls the puck's GoalMade by method name, in the same way as a
                // listener set in the inspector.
                goal.onGoal.AddPersistentListener(puck, "GoalMade");
                goalie = Make<HockeyGoalie>("Goalie", Make<Transform>("Crease"));
                // A crease at x 6 keeps the goalie clear of a straight shot. The time-trial test
                // moves it into the path to make a block.
                goalie.transform.parent.position = new Vector3(6, 3, 0);
                goalie.direction = Vector3.right;
                goalie.gameObject.AddComponent<BoxCollider>();

                game = Make<HockeyShootoutGameController>("Game");
                game.puck = puck;
                game.goalie = goalie;
                // One arcade shot ends the arcade game, which gives the "1 of 1" shot count.
                game.arcadeMaxShots = 1;
                game.shotsTakenOpponentThreshold = 100;
                game.timerOpponenetThreshold = -1;
                game.modeSelectMenu = Make<RectTransform>("Modes").gameObject;
                game.topRightUI = Make<RectTransform>("Top Right").gameObject;
                // These display fields are set by name through Set.
                foreach (string display in new[] { "timeDisplay", "goalsDisplay", "shotsDisplay" }) Set(game, display, Make<RectTransform>(display).gameObject);
                game.timeRemainingText = Make<TextMeshProUGUI>("Time");
                game.goalsMadeText = Make<TextMeshProUGUI>("Goals");
                game.shotsTakenText = Make<TextMeshProUGUI>("Shots");
                Set(game, "sceneNav", game.gameObject.AddComponent<SceneNavigationComponent>());
                game.gameEndModal = Make<HockeyGameEndModal>("End");
                // The end modal and the mode modal are linked back to the controller, and they
                // reach it through that field.
                Set(game.gameEndModal, "gameController", game);
                game.gameEndModal.modal = Make<RectTransform>("End Modal").gameObject;
                game.gameEndModal.titleText = Make<TextMeshProUGUI>("Title");
                game.gameEndModal.tryAgainText = Make<TextMeshProUGUI>("Try Again");
                game.gameEndModal.gameSummaryText = Make<TextMeshProUGUI>("Summary");
                game.gameEndModal.scoreText = Make<TextMeshProUGUI>("Score");
                modes = Make<HockeyGameModeSelectModal>("Mode Modal");
                Set(modes, "gameController", game);

                onboarding = Make<OnboardingManager>("Onboarding");
                // An empty step list and a first-run flag key give onboarding the minimum it
                // needs.
                Set(onboarding, "OnboardingSteps", new List<OnboardingStep>());
                Set(onboarding, "OnboardingCanvas", Make<Canvas>("Onboarding Canvas").gameObject);
                Set(onboarding, "PlayerPrefsFirstRunFlag", "HockeyOnboarding");
                game.onboarding = onboarding;
                var sounds = Make<HockeySoundController>("Sounds");
                // Each clip is named, so SfxPlayed lists "shoot", "goal", "blocked" and "finished"
                // in the order they play.
                Set(sounds, "puckShootSfx", new List<AudioClip> { Prefabs.Clip("shoot") });
                Set(sounds, "goalScoredSfx", new List<AudioClip> { Prefabs.Clip("goal") });
                Set(sounds, "shotBlockedSfx", Prefabs.Clip("blocked"));
                Set(sounds, "gameFinishedDefault", Prefabs.Clip("finished"));
                Make<Animator>("Woodstock").gameObject.AddComponent<WoodstockAnimationController>();
            });
            // Every VictoryAnimationTriggered event is recorded in Events for later assertions.
            Listen("VictoryAnimationTriggered");
        }

        /// <summary>
        /// Presses at (640, 300), moves dragPixels straight down and releases, with one frame per
        /// step. The trajectory line has two points while dragging.
        /// </summary>
        void Shoot(float dragPixels)
        {
            Input.mousePosition = new Vector3(640, 300, 0);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.mousePosition = new Vector3(640, 300 - dragPixels, 0);
            Engine.Frame();
            Assert.Equal(2, puck.tl.lr.positionCount);
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
        }

        [Fact]
        public void ArcadeShotIntoTheGoalScoresAndTheEndModalShowsTheResultWithTheVictoryEvent()
        {
            // This test starts through PlayGame and waits on the mode menu before choosing
            // shootout mode.
            Assert.True(PlayGame("HockeyShootout"));
            Assert.True(game.modeSelectMenu.activeSelf);
            modes.OnShootoutToggleSelected();
            modes.OnPlayGameClicked();
            // 1.1 s passes before the shot; in time trial the same wait leaves the clock at
            // "0:29".
            Engine.Tick(1.1f);
            Shoot(100);
            Engine.Tick(1f);
            // One second after the shot the puck has scored: goal text, goals shown as 1, and a
            // "Goal" trigger on Woodstock's animator.
            Assert.True(puck.goalText.activeSelf);
            Assert.Equal("1", game.goalsMadeText.text);
            Assert.Contains("Goal", Object.FindObjectOfType<WoodstockAnimationController>().GetComponent<Animator>().Triggers);
            // After 1.5 s more the puck is back at its start. The single arcade shot has ended the
            // game, so the end modal shows the win and the victory event has fired.
            Engine.Tick(1.5f);
            Assert.Equal("1 of 1", game.shotsTakenText.text);
            Assert.Equal(new Vector3(0, -3, 0), puck.transform.position);
            Assert.True(game.gameEndModal.modal.activeSelf);
            Assert.Equal("Great shooting!", game.gameEndModal.titleText.text);
            Assert.Equal("You scored 1 out of 1!", game.gameEndModal.gameSummaryText.text);
            Assert.Contains(Events, e => e.name == "VictoryAnimationTriggered");
            Assert.Equal(new[] { "shoot", "goal", "finished" }, SfxPlayed);
        }

        [Fact]
        public void TheGoalieBlocksAShotAndATimeTrialEndsAfterThirtySecondsWithTheHighScore()
        {
            Open("HockeyShootout");
            Engine.Tick(1f);
            // High score 3 is stored before play, so a final score of 0 keeps it.
            PlayerPrefs.SetInt(HockeyShootoutGameController.HockeyTimeTrialHighscoreKey, 3);
            modes.OnTimeTrialToggleSelected();
            modes.OnPlayGameClicked();
            // The crease is moved to (0, 1, 0), between the puck and the goal. Amplitude 0 keeps
            // the goalie still, so the shot is blocked.
            goalie.transform.parent.position = new Vector3(0, 1, 0);
            goalie.amplitude = 0f;
            Engine.Tick(1.1f);
            Assert.Equal("0:29", game.timeRemainingText.text);
            Shoot(100);
            Engine.Tick(1f);
            Assert.True(puck.missText.activeSelf);
            Assert.Equal("0", game.goalsMadeText.text);
            Assert.Contains("blocked", SfxPlayed);
            // 30 s of ticks runs out the time trial, and the end modal reports the score against
            // the stored high score.
            Engine.Tick(30f);
            Assert.Equal("Score: 0 \nHigh Score: 3", game.gameEndModal.scoreText.text);
            Assert.Equal("Nice try!", game.gameEndModal.titleText.text);
        }

        [Fact]
        public void AShortDragDoesNotShootAndTheGoalieOnlyMovesWhilePlaying()
        {
            Open("HockeyShootout");
            Engine.Tick(1f);
            modes.OnPlayGameClicked();
            Engine.Tick(1.1f);
            // A 10-pixel drag leaves the puck still. A fresh press without movement leaves the
            // trajectory line empty.
            Shoot(10);
            Assert.Equal(Vector3.zero, puck.rb.linearVelocity);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Assert.Equal(0, puck.tl.lr.positionCount);
            Input.Release(KeyCode.Mouse0);
            Engine.Tick(0.5f);
            // The goalie moves while the game is playing. The first Return goes back to the mode
            // menu and pauses it; the second leaves for Homebase.
            Assert.NotEqual(0f, goalie.transform.localPosition.x);
            game.OnReturnButtonClicked();
            Assert.True(game.modeSelectMenu.activeSelf);
            Assert.True(goalie.pauseMovement);
            game.OnReturnButtonClicked();
            Assert.True(ArriveAt("Homebase"));
        }

        [Fact]
        public void OnboardingRelabelsTheStartButtonOnceAGameIsUnderWay()
        {
            Open("HockeyShootout");
            Engine.Tick(1f);
            // The rule is added after the scene opens. Before play its start text is empty; once a
            // game is under way it reads "Play Game" and the click sound uses the "letsPlay" clip.
            var rule = onboarding.gameObject.AddComponent<HockeyStepRule>();
            rule.hockeyController = game;
            rule.startButtonText = Make<TextMeshProUGUI>("Start");
            rule.onClickSound = Make<OnClickSound>("Click");
            rule.letsPlaySfx = Prefabs.Clip("letsPlay");
            rule.PrepareOnboarding();
            Assert.Equal("", rule.startButtonText.text);
            modes.OnPlayGameClicked();
            rule.PrepareOnboarding();
            Assert.Equal("Play Game", rule.startButtonText.text);
            Assert.Equal("letsPlay", rule.onClickSound.m_Clip.name);
        }
    }
}
