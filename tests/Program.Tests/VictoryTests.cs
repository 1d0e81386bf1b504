/*
 * Tests the victory animation controller together with a canvas group and a particle sequencer
 * built in the same scene. Dispatching VictoryAnimationTriggered through EventManager makes the
 * controller show the canvas, fade it in after its wait, and then start every particle system. The
 * sequencer's render camera and raw image share one render texture. A second test checks that the
 * wait is kept when there is no canvas, and that a destroyed controller no longer reacts to the
 * event.
 */
using System.Collections.Generic;
using Advent.Core;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class VictoryTests : AppTest
    {
        static games_particleSequencer Sequencer(string name)
        {
            var seq = Make<games_particleSequencer>(name);
            seq.renderCamera = Make<Camera>("Camera", seq);
            seq.renderImage = Make<RawImage>("Image", seq);
            seq.ParticlesToPlay = new List<ParticleSystem> { Make<ParticleSystem>("Snow", seq), Make<ParticleSystem>("Stars", seq) };
            return seq;
        }

        /// <summary>
        /// Sets the wait before fading, the fade length and the wait after the fade, all in
        /// seconds.
        /// </summary>
        static VictoryAnimationController Controller(CanvasGroup cg, float wait, float fade, float after)
        {
            var victory = Make<VictoryAnimationController>("Victory");
            victory.cg = cg;
            victory.waitTime = wait;
            victory.fadeDuration = fade;
            victory.afterFadeCompleteWaitTime = after;
            return victory;
        }

        [Fact]
        public void VictoryEventFadesTheCanvasInThenPlaysTheParticles()
        {
            var (cg, seq) = Engine.Build(() =>
            {
                var canvas = Make<CanvasGroup>("Victory Canvas");
                canvas.gameObject.SetActive(false);
                Controller(canvas, 0.5f, 1f, 1f);
                return (canvas, Sequencer("Particles"));
            });
            // The event is dispatched only after one frame has run.
            Engine.RunFrames(1);

            EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new object());
            Assert.True(cg.gameObject.activeSelf);
            Assert.Equal(0f, cg.alpha);
            Engine.Tick(1f);
            // Worked timing: 1 s after the event, the 0.5 s wait and half of the 1 s fade have
            // passed, so alpha is near 0.5. By 1.6 s the fade has ended at 1.5 s and the particles
            // are running.
            Assert.InRange(cg.alpha, 0.4f, 0.6f);
            Assert.False(seq.ParticlesToPlay[0].isPlaying);
            Engine.Tick(0.6f);
            Assert.Equal(1f, cg.alpha);
            Assert.All(seq.ParticlesToPlay, p => Assert.True(p.isPlaying));
            Assert.True(seq.renderImage.enabled && seq.renderCamera.enabled);
            Assert.Same(seq.renderCamera.targetTexture, seq.renderImage.texture);
            Assert.NotNull(seq.renderImage.texture);
        }

        [Fact]
        public void WithoutACanvasTheWaitIsKeptAndAGoneControllerNoLongerListens()
        {
            var (victory, seq) = Engine.Build(() => (Controller(null, 1f, -1f, 0f), Sequencer("Particles")));
            Engine.RunFrames(1);
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered");
            // With a 1 s wait nothing plays at 0.9 s, and the particles run by 1.1 s, even with a
            // null canvas and a negative fade.
            Engine.Tick(0.9f);
            Assert.False(seq.ParticlesToPlay[0].isPlaying);
            Engine.Tick(0.2f);
            Assert.True(seq.ParticlesToPlay[0].isPlaying);

            seq.ParticlesToPlay[0].Stop();
            // Destroying the controller takes a frame; after that, a new event must start nothing
            // within 1.5 s.
            Object.Destroy(victory.gameObject);
            Engine.RunFrames(1);
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered");
            Engine.Tick(1.5f);
            Assert.False(seq.ParticlesToPlay[0].isPlaying);
        }
    }
}
