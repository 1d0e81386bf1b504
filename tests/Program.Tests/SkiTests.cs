/*
 * Builds the ski game scene, or its helicopter variant, in code through the AppTest scene builder,
 * then drives it with simulated key presses and engine ticks. The scene callback wires the player,
 * screens, modals, level-object pools and difficulty manager, and fills the fields the tests read.
 * Each test either goes through PlayGame or calls Hooks and then Open before touching the scene.
 * Assertions cover which screen is active, score, health, difficulty values and the
 * "SkiGameSaveData" dictionary kept in player prefs storage.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using StandIn;
using StorageInterface;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class SkiTests : AppTest
    {
        internal SkiGameController game;
        internal Player player;
        internal GameScreenController screens;
        internal GameScreen title, play;
        internal ResultsScreen results;
        internal SkiGameWinModal winModal;
        AwardModal awards;
        GameExpandUIController menu;
        PeanutsSkiGameStepRules rules;
        SkiGameOptionsModal options;
        ControlsHint hint;

        /// <summary>
        /// xUnit uses this parameterless constructor, so these facts always run against the ski
        /// scene, not the helicopter one.
        /// </summary>
        public SkiTests() : this(false) { }

        /// <summary>The ski scene, or with helicopter the helicopter game's (the same engine with the helicopter player).</summary>
        internal SkiTests(bool helicopter)
        {
            // The flag picks both the scene name and, further down, which player component is
            // built.
            Scene(helicopter ? "Helicopter" : "SkiGame", () =>
            {
                Make<Camera>("Camera").tag = "MainCamera";
                var sfx = Make<SkiGameSFXManager>("SFX");
                sfx.sfxCollection = new SkiGameSFXManager.SoundEffectCollection { playerHit = Prefabs.Clip("hit"), heartCollect = Prefabs.Clip("heart"), presentCollect = Prefabs.Clip("present") };
                var difficulty = Make<SkiGameDifficultyManager>("Difficulty");
                // A flat curve gives 0.25 at every point from 0 to 1, so scroll speed does not
                // change as difficulty rises.
                difficulty.scrollSpeedCurve = AnimationCurve.Linear(0, 0.25f, 1, 0.25f);
                // In the helicopter game the difficulty's player-speed curve scales the climb and fall.
                difficulty.playerSpeedCurve = AnimationCurve.Linear(0, helicopter ? 1 : 0, 1, helicopter ? 1 : 0);
                // Flat at zero for the whole range, like the speed curves above, so jump duration
                // never varies with difficulty.
                difficulty.jumpDurationCurve = AnimationCurve.Linear(0, 0, 1, 0);
                difficulty.runTimeInterval = 10f;
                // The only table entry matches the SANTAHAT pool name, which is why the last test
                // expects a SantaHat in a generated set once a replacement has been earned.
                difficulty.itemTable = new[] { "SANTAHAT" };
                Make<SkiGameSaveDataController>("Save Data");

                player = helicopter ? Helicopter() : Make<Player>("Player");
                player.tag = "Player";
                // A kinematic Rigidbody2D lets the player's 2D colliders report contacts and
                // triggers without forces moving the player.
                player.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                player.hitCollider = player.gameObject.AddComponent<BoxCollider2D>();
                // Two trigger colliders are made as children of the player: a normal one and a big
                // one for item pickups.
                player.itemCollider = Make<BoxCollider2D>("Items", player);
                player.itemCollider.isTrigger = true;
                player.itemColliderBig = Make<BoxCollider2D>("Items Big", player);
                player.itemColliderBig.isTrigger = true;
                player.animator = player.gameObject.AddComponent<Animator>();
                // The same SpriteRenderer fills both sprite fields, and the extra renderer list
                // stays empty.
                player.playerSprite = player.playerSpriteRenderer = player.gameObject.AddComponent<SpriteRenderer>();
                player.playerSpriteRenderers = new SpriteRenderer[0];
                // The side targets are at x = -2 and x = 2; the first test expects a
                // quarter-second left press to take the player past x = -0.9.
                player.leftMovementPosition = new Vector3(-2, 0, 0);
                player.rightMovementPosition = new Vector3(2, 0, 0);
                player.moveSpeed = 1f;
                // Two health points: the first test ends with health 0, and one direct hit in the
                // last test leaves 1.
                player.maxHealth = 2;
                player.stunTime = 0.1f;
                player.stunRecoveryTime = 0.5f;
                player.snowballModeWait = 0.2f;
                player.rollOffScreenTime = 0.2f;

                screens = Make<GameScreenController>("Screens");
                screens.screenTransition = Make<ScreenTransition>("Transition");
                screens.screenTransition.fadeOverlay = Make<Image>("Fade");
                screens.screenTransition.darkeningOverlay = Make<Image>("Darken");
                screens.screenTransition.fadeEffectSnowParticles = Make<ParticleSystem>("Snow");
                screens.screenTransition.renderCamera = Make<Camera>("Render Camera");
                screens.screenTransition.renderImage = Make<RawImage>("Render");
                screens.screenTransition.fadeTime = 0.2f;
                // Screen ids are the strings later passed to GoToScreen, such as "Game" from the
                // title action and the tests.
                title = Make<GameScreen>("Title");
                title.id = "Title";
                play = Make<GameScreen>("Game");
                play.id = "Game";
                results = Make<ResultsScreen>("Results");
                results.id = "Results";
                results.presentIndicators = new PresentCollectedIndicator[0];
                // The win modal is a child of the results screen and starts inactive; the first
                // test expects it to show a tick after the results appear.
                winModal = Make<SkiGameWinModal>("Win", results);
                winModal.gameObject.AddComponent<CanvasGroup>();
                winModal.highScoreLine = Make<TextMeshProUGUI>("High Score", winModal);
                winModal.gameObject.SetActive(false);
                results.winModal = winModal;
                screens.gameScreens = new[] { title, play, results };
                awards = Make<AwardModal>("Awards");
                awards.highScoreLine = Make<TextMeshProUGUI>("Award High Score", awards);
                // Seven check images, in index order, match the seven booleans compared in the
                // awards test.
                awards.awardChecks = Enumerable.Range(0, 7).Select(i => Make<Image>("Check " + i, awards).gameObject).ToArray();
                // The awards modal starts hidden so the awards test can check that it opens and
                // closes again.
                awards.gameObject.SetActive(false);

                game = Make<SkiGameController>("Game Controller", Make<Transform>("Ski Game"));
                game.gameScreenController = screens;
                game.gameState = new SkiGameState();
                game.difficultyLevels = new[] { new DifficultyLevel { name = "Easy", maxScore = 100000 } };
                var manager = Make<LevelObjectManager>("Level Objects");
                manager.storageTransform = Make<Transform>("Storage");
                // Six pool entries, each with weight 1; obstacles get solid colliders and pickups
                // get triggers (see Pool).
                manager.poolEntries = new[] { Pool<Obstacle>("ROCK", false), Pool<HealthPickup>("HEART", true), Pool<PresentPickup>("PRESENT", true), Pool<ItemPickup>("SNOWFLAKE", true), Pool<SantaHat>("SANTAHAT", true), Pool<Obstacle>("ERROR", false) };
                manager.poolSubstitutions = new LevelObjectManager.PoolSubstitution[0];
                var designer = manager.gameObject.AddComponent<LevelDesigner>();
                designer.levelSetBoundsX = new Vector2(-25, 25);
                designer.levelSetBoundsY = new Vector2(0, -15);
                // Starts empty; the first test expects exactly one level data to be loaded,
                // holding one set named "Downhill Run".
                designer.loadedLevelDatas = new List<LevelDataManager.LevelData>();
                manager.levelDesigner = designer;

                game.levelObjectManager = manager;
                // The level scrolls from y = -10 to y = 30.
                game.startingLevelScrollPosition = new Vector3(0, -10, 0);
                game.endingLevelScrollPosition = new Vector3(0, 30, 0);
                game.scrollSpeedSmoothRate = 10f;
                // A single present type worth 100 points. The first test expects its flag at index
                // 0 and a score of at least 110.
                game.presents = new[] { new PresentTypeData { name = "Bow", pointValue = 100, sprite = new Sprite() } };

                menu = Make<GameExpandUIController>("Expand UI");
                menu.exitModal = Make<ConfirmModal>("Exit");
                menu.restartModal = Make<ConfirmModal>("Restart");
                rules = Make<PeanutsSkiGameStepRules>("Rules");
                rules.titleScreen = title.gameObject;
                rules.titleScreenAction = new UnityEvent();
                // A persistent listener calls screens.GoToScreen("Game"), which is what
                // StartGameIfOnTitleScreen in the first test ends up triggering.
                rules.titleScreenAction.AddPersistentListener(screens, "GoToScreen", "Game");
                rules.playGameSound = Prefabs.Clip("play");
                options = Make<SkiGameOptionsModal>("Options");
                // The three modal layout fields are filled by name through Set, each with its own
                // child RectTransform.
                foreach (string variant in new[] { "desktopModal", "mobilePartialModal", "mobileModal" }) Set(options, variant, Make<RectTransform>(variant, options).gameObject);
                options.mobileControlButtonsActive = new[] { Make<Image>("On").gameObject };
                options.mobileControlButtonsInactive = new[] { Make<Image>("Off").gameObject };
                hint = Make<ControlsHint>("Hint");
                hint.gameObject.AddComponent<CanvasGroup>();
                hint.touchScreenControls = Make<Image>("Touch", hint).gameObject;
                hint.keyboardControls = Make<Image>("Keys", hint).gameObject;
                // Wait and fade are 0.5 s each, so 1.0 s after the player moves the hint should be
                // gone. The options test ticks 1.2 s and expects alpha 0.
                hint.waitTime = hint.fadeTime = 0.5f;
            });
        }

        /// <summary>Into the helicopter game: through a day's Play Game, or opened in place.</summary>
        internal bool EnterHelicopter(bool play = false)
        {
            // With play set, the result is PlayGame's. Otherwise the scene is opened in place and
            // true is returned unconditionally.
            if (play) return PlayGame("Helicopter");
            Hooks();
            Open("Helicopter");
            return true;
        }

        static Player Helicopter()
        {
            // Negative gravity pulls the helicopter down and elevateForce pushes it up; the two
            // velocity vectors are stored as given.
            var copter = Make<HelicopterPlayer>("Player");
            copter.gravity = -2f;
            copter.elevateForce = 6f;
            copter.maxVelocity = new Vector2(-1, 1);
            copter.superMaxVelocity = new Vector2(-2, 2);
            copter.bailoutAnimation = Make<HelicopterPilotBailout>("Bailout", copter);
            copter.bailoutAnimation.pilot = Make<SpriteRenderer>("Pilot").gameObject;
            copter.bailoutAnimation.launchSpeed = new Vector3(1, 5, 0);
            copter.bailoutAnimation.gravity = 9f;
            copter.snowEffects = Make<PlayerSnowEffects>("Effects", copter);
            // The four particle fields are set by name, each to its own child ParticleSystem.
            foreach (string particles in new[] { "landingBurstParticles", "snowExplosionParticles", "sprayParticles", "trailParticles" })
                Set(copter.snowEffects, particles, Make<ParticleSystem>(particles, copter.snowEffects));
            copter.pilotObjects = new[] { Make<SpriteRenderer>("Seated Pilot", copter).gameObject };
            return copter;
        }

        /// <summary>
        /// Makes a pool entry whose prefab has a sprite, a box collider (a trigger when asked) and
        /// a T component. The pool starts with 2 instances and has weight 1.
        /// </summary>
        static LevelObjectManager.PoolEntry Pool<T>(string name, bool trigger) where T : LevelObject
        {
            var template = Engine.MakePrefab(name, go =>
            {
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<BoxCollider2D>().isTrigger = trigger;
                var item = go.AddComponent<T>();
                // The pattern also matches subclasses of ItemPickup, giving each of them a value
                // of 10.
                if (item is ItemPickup pickup) pickup.value = 10;
            });
            return new LevelObjectManager.PoolEntry { name = name, weight = 1, pool = new LevelObjectPool { template = template, startingAmount = 2 } };
        }

        /// <summary>
        /// Holds the right arrow for one frame, then the left arrow for one frame, so the game sees
        /// the player give input.
        /// </summary>
        void Nudge()
        {
            foreach (var key in new[] { KeyCode.RightArrow, KeyCode.LeftArrow })
            {
                Input.Press(key);
                Engine.Frame();
                Input.Release(key);
            }
        }

        /// <summary>
        /// A property, so each read fetches the dictionary from storage again and sees the latest
        /// save.
        /// </summary>
        static Dictionary<string, string> Saved => Storage.GetStringStringDictionary("SkiGameSaveData", LocationEventData.PLAYER_PREFS);

        [Fact]
        public void FromTheTitleTheRunLoadsItsLevelFromResourcesAndCollectsHitsAndEndsOnTheResultsScreen()
        {
            Assert.True(PlayGame("SkiGame"));
            Assert.True(title.gameObject.activeSelf);
            // Runs the title action, and the 1 s tick covers the 0.2 s screen fade before the play
            // screen is checked.
            rules.StartGameIfOnTitleScreen();
            Engine.Tick(1f);
            Assert.True(play.gameObject.activeSelf);
            Assert.Contains("play", SfxPlayed);
            Assert.Equal("Downhill Run", game.levelObjectManager.levelDesigner.loadedLevelDatas.Single().sets.Single().name);

            // A quarter second left, then a quarter second right, moves the player across the run.
            Input.Press(KeyCode.LeftArrow);
            Engine.Tick(0.25f);
            Input.Release(KeyCode.LeftArrow);
            Assert.True(player.transform.position.x < -0.9f);
            Input.Press(KeyCode.RightArrow);
            Engine.Tick(0.25f);
            Input.Release(KeyCode.RightArrow);

            // Waits up to 10 s of game time for one heart, then up to 20 s for the run to reach
            // the results screen.
            Assert.True(Engine.RunUntil(() => game.gameState.achievements.totalHeartsCollected == 1, 10f));
            Assert.True(Engine.RunUntil(() => results.gameObject.activeSelf, 20f));
            Engine.Tick(1f);
            Assert.True(winModal.gameObject.activeSelf);
            int score = game.gameState.score;
            Assert.True(score >= 110);
            Assert.True(game.gameState.achievements.uniquePresentsCollected[0]);
            // Health starts at 2 and is 0 here, so the run ended after the player lost both health
            // points.
            Assert.Equal(0, player.health);
            Assert.Equal($"High Score: {score}  |  Score: {score}", winModal.highScoreLine.text);
            Assert.Equal(score.ToString(), Saved["highScore"]);
            Assert.Equal("1", Saved["timesPlayed"]);
            // Ten flag characters with only the first set, matching the one present type
            // collected.
            Assert.Equal("1000000000", Saved["uniquePresentsCollected"]);
        }

        [Fact]
        public void TheAwardsShowTheSevenAchievementsFromTheSavedData()
        {
            Hooks();
            Open("SkiGame");
            // The data is written after Open and read back by LoadSkiGameData, so the award
            // display reflects this dictionary.
            Storage.SetStringStringDictionary("SkiGameSaveData", new Dictionary<string, string>
            {
                ["highScore"] = "12000", ["collectedSantaHat"] = "1", ["timesPlayed"] = "3", ["totalHeartsCollected"] = "2", ["uniquePresentsCollected"] = "1111100000"
            }, LocationEventData.PLAYER_PREFS);
            SkiGameSaveDataController.LoadSkiGameData();
            awards.showModalFromWinModal();
            Assert.Equal("High Score: 12000", awards.highScoreLine.text);
            // Four saved flags turn on the first four checks, which agrees with the analyzer's
            // count of 4.
            Assert.Equal(new[] { true, true, true, true, false, false, false }, awards.awardChecks.Select(c => c.activeSelf));
            Assert.Equal(4, SkiGameAchievementAnalyzer.GetNumberOfAchievements());
            awards.backButtonClicked();
            Assert.False(awards.gameObject.activeSelf);
            Assert.True(winModal.gameObject.activeSelf);
        }

        [Fact]
        public void ExitAndNewGamePauseBehindConfirmModals()
        {
            Hooks();
            Open("SkiGame");
            screens.GoToScreen("Game");
            Engine.Tick(1f);
            menu.NewGameButtonPressed();
            // Pressing New Game pauses the game behind the restart modal, and declining unpauses
            // it.
            Assert.True(game.isPaused);
            menu.restartModal.onDecline();
            Assert.False(game.isPaused);
            game.gameState.score = 50;
            // Makes the player invincible for 5 s before confirming a restart, so the test can
            // check that the restart clears both the score of 50 and the Santa animator state.
            player.invincibilityTime = 5f;
            player.BecomeInvincible();
            menu.NewGameButtonPressed();
            menu.restartModal.onConfirm();
            Engine.Tick(1f);
            Assert.Equal(0, game.gameState.score);
            Assert.False(player.animator.GetBool("SantaStateActive"));
            Assert.True(play.gameObject.activeSelf);

            // Confirming exit goes back to the title screen after the fade.
            menu.ExitButtonPressed();
            menu.exitModal.onConfirm();
            Engine.Tick(1f);
            Assert.True(title.gameObject.activeSelf);
        }

        [Fact]
        public void TheOptionsSaveTheMobileHintChoiceAndTheHintFadesOnceThePlayerMoves()
        {
            Hooks();
            Open("SkiGame");
            options.showModal();
            // The desktop layout is shown, and the mobile control buttons start in their inactive
            // state.
            Assert.True(Get<GameObject>(options, "desktopModal").activeSelf);
            Assert.True(options.mobileControlButtonsInactive[0].activeSelf);
            // Toggling shows the active buttons and stores true under the
            // always-display-mobile-hint key.
            options.ToggleControls_Click();
            Assert.True(options.mobileControlButtonsActive[0].activeSelf);
            Assert.True(Storage.GetBool(SkiGameOptionsModal.ALWAYS_DISPLAY_MOBILE_HINT_KEY));

            screens.GoToScreen("Game");
            Engine.Tick(1f);
            Assert.True(hint.keyboardControls.activeSelf);
            Nudge();
            Engine.Tick(1.2f);
            Assert.Equal(0f, hint.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void DifficultyGrowsWithTimeAndJumpsDropsWithHitsAndCollectedItemsEarnAReplacementInTheNextSet()
        {
            Hooks();
            Open("SkiGame");
            var difficulty = game.difficultyManager;
            // Difficulty rises by 10 over time and by 20 per jump, and a hit takes off the value
            // from the health table.
            difficulty.currentDifficultyLevelIncreaseOverTime = 10f;
            difficulty.currentDifficultyIncreaseOnJump = 20f;
            difficulty.decreaseDifficultyByHealthTable = new[] { 0f, 15f };
            difficulty.itemsCollectionInterval = 2;
            screens.GoToScreen("Game");
            Engine.Tick(1f);
            Nudge();
            Engine.Tick(1f);
            // After about a second of play the level is near 10; a jump adds 20, giving about 30.
            Assert.InRange(difficulty.currentDifficultyLevel, 9f, 11f);
            Input.Press(KeyCode.UpArrow);
            Engine.Frame();
            Input.Release(KeyCode.UpArrow);
            Assert.InRange(difficulty.currentDifficultyLevel, 29f, 32f);
            // A hit with no obstacle drops health from 2 to 1. The level falls by 15 to about 15,
            // matching the table entry at index 1.
            game.HitObstacle(null);
            Assert.Equal(1, player.health);
            Assert.InRange(difficulty.currentDifficultyLevel, 14f, 17f);

            // Includes inactive objects, so pooled pickups in storage are found too.
            var pickup = Object.FindObjectsOfType<ItemPickup>(true).First();
            // Two collections with an interval of 2 earn one stored replacement.
            game.CollectItem(pickup);
            game.CollectItem(pickup);
            Assert.Equal(1, difficulty.storedItemReplacements);
            var designer = game.levelObjectManager.levelDesigner;
            designer.dynamicDifficultyMode = true;
            // With dynamic difficulty on, the generated set holds four objects: one SantaHat from
            // the item table and one plain ItemPickup. The stored replacement is used up.
            ObjectSetData set = designer.GenerateRandomSetOrStageFromLoadedLevelData().Single();
            Assert.Equal(4, set.levelObjects.Count);
            Assert.Single(set.levelObjects, o => o is SantaHat);
            Assert.Single(set.levelObjects, o => o.GetType() == typeof(ItemPickup));
            Assert.Equal(0, difficulty.storedItemReplacements);
        }
    }
}
