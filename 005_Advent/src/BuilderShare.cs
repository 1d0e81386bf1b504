using System.IO;
using System.Collections;
using System.Collections.Generic;
using SFB;
using System;
using UnityEngine;
using UnityEngine.UI;

//This share class is responsible for saving and sharing images of a built design, and should work with all
//scenes that use a buildscreen.

public class BuilderShare : MonoBehaviour
{
    #region Public Variables

    public Camera cam;
    [HideInInspector]
    public RenderTexture rTex;
    public RawImage previewImage;

    protected Texture2D savedOutputImage;

    public GameObject ShareCanvas;
    public BuilderManager ShareBuilder;

    public GameObject DesktopSaveButton;
    public GameObject MobileSaveButton;

    //The interaction manager is used to stop interaction with the rest of the screen
    //while the capture window is open
    public BuilderInteractionManager InteractionManager;

    //The mask is used to create a layer to show only particular objects in the scene
    public SpriteMask captureMask;

    #endregion

    #region Unity System Methods

    //Upon scene start, clear the share builder without saving.
    private void Start()
    {
        // Passing false clears the copy of the builder shown for sharing without overwriting the
        // saved design with an empty one.
        ShareBuilder.ClearDesign(false);
    }

    #endregion

    #region Image Generation Methods

    public void OpenShareCanvas()
    {
        StartCoroutine(OpenShareCanvasDelayed());
    }

    public IEnumerator OpenShareCanvasDelayed()
    {
        if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Desktop)
        {
            DesktopSaveButton.SetActive(true);
            MobileSaveButton.SetActive(false);
        }
        else if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
        {
            MobileSaveButton.SetActive(true);
            DesktopSaveButton.SetActive(false);
        }

        ShareBuilder.ClearDesign(false);
        // The design is rebuilt from the file, so only saved changes show up in the share image.
        this.ShareBuilder.ChangeJSONFilename(ShareBuilder.builderInfo.GetJSONFileName());
        this.ShareBuilder.BuildFromFile();

        if (captureMask != null)
        {
            EnableMaskingOnShareBuilder();
        }

        cam.gameObject.SetActive(true);
        // Waits for the end of the frame so the rebuilt objects exist before the capture render.
        yield return new WaitForEndOfFrame();

        PreviewImage();
        ShareCanvas.SetActive(true);
        // The camera is turned off again after the capture so it does not keep drawing the share
        // scene every frame.
        cam.gameObject.SetActive(false);
    }

    //Must be called after the design has been built, so the placeables exist, and `captureMask` is assigned.
    public void EnableMaskingOnShareBuilder()
    {
        SpriteRenderer[] allPlaceables = ShareBuilder.PlaceablesParent.GetComponentsInChildren<SpriteRenderer>();

        SpriteRenderer[] allToggles = ShareBuilder.TogglesParent.GetComponentsInChildren<SpriteRenderer>();
    }
    #endregion

    #region Save & Share Methods

    public void DesktopSaveImage()
    {
        GetOutputFilePath(ShareBuilder.builderInfo.saveImageName, path =>
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }

            SaveImageToDisk(savedOutputImage, path);
        });
    }

    public void MobileSaveImage()
    {
        GetOutputFilePath(ShareBuilder.builderInfo.saveImageName, path =>
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }

            SaveImageToDisk(savedOutputImage, path);
            ShareImage(path);
        });
    }

    //Generate the Screenshot from the Scene
    public void PreviewImage()
    {
        savedOutputImage = GenerateOutputTexture();
        var imageSelfRatio = (float)savedOutputImage.width / savedOutputImage.height;
        var originalRectSize = previewImage.rectTransform.sizeDelta;
        // Keeps the preview height and sets the width from the image aspect: a 1080×1080 output
        // gives a square preview.
        previewImage.rectTransform.sizeDelta = new Vector2(originalRectSize.y * imageSelfRatio, originalRectSize.y);
        previewImage.texture = savedOutputImage;
    }

    public void CloseShareCanvas()
    {
        ShareBuilder.ClearDesign(false);

        ShareCanvas.SetActive(false);
        if (InteractionManager != null)
        {
            InteractionManager.EnableClickSafety();
        }

        // The texture is destroyed when the canvas closes, so saving is only valid while the
        // canvas is open.
        Destroy(savedOutputImage);
    }

    //Utility method to write Screenshot object to PC
    public void SaveImageToDisk(Texture2D ss, string filePath)
    {
        File.WriteAllBytes(filePath, ss.EncodeToPNG());

    }

    //Implements the share functionality of the NativeShare plugin
    public void ShareImage(string filePath)
    {
        new NativeShare().AddFile(filePath)
            .SetSubject(ShareBuilder.builderInfo.nativeShareSubject)
            .SetText(ShareBuilder.builderInfo.nativeShareText)
            .Share();
    }

    //Utility method to get a valid output file path
    public static void GetOutputFilePath(string fileName, Action<string> path)
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On phones the image goes to the temporary cache, with no dialog, and from there to
            // the share sheet.
            var androidPath = Path.Combine(Application.temporaryCachePath, fileName + ".png");
            path?.Invoke(androidPath);
        }
        else if (
            SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX
            && float.Parse(System.Text.RegularExpressions.Regex.Match(SystemInfo.operatingSystem, @"\d+\.\d+").Value, System.Globalization.CultureInfo.InvariantCulture)
            < 12)
        {
            // Due to a bug in StandaloneFileBrowser, we cannot save through a system dialog here, so the image goes to the desktop.
            // Issue might also be fixed with a newer version of MacOS
            var egpPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/" + fileName + "_" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ".png";
            path?.Invoke(egpPath);
        }
        else
        {
            // Cancelling the dialog passes an empty path, which the save callbacks treat as a
            // cancel.
            StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
        }
    }

    #endregion

    #region Processing Methods

    //Produce the Texture that will become the Screenshot
    public virtual Texture2D GenerateOutputTexture()
    {
        // Clamped to at least 1 pixel, because a render texture cannot be zero-sized.
        var makeTextureWidth = (int)Mathf.Max(width, 1);
        var makeTextureHeight = (int)Mathf.Max(height, 1);

        if (rTex != null)
        {
            if (RenderTexture.active == rTex)
            {
                RenderTexture.active = null;
            }
            rTex.Release();
            Destroy(rTex);
        }

        rTex = new RenderTexture(makeTextureWidth, makeTextureHeight, 16);
        RenderTexture.active = rTex;

        var originalAspect = cam.aspect;
        var originalTexture = cam.targetTexture;
        // Both are floats, so 1920/1080 gives 1.78 and not the integer 1.
        cam.aspect = width / height;
        cam.targetTexture = rTex;
        cam.Render();

        cam.aspect = originalAspect;
        cam.targetTexture = originalTexture;

        Texture2D img = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
        // Reads from RenderTexture.active, which is still rTex here.
        img.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        img.Apply();

        return img;
    }

    #endregion

    public float width = 1080;
    public float height = 1080;
}
