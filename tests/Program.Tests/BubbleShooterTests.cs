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
        readonly List<RuntimeAnimatorController> hats = new List<RuntimeAnimatorController> { new AnimatorOverrideController { name = "hat0" }, new AnimatorOverrideController { name = "hat1" } };

        public BubbleShooterTests()
        {
            Engine.Build(() =>
        {
            MainCamera();
            manager = Make<BubbleShooterManager>("Manager");
            manager.SpriteDictionary[Color.red] = new SpriteInfo { sprite = new Sprite { name = "red" }, index = 1 };
            var config = ScriptableObject.CreateInstance<BubbleShooterConfig>();
            config.colors = new[] { Color.red };

            turret = Make<TurretShooter>("Turret");
            Make<Transform>("Cannon", turret);
            var spawn = Make<Transform>("Spawn", turret);
            var grid = Make<AdventGridRenderer>("Grid");
            Set(grid, "_manager", manager);
            Set(turret, "_manager", manager);
            Set(turret, "_renderer", grid);
            Set(turret, "_inputManager", Make<InputManager>("Input"));
            Set(turret, "_spawnPoint", spawn);
            Set(turret, "_controllerTemplate", Engine.MakePrefab("Bubble", go =>
            {
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<AdventBubbleMovement>().enabled = false;
                go.AddComponent<AdventBubbleController>();
            }).GetComponent<AdventBubbleController>());
            Set(turret, "heldBubbleSprite", Make<SpriteRenderer>("Held"));
            Set(turret, "animator", Make<Animator>("Thrower"));
            Set(turret, "hatAnimator", Make<Animator>("Hat"));
            Set(turret, "hatAnimatorControllers", hats.Cast<AnimatorOverrideController>().ToList());

            tracer = Make<AdventTrajectoryTracer>("Tracer");
            Set(tracer, "lineRendererPrefab", Engine.MakePrefab("Line", go => go.AddComponent<LineRenderer>()).GetComponent<LineRenderer>());
            var wall = Make<BoxCollider2D>("Right Wall");
            wall.size = new Vector2(1, 40);
            wall.transform.position = new Vector3(4.5f, 0, 0);

            popup = Make<AdventPopup>("Popup");
            foreach (string text in new[] { "_titleText", "_contentText", "_scoreText", "_highScoreText" }) Set(popup, text, Make<TextMeshProUGUI>(text, popup));
            Set(popup, "_restartButton", Make<Button>("Restart", popup));
            Set(popup, "_homeButton", Make<Button>("Home", popup));
            Set(popup, "_overlay", Make<Image>("Overlay").gameObject);
            Set(popup, "_manager", manager);
            popup.gameObject.SetActive(false);
            var popups = Make<AdventPopupManager>("Popups");
            Set(popups, "_manager", manager);
            Set(popups, "_popup", popup);
            Set(Make<BubbleShooterSFXManager>("SFX"), "shootSFX", Prefabs.Clip("shoot"));

            game = Make<AdventGameManager>("Game");
            Set(game, "manager", manager);
            Set(game, "config", config);
            Set(game, "exitModal", Make<ConfirmModal>("Exit"));
            Set(game, "restartModal", Make<ConfirmModal>("Restart"));
            });
            Listen("VictoryAnimationTriggered");
            Engine.RunFrames(2);
        }

        Animator Thrower => Get<Animator>(turret, "animator");
        SpriteRenderer Held => Get<SpriteRenderer>(turret, "heldBubbleSprite");

        [Fact]
        public void StartLoadsTheBubbleAndHatMouseAimsThePoseAndAClickShootsTheBubble()
        {
            Assert.Equal("red", Held.sprite.name);
            Assert.Equal("hat1", Get<Animator>(turret, "hatAnimator").runtimeAnimatorController.name);
            Input.mousePosition = new Vector3(620, 300, 0);
            Engine.Frame();
            Assert.Equal("Throw_Up_Left", Thrower.CurrentState);
            Input.mousePosition = new Vector3(100, 300, 0);
            Engine.Frame();
            Assert.Equal("Throw_Left", Thrower.CurrentState);
            Input.mousePosition = new Vector3(1200, 300, 0);
            Engine.Frame();
            Assert.Equal("Throw_Right", Thrower.CurrentState);

            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
            Engine.Frame();
            Assert.Equal(1f, Thrower.speed);
            Engine.Tick(0.35f);
            AdventBubbleController shot = Object.FindObjectOfType<AdventBubbleController>();
            Assert.Equal("red", shot.SpriteRenderer.sprite.name);
            Assert.True(shot.Movement.enabled);
            Assert.Contains("shoot", SfxPlayed);
            Assert.Null(Held.sprite);
            Engine.Tick(0.5f);
            Assert.True(shot.transform.position.y > 1f);
            Assert.Equal("red", Held.sprite.name);
        }

        [Fact]
        public void TheAimLineReflectsOffAWall()
        {
            tracer.transform.rotation = Quaternion.Euler(0, 0, -45);
            Engine.Frame();
            LineRenderer[] legs = tracer.GetComponentsInChildren<LineRenderer>();
            Assert.True(legs.Length >= 2);
            Assert.Equal(4f, legs[0].GetPosition(1).x, 3);
            Assert.True(legs[1].GetPosition(1).x < 4f);
        }

        [Fact]
        public void AWinShowsThePopupSavesTheBestScoreAndRaisesTheVictoryEventALossKeepsTheBest()
        {
            manager.EndRound(true, 900);
            Assert.True(popup.gameObject.activeSelf);
            Assert.Equal("good work. you won!", Get<TextMeshProUGUI>(popup, "_titleText").text);
            Assert.Equal(900, PlayerPrefs.GetInt(AdventPopup.BUBBLE_SHOOTER_HIGH_SCORE_KEY));
            Assert.Single(Events, e => e.name == "VictoryAnimationTriggered");

            Events.Clear();
            manager.EndRound(false, 300);
            Assert.Equal("nice try. you lost!", Get<TextMeshProUGUI>(popup, "_titleText").text);
            Assert.Equal("High Score: 900", Get<TextMeshProUGUI>(popup, "_highScoreText").text);
            Assert.Empty(Events);

            Click(Get<Button>(popup, "_restartButton"));
            Assert.False(popup.gameObject.activeSelf);
            Engine.Frame();
            Assert.Equal("red", Held.sprite.name);
        }

        [Fact]
        public void RestartAndExitGoThroughConfirmModals()
        {
            Turret first = manager.Turret;
            game.Restart();
            Get<ConfirmModal>(game, "restartModal").onConfirm();
            Assert.NotSame(first, manager.Turret);
            game.Exit();
            Get<ConfirmModal>(game, "exitModal").onConfirm();
            Assert.True(ArriveAt(SceneNavigator.mainScene.sceneName));
        }

        [Fact]
        public void PoppedBubblesMakeWoodstockCelebrateAndAScorePopUpShowsThePointsRisesFadesAndGoes()
        {
            var woodstock = Make<WoodstockAnimationManager>("Woodstock");
            Engine.Frame();
            manager.PopBubbles(3);
            Assert.Contains("Celebrate", woodstock.GetComponent<Animator>().Triggers);

            var text = Make<TextMeshProUGUI>("Score Pop Up");
            var script = text.gameObject.AddComponent<AdventScorePopUpScript>();
            script.Setup(50, 2f, 0.5f, 1f);
            Assert.Equal("+50", text.text);
            Engine.Tick(0.6f);
            Assert.True(text.transform.position.y > 0.5f);
            Assert.True(text.color.a < 1f);
            Engine.Tick(1f);
            Assert.True(script == null);
        }
    }
}
