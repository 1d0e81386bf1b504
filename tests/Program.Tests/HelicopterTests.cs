/*
 * Runs the helicopter game by reusing the ski test scene, constructed with true, and casting its
 * player to the helicopter player. Each test enters the helicopter and checks one behaviour:
 * holding Space raises the flight position and releasing it lets it sink; invincibility puts on
 * the Santa hat with the fast scroll speed for a limited time; and the last hit bails the pilot
 * out, after which an end handler shows the result, saves a higher score and fires the victory
 * event.
 */
using System;
using Advent.Core;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>The helicopter game: the ski game's engine and level with the helicopter player.</summary>
    public class HelicopterTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own ski
        /// scene, and Dispose passes cleanup on to that scene.
        /// </summary>
        readonly SkiTests scene = new SkiTests(true);
        /// <summary>
        /// The cast only holds once EnterHelicopter has swapped in the helicopter player.
        /// </summary>
        HelicopterPlayer Copter => (HelicopterPlayer)scene.player;

        public void Dispose() => scene.Dispose();

        [Fact]
        public void SpaceLiftsTheHelicopterAndItSinksWithoutIt()
        {
            // After a 1 s settle, holding Space for 0.5 s lifts movementT above 0.5. Another 1.5 s
            // without it leaves movementT below that peak.
            Assert.True(scene.EnterHelicopter(play: true));
            scene.screens.GoToScreen("Game");
            Engine.Tick(1f);
            Input.Press(KeyCode.Space);
            Engine.Tick(0.5f);
            Input.Release(KeyCode.Space);
            float top = Copter.movementT;
            Assert.True(top > 0.5f);
            Engine.Tick(1.5f);
            Assert.True(Copter.movementT < top);
        }

        [Fact]
        public void TheSantaHatStartsSuperModeWithTheFastScroll()
        {
            scene.EnterHelicopter();
            // With a 1 s invincibility, the hat and the 0.9 fast scroll show at once and are gone
            // by 1.5 s.
            scene.game.fastScrollSpeed = 0.9f;
            Copter.invincibilityTime = 1f;
            Copter.BecomeInvincible();
            Assert.True(Copter.IsWearingSantaHat);
            Assert.Equal(0.9f, scene.game.GetCurrentScrollSpeed());
            Engine.Tick(1.5f);
            Assert.False(Copter.IsWearingSantaHat);
        }

        [Fact]
        public void TheLastHitBailsThePilotOutAndTheEndHandlerSavesTheHighScoreWithTheVictoryEvent()
        {
            scene.EnterHelicopter();
            var handler = Make<SkiGameEndHandler>("End");
            handler.gameResultPopup = Make<RectTransform>("Result").gameObject;
            handler.gameResultPopup.SetActive(false);
            handler.scoreText = Make<TextMeshProUGUI>("Score");
            handler.highScoreText = Make<TextMeshProUGUI>("High Score");
            scene.game.gameEndHandler = handler;
            var events = 0;
            EventManager.instance.AddEventListener("VictoryAnimationTriggered", e => events++);
            // The stored high score is 5 and the run scores 40, so 40 must replace it. Health 1
            // makes the next hit the last.
            PlayerPrefs.SetInt(handler.highScoreKey, 5);
            scene.game.gameState.score = 40;
            Copter.health = 1;

            // The last hit detaches the pilot from the helicopter and hides the pilot objects on
            // board. 0.3 s later the pilot is above y 0, and 1 s after that the result popup is
            // up.
            scene.game.HitObstacle(null);
            Assert.True(Copter.bailoutAnimation.pilot.activeSelf);
            Assert.Null(Copter.bailoutAnimation.pilot.transform.parent);
            Assert.False(Copter.pilotObjects[0].activeSelf);
            Engine.Tick(0.3f);
            Assert.True(Copter.bailoutAnimation.pilot.transform.position.y > 0f);
            Engine.Tick(1f);
            Assert.True(handler.gameResultPopup.activeSelf);
            Assert.Equal(40, PlayerPrefs.GetInt(handler.highScoreKey));
            Assert.Equal("High Score: 40", handler.highScoreText.text);
            Assert.Equal(1, events);
        }

        /// <summary>
        /// This class does not derive from AppTest, so this forwards to AppTest.Make.
        /// </summary>
        static T Make<T>(string name) where T : Component => AppTest.Make<T>(name);
    }
}
