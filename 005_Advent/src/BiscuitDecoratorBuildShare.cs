/*
 * Renders a decorated biscuit to a texture and shows the share screen.
 * GenerateImageFromBuilderData rebuilds the design on the inherited share builder and switches the
 * capture camera on for a frame. It then renders offscreen through GenerateOutputTexture and hands
 * the texture to an optional callback. OpenShareCanvas instead fills the share canvas with a
 * supplied texture and level card, then previews and reveals it. The capture camera is switched
 * off again after each capture or preview.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BiscuitDecoratorBuildShare : BuilderShare
{
    [Header("Share Components"), SerializeField] private LevelSelectCard infoCard;
    [SerializeField] private RawImage biscuitImage;
    private void Start()
    {
        // Gives the capture camera a depth one below the main camera, so it renders before the
        // main camera whenever both are active.
        cam.depth = Camera.main.depth - 1;
    }

    public void GenerateImageFromBuilderData(BiscuitDecoratorDataObject data, Action<Texture2D> callback = null)
    {
        StartCoroutine(GenerateImageDelayed(data, callback));
    }
    
    public IEnumerator GenerateImageDelayed(BiscuitDecoratorDataObject data, Action<Texture2D> callback = null)
    {
        // The previous capture is destroyed first, so a texture handed to an earlier callback
        // can't be used after this runs.
        if (savedOutputImage)
        {
            Destroy(savedOutputImage);
        }
        // The cast throws if the inherited builder is not this biscuit builder type.
        BiscuitDecoratorBuilderManager builder = (BiscuitDecoratorBuilderManager)ShareBuilder;
        builder.SetBiscuit(data.biscuitVersion);
        builder.BuildFromDataObject(data);

        cam.gameObject.SetActive(true);
        // Yields at least one frame between rebuilding the design and rendering it.
        yield return new WaitForSeconds(0.001f);
        savedOutputImage = GenerateOutputTexture();
        cam.gameObject.SetActive(false);
        
        if (callback != null)
        {
            callback(savedOutputImage);
        }
    }
    
    public void OpenShareCanvas(int level, Texture2D userTexture)
    {
        StartCoroutine(OpenShareCanvasDelayed(level, userTexture));
    }

    public IEnumerator OpenShareCanvasDelayed(int level, Texture2D userTexture)
    {
        // Other device types leave both save buttons as they were.
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            DesktopSaveButton.SetActive(true);
            MobileSaveButton.SetActive(false);
        }
        else if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            MobileSaveButton.SetActive(true);
            DesktopSaveButton.SetActive(false);
        }
        
        biscuitImage.texture = userTexture;
        infoCard.SetupCard(level);
        if(captureMask != null)
        {
            EnableMaskingOnShareBuilder();
        }

        cam.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        PreviewImage();
        ShareCanvas.SetActive(true);
        cam.gameObject.SetActive(false);
    }

    public override Texture2D GenerateOutputTexture()
    {
        int rWidth = (int)Mathf.Max(width, 1);
        int rHeight = (int)Mathf.Max(height, 1);
        // Only one render texture is kept; the old one is released and destroyed before a new one
        // is made.
        if (rTex != null)
        {
            rTex.Release();
            Destroy(rTex);
        }
        rTex = new RenderTexture(rWidth, rHeight, 16);
        RenderTexture previousActive = RenderTexture.active;
        // ReadPixels below copies from the active render texture, so rTex is made active here and
        // the previous one is restored at the end.
        RenderTexture.active = rTex;
        float originalAspect = cam.aspect;
        RenderTexture originalTexture = cam.targetTexture;
        // Aspect and target are swapped only for this render and put back straight after.
        cam.aspect = width / height;
        cam.targetTexture = rTex;
        cam.Render();
        cam.aspect = originalAspect;
        cam.targetTexture = originalTexture;
        Texture2D rTexConverted = new Texture2D(rTex.width, rTex.height, TextureFormat.ARGB32, false);
        rTexConverted.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        rTexConverted.Apply();
        RenderTexture.active = previousActive;
        return rTexConverted;
    }
}
