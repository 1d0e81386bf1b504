/*
 * Plays a list of particle systems and can optionally route a camera through a screen-sized
 * RenderTexture that a RawImage displays. The texture is created on the first PlayParticles call
 * and reused afterwards, and OnDestroy detaches and frees it. A separate ending canvas is shown
 * and hidden on request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class games_particleSequencer : MonoBehaviour
{
    public Camera renderCamera;
    public RawImage renderImage;
    public GameObject endingParticleCanvas;

    RenderTexture rt;
    public List<ParticleSystem> ParticlesToPlay;

    public void PlayParticles()
    {
        if (renderCamera != null && renderImage != null)
        {
            if (rt == null)
            {
                // The texture takes the screen size at the moment of the first call and has a
                // 16-bit depth buffer.
                rt = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
                renderCamera.targetTexture = rt;
                renderImage.texture = rt;
            }
            renderImage.enabled = true;
            renderCamera.enabled = true;
        }

        foreach (ParticleSystem ps in ParticlesToPlay)
        {
            ps.Play();
        }
    }

    public void ShowEndingParticle()
    {
        endingParticleCanvas.SetActive(true);
    }

    public void HideEndingParticle()
    {
        endingParticleCanvas.SetActive(false);
    }

    private void OnDestroy()
    {
        if (rt != null)
        {
            // The texture is detached from the camera and the image before it is released and
            // destroyed, so neither is left referencing it.
            renderCamera.targetTexture = null;
            if (renderImage != null)
            {
                renderImage.texture = null;
            }
            rt.Release();
            Destroy(rt);
        }
    }
}
