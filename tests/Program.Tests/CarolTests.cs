/*
 * Builds a MusicSequencer scene from scratch and runs it with simulated time and input. The scene
 * has two clickable characters, a stage controller, curtains and a carol button that fades in. The
 * constructor registers the scene builder and opens it, so the stage field and the kids array
 * point at the same live characters in each test. Clips run at 100 frames per second, so their
 * frame counts set how long each animation lasts. The tests tick just past those lengths before
 * they check states, sounds and the carol button's alpha and interactability.
 */
using System.Linq;
using FTRuntime;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class CarolTests : AppTest
    {
        MusicSequencerController stage;
        MusicSequencerCharacter[] kids;

        public CarolTests()
        {
            Scene("MusicSequencer", () =>
            {
                MainCamera();
                Make<EventSystem>("EventSystem");
                // The characters sit at x = -1.5 and x = 1.5 (i * 3 - 1.5) and each has its own
                // collider, so a click projected onto one position hits only that character.
                kids = Enumerable.Range(0, 2).Select(i =>
                {
                    var kid = Make<MusicSequencerCharacter>("Kid " + i);
                    kid.transform.position = new Vector3(i * 3 - 1.5f, 0, 0);
                    kid.gameObject.AddComponent<BoxCollider>();
                    kid.idle = Clip("Idle", kid, 10);
                    kid.playing = Clip("Playing", kid, 30);
                    kid.carolling = Clip("Carolling", kid, 500);
                    kid.playingClip = Prefabs.Clip("bell" + i);
                    return kid;
                }).ToArray();
                stage = Make<MusicSequencerController>("Stage");
                stage.younglings = kids;
                stage.carollingSong = Prefabs.Clip("carol");
                stage.applauseSound = Prefabs.Clip("applause");
                stage.curtains = Clip("Curtains", stage, 20);
                stage.openCurtainsDelay = 0.5f;
                stage.carolButtonOpeningFadeDelay = 1f;
                stage.introBlocker = Make<Image>("Intro Blocker").gameObject;
                stage.carolButtonCG = Make<CanvasGroup>("Carol Button");
                stage.carolButton = stage.carolButtonCG.gameObject.AddComponent<Button>();
                stage.carolButton.onClick.AddPersistentListener(stage, "PlayChristmasCarol");
            });
            Open("MusicSequencer");
        }

        /// <summary>
        /// Every clip gets frameRate 100, so its length in seconds is frames / 100: idle lasts 0.1
        /// s, playing 0.3 s, carolling 5 s and the 20 curtain frames 0.2 s.
        /// </summary>
        static SwfClipController Clip(string name, Component parent, int frames)
        {
            var controller = Make<SwfClipController>(name, parent);
            var clip = controller.gameObject.AddComponent<SwfClip>();
            clip.frameCount = frames;
            clip.frameRate = 100f;
            return controller;
        }

        /// <summary>
        /// Searches every AudioSource, inactive ones included through the true argument, and skips
        /// sources without a clip.
        /// </summary>
        static bool Playing(string clip) => Object.FindObjectsOfType<AudioSource>(true).Any(s => s.clip != null && s.clip.name == clip && s.isPlaying);

        /// <summary>
        /// Moves the mouse onto the target's screen projection and holds the button for one frame;
        /// the release is seen on the next frame the caller runs.
        /// </summary>
        void ClickOn(Component target)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.Press(KeyCode.Mouse0);
            Engine.Frame();
            Input.Release(KeyCode.Mouse0);
        }

        [Fact]
        public void TheCurtainsOpenAndAClickedCharacterPlaysItsPartThenGoesIdle()
        {
            Assert.False(stage.curtains.isPlaying);
            // Two seconds clears the 0.5 s curtain delay plus the 1 s button fade delay, so the
            // intro blocker must be gone and the button fully visible.
            Engine.Tick(2f);
            Assert.False(stage.introBlocker.activeSelf);
            Assert.Equal(1f, stage.carolButtonCG.alpha);

            ClickOn(kids[1]);
            Assert.Equal(MusicSequencerCharacter.CharacterState.Playing, kids[1].currentState);
            Assert.Equal(MusicSequencerCharacter.CharacterState.Idle, kids[0].currentState);
            Assert.True(kids[1].playing.gameObject.activeSelf);
            Assert.False(kids[1].idle.gameObject.activeSelf);
            Assert.True(Playing("bell1"));
            Engine.Frame();
            Assert.False(stage.carolButton.interactable);
            // 0.4 s is past the 0.3 s playing clip, so the character must be idle again, and one
            // more frame makes the button interactable.
            Engine.Tick(0.4f);
            Assert.Equal(MusicSequencerCharacter.CharacterState.Idle, kids[1].currentState);
            Engine.Frame();
            Assert.True(stage.carolButton.interactable);
        }

        [Fact]
        public void TheCarolPlaysEveryPartWithTheSongAndEndsWithApplause()
        {
            Assert.True(PlayGame("MusicSequencer"));
            Engine.Tick(2f);
            Click(stage.carolButton);
            Assert.All(kids, k => Assert.Equal(MusicSequencerCharacter.CharacterState.Carolling, k.currentState));
            Assert.True(Playing("carol"));
            ClickOn(kids[0]);
            Assert.Equal(MusicSequencerCharacter.CharacterState.Carolling, kids[0].currentState);
            // One second into the carol the button has faded to alpha 0 and no applause has
            // started.
            Engine.Tick(1f);
            Assert.Equal(0f, stage.carolButtonCG.alpha);
            Assert.False(Playing("applause"));
            Engine.Tick(3.8f);
            Assert.True(Playing("applause"));
            // This check comes at 5.8 s, past the 5 s carolling clip, so every character is idle
            // and the button is back at full alpha.
            Engine.Tick(1f);
            Assert.All(kids, k => Assert.Equal(MusicSequencerCharacter.CharacterState.Idle, k.currentState));
            Assert.Equal(1f, stage.carolButtonCG.alpha);
        }
    }
}
