/*
 * Drives the bubble shooter scene with pointer input and timed ticks, then checks the thrower's
 * poses, shots that settle or pop a group, the win and loss popups, restart and exit through
 * confirm modals, and the score pop-up. The constructor registers a scene builder that wires each
 * component by writing its private fields, so a test only has to open the scene. Play opens it and
 * records the events the tests look for, while the first test goes through PlayGame instead.
 * ShootAt clicks at a world point, and the Thrower and Held properties read the turret's private
 * animator and held-bubble sprite that most assertions inspect. The config asset is read when the
 * scene is built, so a test can change it before opening the scene, as the loss test does with its
 * row count.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.Games.BubbleShooter;
using DTT.BubbleShooter;
using DTT.BubbleShooter.Demo;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class BubbleShooterTests : AppTest
    {
        BubbleShooterManager manager;
        AdventGameManager game;
        TurretShooter turret;
        AdventPopup popup;
        AdventTrajectoryTracer tracer;
        WoodstockAnimationManager woodstock;
        /// <summary>
        /// Both entries are created as AnimatorOverrideController, which the Cast in the scene
        /// builder relies on; the first test expects the turret's hat animator to end up with
        /// "hat1".
        /// </summary>
        readonly List<RuntimeAnimatorController> hats = new List<RuntimeAnimatorController> { new AnimatorOverrideController { name = "hat0" }, new AnimatorOverrideController { name = "hat1" } };

        /// <summary>
        /// One asset per test instance, handed to the game manager's private "config" field; a test
        /// that changes it before Play gets a grid built from the changed values.
        /// </summary>
        readonly BubbleShooterConfig config = ScriptableObject.CreateInstance<BubbleShooterConfig>();

        /// <summary>The cannon (with the spawn point and the aim line under it) and the kit's turret place at (0, -4);
        /// a grid 4 wide and 6 deep whose top row, at y -0.88, starts with two red bubbles at x -1.05 and -0.45.</summary>
        public BubbleShooterTests()
        {
            // Both colors are red, and red is the only color given a sprite in the manager below,
            // so the tests can expect the "red" sprite on every bubble they inspect.
            config.colors = new[] { Color.red, Color.red };
            config.columns = 4;
            config.rows = 6;
            // The lambda runs when the scene is built and assigns the test's fields, so they
            // always point at the objects of the latest build.
            Scene("BubbleShooter", () =>
            {
                MainCamera();
                var bubble = Engine.MakePrefab("Bubble", go =>
                {
                    go.AddComponent<SpriteRenderer>();
                    // Movement starts disabled; the first test tells the flying shot apart as the
                    // only controller whose movement is enabled.
                    go.AddComponent<AdventBubbleMovement>().enabled = false;
                    go.AddComponent<AdventBubbleController>();
                }).GetComponent<AdventBubbleController>();
                var grid = Make<AdventGridRenderer>("Grid");
                manager = Make<BubbleShooterManager>("Manager");
                manager.transform.position = new Vector3(0, -4, 0);
                // Red is mapped to the sprite named "red"; that name is what the tests compare
                // against.
                manager.SpriteDictionary[Color.red] = new SpriteInfo { sprite = new Sprite { name = "red" }, index = 1 };
                manager.gridRenderer = grid;
                manager.bubblePrefab = bubble;

                turret = Make<TurretShooter>("Turret");
                turret.transform.position = new Vector3(0, -4, 0);
                var cannon = Make<Transform>("Cannon", turret);
                var spawn = Make<Transform>("Spawn", cannon);
                // Set writes private fields by name, so each string here must match the field name
                // in the component it targets.
                Set(grid, "_manager", manager);
                Set(turret, "_manager", manager);
                Set(turret, "_renderer", grid);
                Set(turret, "_inputManager", Make<InputManager>("Input"));
                Set(turret, "_spawnPoint", spawn);
                Set(turret, "_controllerTemplate", bubble);
                Set(turret, "heldBubbleSprite", Make<SpriteRenderer>("Held"));
                Set(turret, "animator", Make<Animator>("Thrower"));
                Set(turret, "hatAnimator", Make<Animator>("Hat"));
                // The list is cast element by element to the type that the turret's field holds.
                Set(turret, "hatAnimatorControllers", hats.Cast<AnimatorOverrideController>().ToList());

                // The tracer hangs under the cannon, so its line legs start from the cannon's
                // position.
                tracer = Make<AdventTrajectoryTracer>("Tracer", cannon);
                Set(tracer, "lineRendererPrefab", Engine.MakePrefab("Line", go => go.AddComponent<LineRenderer>()).GetComponent<LineRenderer>());
                // The wall is 1 wide and centred at x 1.85, so its left face is at 1.85 - 0.5 =
                // 1.35, where the aim-line test expects the first leg to stop.
                var wall = Make<BoxCollider2D>("Right Wall");
                wall.size = new Vector2(1, 40);
                wall.transform.position = new Vector3(1.85f, 0, 0);

                popup = Make<AdventPopup>("Popup");
                // Each text object is named after the popup field it fills and parented under the
                // popup.
                foreach (string text in new[] { "_titleText", "_contentText", "_scoreText", "_highScoreText" }) Set(popup, text, Make<TextMeshProUGUI>(text, popup));
                Set(popup, "_restartButton", Make<Button>("Restart", popup));
                Set(popup, "_homeButton", Make<Button>("Home", popup));
                Set(popup, "_overlay", Make<Image>("Overlay").gameObject);
                Set(popup, "_manager", manager);
                // The popup starts hidden, so the tests can tell from activeSelf whether the game
                // has ended.
                popup.gameObject.SetActive(false);
                var popups = Make<AdventPopupManager>("Popups");
                Set(popups, "_manager", manager);
                Set(popups, "_popup", popup);
                // The clip is named "shoot", which the first test looks for in SfxPlayed after
                // firing.
                Set(Make<BubbleShooterSFXManager>("SFX"), "shootSFX", Prefabs.Clip("shoot"));
                woodstock = Make<WoodstockAnimationManager>("Woodstock");

                // The game manager holds the exit and restart modals that the last scene test
                // confirms.
                game = Make<AdventGameManager>("Game");
                Set(game, "manager", manager);
                Set(game, "config", config);
                Set(game, "exitModal", Make<ConfirmModal>("Exit"));
                Set(game, "restartModal", Make<ConfirmModal>("Restart"));
            });
        }

        void Play()
        {
            Open("BubbleShooter");
            // Records events under these two names; the tests read Events by index, so the order
            // in which they are raised matters.
            Listen("VictoryAnimationTriggered", HexagonGrid.POPPED_BUBBLES_KEY);
        }

        /// <summary>Points at a place in the world and clicks there.</summary>
        static void ShootAt(float x, float y)
        {
            // Projects the world point through the main camera, so the click lands on that spot
            // whatever the screen size.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
            Input.Press(KeyCode.Mouse0);
            // Press and release each get their own frame, so the button-down and button-up states
            // are seen separately.
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
        }

        Animator Thrower => Get<Animator>(turret, "animator");
        SpriteRenderer Held => Get<SpriteRenderer>(turret, "heldBubbleSprite");

        [Fact]
        public void ThePointerPosesAndAimsTheThrowerAShotThatMakesNoGroupSettlesAndOneThatMakesFourPopsThemAndWins()
        {
            // This test enters through PlayGame rather than Open, then starts listening the same
            // way Play does.
            Assert.True(PlayGame("BubbleShooter"));
            Listen("VictoryAnimationTriggered", HexagonGrid.POPPED_BUBBLES_KEY);
            Assert.Equal("red", Held.sprite.name);
            Assert.Equal("hat1", Get<Animator>(turret, "hatAnimator").runtimeAnimatorController.name);
            // At 48% of the width, just left of centre, the pose is "Throw_Up_Left"; 10% and 90%
            // give the side poses.
            Input.mousePosition = new Vector3(Screen.width * 0.48f, 300, 0);
            Engine.Frame();
            Assert.Equal("Throw_Up_Left", Thrower.CurrentState);
            Input.mousePosition = new Vector3(Screen.width * 0.1f, 300, 0);
            Engine.Frame();
            Assert.Equal("Throw_Left", Thrower.CurrentState);
            Input.mousePosition = new Vector3(Screen.width * 0.9f, 300, 0);
            Engine.Frame();
            Assert.Equal("Throw_Right", Thrower.CurrentState);

            // The top row's slots are 0.6 apart: -1.05, -0.45, 0.15, 0.75. A shot at 0.75 is not
            // next to the red bubble at -0.45, so it settles without forming a group.
            ShootAt(0.75f, -0.88f);
            Assert.Equal(1f, Thrower.speed);
            // After 0.35 s the shot is in flight, so exactly one controller has movement enabled,
            // and the held sprite is empty.
            Engine.Tick(0.35f);
            AdventBubbleController shot = Object.FindObjectsOfType<AdventBubbleController>().Single(c => c.Movement.enabled);
            Assert.Equal("red", shot.SpriteRenderer.sprite.name);
            Assert.Contains("shoot", SfxPlayed);
            Assert.Null(Held.sprite);
            // Another 0.5 s lets it settle at (0.75, -0.88) and stop, leaving the two laid bubbles
            // plus the shot, with no event raised.
            Engine.Tick(0.5f);
            Assert.Equal(0.75f, shot.transform.position.x, 2);
            Assert.Equal(-0.88f, shot.transform.position.y, 2);
            Assert.False(shot.Movement.enabled);
            Assert.Equal(3, Object.FindObjectsOfType<AdventBubbleController>().Length);
            Assert.Empty(Events);
            Assert.Equal("red", Held.sprite.name);

            // A shot at 0.15 fills the gap and links all four reds (-1.05, -0.45, 0.15, 0.75), so
            // four pop and the grid empties.
            ShootAt(0.15f, -0.88f);
            Engine.Tick(0.9f);
            Assert.Equal((HexagonGrid.POPPED_BUBBLES_KEY, (object)4), Events[0]);
            Assert.Contains("Celebrate", woodstock.GetComponent<Animator>().Triggers);
            Assert.Empty(Object.FindObjectsOfType<AdventBubbleController>());
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("good work. you won!", Get<TextMeshProUGUI>(popup, "_titleText").text);
            // Four popped bubbles give a score of 40, which is also stored as the high score.
            Assert.Equal("Score: 40", Get<TextMeshProUGUI>(popup, "_scoreText").text);
            Assert.Equal(40, PlayerPrefs.GetInt(AdventPopup.BUBBLE_SHOOTER_HIGH_SCORE_KEY));
            Assert.Equal("VictoryAnimationTriggered", Events[1].name);
        }

        [Fact]
        public void TheAimLineTurnsWithThePointerAndReflectsOffAWall()
        {
            Play();
            // At 10% of the width the aim points far left, and with no wall on that side the first
            // leg runs past x -5.
            Input.mousePosition = new Vector3(Screen.width * 0.1f, Screen.height / 2, 0);
            Engine.RunFrames(2);
            Assert.True(tracer.GetComponentsInChildren<LineRenderer>()[0].GetPosition(1).x < -5f);
            // At 55% the aim tilts right; the first leg ends on the wall's face at 1.35, and the
            // bounced second leg heads back left of it.
            Input.mousePosition = new Vector3(Screen.width * 0.55f, Screen.height / 2, 0);
            Engine.RunFrames(2);
            LineRenderer[] legs = tracer.GetComponentsInChildren<LineRenderer>();
            Assert.Equal(1.35f, legs[0].GetPosition(1).x, 3);
            Assert.True(legs[1].GetPosition(1).x < 1.35f);
        }

        [Fact]
        public void ABubbleSettlingPastTheBottomRowLosesAndTheBestScoreStaysAndRestartLaysTheGridAgain()
        {
            // Set before Play so the grid is built with a single row; the stored high score of 900
            // must survive a game that scores 0.
            config.rows = 1;
            PlayerPrefs.SetInt(AdventPopup.BUBBLE_SHOOTER_HIGH_SCORE_KEY, 900);
            Play();
            // The first low shot does not end the game; the second one, at the same spot, ends it
            // with a loss.
            ShootAt(0.75f, -3.48f);
            Engine.Tick(0.9f);
            Assert.False(popup.gameObject.activeSelf);
            ShootAt(0.75f, -3.48f);
            Engine.Tick(0.9f);
            Assert.Equal("nice try. you lost!", Get<TextMeshProUGUI>(popup, "_titleText").text);
            Assert.Equal("Score: 0", Get<TextMeshProUGUI>(popup, "_scoreText").text);
            Assert.Equal("High Score: 900", Get<TextMeshProUGUI>(popup, "_highScoreText").text);
            // A loss raises neither the popped event nor the victory event.
            Assert.Empty(Events);

            // Restart hides the popup at once; one frame later the grid is laid again with its two
            // bubbles and a red bubble is held.
            Click(Get<Button>(popup, "_restartButton"));
            Assert.False(popup.gameObject.activeSelf);
            Engine.Frame();
            Assert.Equal(2, Object.FindObjectsOfType<AdventBubbleController>().Length);
            Assert.Equal("red", Held.sprite.name);
        }

        [Fact]
        public void RestartAndExitGoThroughConfirmModals()
        {
            Play();
            // Each modal's onConfirm callback is invoked directly; after the restart callback the
            // manager holds a different turret, and after the exit callback the app arrives at the
            // main scene.
            Turret first = manager.Turret;
            game.Restart();
            Get<ConfirmModal>(game, "restartModal").onConfirm();
            Assert.NotSame(first, manager.Turret);
            game.Exit();
            Get<ConfirmModal>(game, "exitModal").onConfirm();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }

        [Fact]
        public void AScorePopUpShowsThePointsRisesFadesAndGoes()
        {
            // Built outside any scene: right after Setup the text reads "+50".
            var text = Make<TextMeshProUGUI>("Score Pop Up");
            var script = text.gameObject.AddComponent<AdventScorePopUpScript>();
            script.Setup(50, 2f, 0.5f, 1f);
            Assert.Equal("+50", text.text);
            // After 0.6 s the text has risen above y 0.5 and started to fade; one more second and
            // the component is gone.
            Engine.Tick(0.6f);
            Assert.True(text.transform.position.y > 0.5f);
            Assert.True(text.color.a < 1f);
            Engine.Tick(1f);
            // Unity's overloaded == reports a destroyed component as null, which a plain reference
            // check would not.
            Assert.True(script == null);
        }
    }
}
