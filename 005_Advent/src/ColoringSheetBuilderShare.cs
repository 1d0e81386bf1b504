/*
 * Renders a dedicated camera into an offscreen texture to capture the coloring sheet, shows that
 * capture in a preview, and saves or shares it. Opening the share canvas stores the capture in
 * savedOutputImage. The desktop and mobile save handlers later write that same texture as PNG, so
 * they depend on the canvas having been opened and not yet closed. Output paths come from
 * GetOutputFilePath: a cache file on Android and iOS, a timestamped Desktop file on macOS below
 * 12, and a native save dialog elsewhere.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using Image = UnityEngine.UI.Image;

public class ColoringSheetBuilderShare : MonoBehaviour
{
    public Camera cam;
    [HideInInspector]
    public RenderTexture rTex;
    public float width = 1080;
    public float height = 1080;

    public RawImage previewImage;

    private Texture2D savedOutputImage;
  
    public GameObject ShareCanvas;
    public ColoringSheetInteractionManager coloringSheetInteractionManager;
    public RawImage shareCanvasRawImage;
    public GameObject DesktopSaveButton;
    public GameObject MobileSaveButton;
    public SpriteMask captureMask;

    public void OpenShareCanvas()
    {
        StartCoroutine(OpenShareCanvasDelayed());
    }

    public IEnumerator OpenShareCanvasDelayed()
    {
        // Only Desktop and Handheld device types are handled; any other type leaves both buttons
        // as they were.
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

        shareCanvasRawImage.texture = coloringSheetInteractionManager.GetColoringSheetRenderTexture;

        // The capture camera is switched on only for the synchronous render inside PreviewImage
        // and switched off again right after.
        cam.gameObject.SetActive(true);
        PreviewImage();
        ShareCanvas.SetActive(true);
        cam.gameObject.SetActive(false);

        yield return new WaitForEndOfFrame();
    }

    public void DesktopSaveImage()
    {
        GetOutputFilePath(coloringSheetInteractionManager.ScreenshotFileName, path => 
        {
            // A null or empty path is treated as a cancelled save, and nothing is written.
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
        GetOutputFilePath(coloringSheetInteractionManager.ScreenshotFileName, path =>
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }

            SaveImageToDisk(savedOutputImage, path);
            // Sharing reads the file that was just written, so the write has to come first.
            ShareImage(path);
        });
    }

    public void PreviewImage()
    {
        savedOutputImage = GenerateOutputTexture();

        // Keeps the preview's height and sets its width from the capture's aspect: a 1080x1080
        // capture in a box 300 tall gives 300x300.
        var ratio = (float)savedOutputImage.width / savedOutputImage.height;
        var size = previewImage.rectTransform.sizeDelta;
        previewImage.rectTransform.sizeDelta = new Vector2(size.y * ratio, size.y);

        previewImage.texture = savedOutputImage;
    }

    public void CloseShareCanvas()
    {
        ShareCanvas.SetActive(false);
        // The save handlers read savedOutputImage, so they have to run before this destroys it.
        Destroy(savedOutputImage);
    }

    public void SaveImageToDisk(Texture2D ss, string filePath)
    {
        System.IO.File.WriteAllBytes(filePath, ss.EncodeToPNG());
    }

    public void ShareImage(string filePath)
    {
        new NativeShare().AddFile(filePath).SetSubject("Starlight Holiday Countdown").SetText("I made this coloring sheet in the Starlight Holiday Countdown").Share();
    }

    public static void GetOutputFilePath(string fileName, Action<string> path)
    {
        // The mobile and older-macOS branches invoke the callback immediately, while the dialog
        // branches call it back asynchronously.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Save to app's temporary cache
            var temp = System.IO.Path.Combine(Application.temporaryCachePath, fileName + ".png");
            path?.Invoke(temp);
            return;
        }
        else
        {
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                // Takes the first major.minor number from the OS description, so "Mac OS X 11.6.2"
                // yields 11.6, parsed independently of the current culture.
                string pattern = @"\d+\.\d+";
                Match m = Regex.Match(SystemInfo.operatingSystem, pattern);

                // Below version 12 no dialog is shown, and the Unix-seconds suffix makes the file
                // name differ for saves made in different seconds.
                if (float.Parse(m.Value, CultureInfo.InvariantCulture) < 12)
                {
                    // Save to Desktop
                    var p = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/" + fileName + "_" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ".png";
                    path?.Invoke(p);
                }
                else
                {
                    StandaloneFileBrowser.SaveFilePanelAsync("Save Image",
                        Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                        fileName,
                        "png",
                        path);
                }
            }
            else
            {
                StandaloneFileBrowser.SaveFilePanelAsync("Save Image",
                    Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                    fileName,
                    "png",
                    path);
            }
        }
    }

    public Texture2D GenerateOutputTexture()
    {
        // Make the texture with default size
        int modWidth = (int)Mathf.Max(width, 1);
        int modHeight = (int)Mathf.Max(height, 1);

        if (rTex != null)
        {
            // rTex is still the active render texture from the last call.
            if (RenderTexture.active == rTex)
            {
                RenderTexture.active = null;
            }
            rTex.Release();
            Destroy(rTex);
        }
        rTex = new RenderTexture(modWidth, modHeight, 16);
        // ReadPixels further down copies from the active render texture, so rTex has to stay
        // active until then.
        RenderTexture.active = rTex;

        // Set aspect ratio according to the entered width and height
        var originalAspect = cam.aspect;
        // Set target texture to our own texture
        var origTarget = cam.targetTexture;

        // The aspect and target are swapped in for one manual Render and restored straight after,
        // so the camera's normal setup is left as it was.
        cam.aspect = width / height;
        cam.targetTexture = rTex;
        cam.Render();

        // Reset camera
        cam.aspect = originalAspect;
        cam.targetTexture = origTarget;

        // Take screenshot
        var output = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
        // Reads from the active rTex; RGB24 keeps no alpha channel.
        output.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);

        // Apply
        output.Apply();

        return output;
    }
}
