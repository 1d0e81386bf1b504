/*
 * Renders the snowflake through a dedicated camera into an off-screen texture, shows it in the
 * share canvas and writes it out as PNG. OpenShareCanvas switches the snowflake canvas to camera
 * space so the capture camera draws it, captures the preview, then restores overlay mode and turns
 * the camera off again. Both save buttons write the texture kept in savedOutputImage.
 * GetOutputFilePath picks a path for the platform and passes it to a callback, and the mobile save
 * then hands the file to NativeShare. CloseShareCanvas destroys the texture, so a save needs a
 * fresh OpenShareCanvas first.
 */
using Advent.Core;
using System;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using System.Text.RegularExpressions;

public class SnowflakeMakerShare : MonoBehaviour
{
    public Camera cam;
    /// <summary>
    /// Recreated on every capture, and the previous one is released first.
    /// </summary>
    [HideInInspector] public RenderTexture rTex;
    public UnityEngine.UI.RawImage previewImage;
    private Texture2D savedOutputImage;
    public GameObject ShareCanvas;
    public SnowflakeMakerManager ShareSnowflake;
    public Canvas snowflakeCanvas;

    public GameObject DesktopSaveButton;
    public GameObject MobileSaveButton;

    // Start is called before the first frame update
    private void Start()
    {

    }

    public void PrepSnowflakeCanvasForCapture()
    {
        // An overlay canvas is not drawn by any camera. Switching to ScreenSpaceCamera with cam as
        // worldCamera lets cam render the UI into the capture.
        snowflakeCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        snowflakeCanvas.worldCamera = cam;
    }

    public void ResetSnowflakeCanvasAfterCapture()
    {
        snowflakeCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
    }

    public void OpenShareCanvas()
    {   //consider platform independence here in the future.
        // Device types other than desktop and handheld leave both buttons as they were.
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

        //prep cam and canvas for snapshot
        cam.gameObject.SetActive(true);
        PrepSnowflakeCanvasForCapture();

        //Take snapshot from camera and preview it.
        PreviewImage();

        ShareCanvas.SetActive(true);

        //undo camera and canvas prep so all is well
        ResetSnowflakeCanvasAfterCapture();
        cam.gameObject.SetActive(false);
    }

    public void DesktopSaveImage()
    {
        // A null or empty path means the save dialog was cancelled.
        GetOutputFilePath("saveimage_snowflake", (string path) => {

            if(string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }
            SaveImageToDisk(savedOutputImage, path);
        });
    }

    public void MobileSaveImage()
    {
        GetOutputFilePath("saveimage_snowflake", (string path) => {

            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }
            SaveImageToDisk(savedOutputImage, path);

            // Sharing happens only after the file is written, so the share sheet gets an existing
            // file.
            ShareImage(path);
        });
    }

    public void PreviewImage()
    {
        savedOutputImage = GenerateOutputTexture();

        // The preview keeps its height, and its width follows the capture aspect: a 1080 by 1080
        // capture with a 400-high preview gives 400 by 400.
        float aspect = (float)savedOutputImage.width / (float)savedOutputImage.height;

        Vector2 sizeDelta = previewImage.rectTransform.sizeDelta;
        previewImage.rectTransform.sizeDelta = new Vector2((sizeDelta.y) * aspect, (sizeDelta.y));

        previewImage.texture = savedOutputImage;
    }

    public void CloseShareCanvas()
    {
        ShareCanvas.SetActive(false);
        // Frees the captured texture's memory once the canvas closes.
        Destroy(savedOutputImage);
    }

    public void SaveImageToDisk(Texture2D ss, string filePath)
    {   
        File.WriteAllBytes(filePath, ss.EncodeToPNG());
    }

    public void ShareImage(string filePath)
    {
        new NativeShare().AddFile(filePath).SetSubject("Holiday Countdown App").SetText("I made this snowflake in the Holiday Countdown App").Share();
    }

    public static void GetOutputFilePath(string fileName, Action<string> path)
    {   //consider platform independence here in the future.
        // On Android and iOS the file goes to the temporary cache folder, where it can be passed
        // to the share sheet.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string androidFileName = Path.Combine(Application.temporaryCachePath, fileName + ".png");
            path?.Invoke(androidFileName);
        }
        else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
        {
            // The first "major.minor" number in the OS string is parsed with the invariant
            // culture, so '.' is read as the decimal point. Below 12, the file is written to the
            // desktop with a Unix-seconds suffix and no dialog.
            if (float.Parse(Regex.Match(SystemInfo.operatingSystem, @"\d+\.\d+").Value, CultureInfo.InvariantCulture) < 12f)
            {
                string osFileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/" + fileName + "_" + DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() + ".png";
                path?.Invoke(osFileName);
            }
            else
            {
                // The async save panel opens in the Pictures folder and passes the chosen path, or
                // an empty one if cancelled, to the callback.
                SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
            }
        }
        else
        {
            SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
        }
    }

    public Texture2D GenerateOutputTexture()
    {
        // Each side is clamped to at least one pixel for the render texture.
        int wid = (int)Mathf.Max(width, 1);
        int hei = (int)Mathf.Max(height, 1);

        if (rTex != null)
        {
            rTex.Release();
            Destroy(rTex);
        }
        rTex = new RenderTexture(wid, hei, 16);
        // The active render texture is kept so it can be restored after the capture.
        RenderTexture origActive = RenderTexture.active;
        RenderTexture.active = rTex;

        //original camera parameters
        float origAspect = cam.aspect;
        RenderTexture origRendTexture = cam.targetTexture;

        //cam parameter re-assignment
        cam.aspect = width / height;
        cam.targetTexture = rTex;
        // The camera renders once, right away, into rTex with the temporary aspect and target.
        cam.Render();

        //cam parameter reset.
        cam.aspect = origAspect;
        cam.targetTexture = origRendTexture;

        // RGB24 drops alpha, so the PNG has no transparency.
        Texture2D returnImage = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);

        // ReadPixels copies from RenderTexture.active, which is why rTex is made active before and
        // the old one restored after.
        returnImage.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        returnImage.Apply();
        RenderTexture.active = origActive;

        return returnImage;
    }

    public float width = 1080;
    public float height = 1080;
}
