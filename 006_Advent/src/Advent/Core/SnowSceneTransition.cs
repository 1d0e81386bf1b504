/*
 * Plays the snow transition. Snow particles are drawn by a dedicated camera into a screen-sized
 * RenderTexture shown on a RawImage. A white overlay fades in or out over them, with a darkening
 * layer underneath. The overlay blocks input while a fade runs. LoaderManager waits
 * TotalFadeInTime or TotalFadeOutTime before moving on.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
namespace Advent.Core {
public class SnowSceneTransition : MonoBehaviour
    {
        public Image fadeOverlay;
        public Image darkeningOverlay;
        public ParticleSystem fadeEffectSnowParticles;
        public float fadeTime;
        public float snowRate;
        public float snowwait;

        public Color darkenColor;
        public float darkenTime;

        /// <summary>
        /// For example, snowwait 1 and fadeTime 2 give a 3 second fade.
        /// </summary>
        public float TotalFadeInTime { get { return snowwait + fadeTime; } }
        public float TotalFadeOutTime { get { return snowwait + fadeTime; } }

        public Camera renderCamera;
        public RawImage renderImage;
        private RenderTexture rt;
        
        void InitializeRT()
        {
            if (renderCamera != null && renderImage != null)
            {
                // A new render texture at screen size is made on every fade, and the previous one
                // is released first; the last one is released in OnDestroy.
                if (rt != null)
                {
                    renderCamera.targetTexture = null;
                    rt.Release();
                    Destroy(rt);
                }
                renderImage.texture = renderCamera.targetTexture = rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
                renderImage.enabled = true;
                renderCamera.enabled = true;
            }
        }

        void Update()
        {
            // The camera and image run only while particles exist. When the snow dies out, they
            // switch off until the next fade.
            renderImage.enabled = renderCamera.enabled = fadeEffectSnowParticles.particleCount != 0;
        }

        void OnDestroy()
        {
            if (rt != null)
            {
                rt.Release();
            }
        }

        public void FadeInToWhite()
        {
            EnableScreenBlock();
            InitializeRT();
            StartCoroutine(fadetowhite());
        }

        /// <summary>
        /// Snow and darkening start first. After snowwait, the overlay fades to white over
        /// fadeTime, then the snow stops and input is unblocked.
        /// </summary>
        System.Collections.IEnumerator fadetowhite()
        {
            TurnOnSnow();
            darkeningOverlay.DOColor(darkenColor, darkenTime);
            yield return new WaitForSeconds(snowwait);
            fadeOverlay.DOColor(Color.white, fadeTime).OnComplete(() =>
            {
                TurnOffSnow();
                DisableScreenBlock();
            });
        }

        public void FadeOutFromWhite()
        {
            EnableScreenBlock();
            InitializeRT();
            StartCoroutine(fadeoutfromwhite());
        }

        System.Collections.IEnumerator fadeoutfromwhite()
        {
            TurnOnSnow();
            // Pre-simulating one second puts snow on screen immediately, so the fade-out starts
            // already snowing.
            fadeEffectSnowParticles.Simulate(1);
            fadeEffectSnowParticles.Play();
            darkeningOverlay.color = darkenColor;
            // The overlay fades to transparent over the whole fadeTime + snowwait. The darkening
            // is cleared only after snowwait.
            fadeOverlay.DOColor(new Color(1, 1, 1, 0), fadeTime + snowwait).OnComplete(() =>
            {
                TurnOffSnow();
                DisableScreenBlock();
            });
            yield return new WaitForSeconds(snowwait);
            darkeningOverlay.DOColor(Color.clear, darkenTime);
        }

        void TurnOnSnow()
        {
            var em = fadeEffectSnowParticles.emission;
            em.rateOverTime = snowRate;
        }

        void TurnOffSnow()
        {
            var em = fadeEffectSnowParticles.emission;
            em.rateOverTime = 0;
        }

        void EnableScreenBlock()
        {
            fadeOverlay.raycastTarget = true;
        }

        void DisableScreenBlock()
        {
            fadeOverlay.raycastTarget = false;
        }

        void TurnOnRTAndCamera()
        {
            renderImage.enabled = renderCamera.enabled = true;
        }

        void TurnOffRTAndCamera()
        {
            renderImage.enabled = renderCamera.enabled = false;
        }
    }
}
