/*
 * Checks two screen features by driving the engine tick by tick. The first test builds a screen
 * controller with a fade transition and two screens. A switch component on the title screen then
 * starts a transition, and the test checks each stage: the overlay blocks input and fades in, the
 * screen changes after the snow wait, the switch event runs once, and the overlay fades back out.
 * The second test checks that the pastime music button pauses and resumes its player, swaps the
 * icon sprite, and stores the choice in PlayerPrefs while the main music player's mixer volume
 * stays at zero.
 */
using Advent.Core;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class GameScreenTests : AppTest
    {
        [Fact]
        public void ASwitchComponentFadesToItsScreenRunsItsEventAndFadesBack()
        {
            GameScreenController controller = null;
            GameScreen title = null, game = null;
            GameScreenSwitchComponent play = null;
            int switched = 0;
            // Objects are made inside Engine.Build and kept in captured locals so the assertions
            // after the build can reach them.
            Engine.Build(() =>
            {
                controller = Make<GameScreenController>("Screens");
                var transition = controller.screenTransition = Make<ScreenTransition>("Transition");
                transition.fadeOverlay = Make<Image>("Fade", transition);
                // The overlay starts clear and ignores raycasts, so the later assertions show the
                // transition itself turning input blocking on and then off again.
                transition.fadeOverlay.color = Color.clear;
                transition.fadeOverlay.raycastTarget = false;
                transition.darkeningOverlay = Make<Image>("Darken", transition);
                transition.fadeEffectSnowParticles = Make<ParticleSystem>("Snow", transition);
                transition.renderCamera = Make<Camera>("Render Camera", transition);
                transition.renderImage = Make<RawImage>("Render", transition);
                // With a fade of 0.5 s and a snow wait of 0.25 s, the swap is due at 0.75 s. After
                // 0.5 s of ticks the overlay is opaque but the title is still shown. After another
                // 0.3 s (0.8 s in all) the game screen has replaced it.
                transition.fadeTime = 0.5f;
                transition.snowwait = 0.25f;
                title = Make<GameScreen>("Title");
                title.id = "Title";
                game = Make<GameScreen>("Game");
                game.id = "Game";
                controller.gameScreens = new[] { title, game };
                play = Make<GameScreenSwitchComponent>("Play Button", title);
                // The lowercase "game" still brings up the screen whose id is "Game", as the
                // assertions after the switch show.
                play.sceneToSwitchTo = "game";
                play.onScreenSwitch = new UnityEvent();
                play.onScreenSwitch.AddListener(() => switched++);
            });
            // Two frames let the controller settle its first state: the first screen in
            // gameScreens is active and the other is hidden.
            Engine.RunFrames(2);
            Assert.True(title.gameObject.activeSelf);
            Assert.False(game.gameObject.activeSelf);

            // The overlay blocks raycasts as soon as the switch starts, before any time has
            // passed.
            play.SwitchToScene();
            Assert.True(controller.screenTransition.fadeOverlay.raycastTarget);
            Engine.Tick(0.5f);
            Assert.Equal(1f, controller.screenTransition.fadeOverlay.color.a, 3);
            Assert.True(title.gameObject.activeSelf);
            // A GoToScreen call made during the fade does not redirect the transition that is
            // already running; the game screen still comes up next.
            controller.GoToScreen("Title");
            Engine.Tick(0.3f);
            Assert.True(game.gameObject.activeSelf);
            Assert.False(title.gameObject.activeSelf);
            Assert.Equal(1, switched);
            // One more second covers the fade-out, which leaves the overlay transparent and lets
            // clicks through again.
            Engine.Tick(1f);
            Assert.Equal(0f, controller.screenTransition.fadeOverlay.color.a, 3);
            Assert.False(controller.screenTransition.fadeOverlay.raycastTarget);
            Assert.True(game.gameObject.activeSelf);
        }

        [Fact]
        public void ThePastimeMusicButtonPausesAndPlaysTheGameMusicRememberingTheChoiceOverTheQuietenedMusicPlayer()
        {
            // Setting the play-on-awake preference to 1 makes the pastime player start on its own.
            // The mixer volume is set to 1 so that the later reading of 0 shows the main music has
            // been quietened.
            PlayerPrefs.SetInt(PastimeMusicPlayer.PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 1);
            MusicPlayer.instance.audioMixer.SetFloat("MusicPlayerScriptedVolumeControl", 1f);
            PastimeMusicButton button = null;
            PastimeMusicPlayer player = Engine.Build(() =>
            {
                var p = Make<PastimeMusicPlayer>("Pastime Music");
                button = Make<PastimeMusicButton>("Music Button");
                button.musicButtonIcon = button.gameObject.AddComponent<Image>();
                button.musicOnSprite = new Sprite { name = "on" };
                button.musicOffSprite = new Sprite { name = "off" };
                return p;
            });
            // 1.2 s of ticks lets the player start up and the button pick its "on" sprite.
            Engine.Tick(1.2f);
            Assert.True(player.musicSource.isPlaying);
            Assert.Equal("on", button.musicButtonIcon.sprite.name);
            MusicPlayer.instance.audioMixer.GetFloat("MusicPlayerScriptedVolumeControl", out float volume);
            Assert.Equal(0f, volume, 3);

            // Each click toggles the player: the first pauses it, shows "off" and stores 0; the
            // second resumes it and stores 1.
            button.onClick();
            Assert.False(player.musicSource.isPlaying);
            Assert.Equal("off", button.musicButtonIcon.sprite.name);
            Assert.Equal(0, PlayerPrefs.GetInt(PastimeMusicPlayer.PASTIME_MUSIC_PLAYER_PLAYONAWAKE));
            button.onClick();
            Assert.True(player.musicSource.isPlaying);
            Assert.Equal(1, PlayerPrefs.GetInt(PastimeMusicPlayer.PASTIME_MUSIC_PLAYER_PLAYONAWAKE));
        }
    }
}
