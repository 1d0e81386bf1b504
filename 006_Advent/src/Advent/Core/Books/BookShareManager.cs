using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    /// <summary>
    /// Shows a screenshot preview, then saves it to disk or shares it; panning and zooming stay off
    /// while the panel is open.
    /// </summary>
    public class BookShareManager : MonoBehaviour
    {
        public GameObject desktopUI;
        public GameObject mobileUI;
        public GameObject overlay;
        public RawImage desktopImagePreview;
        public RawImage mobileImagePreview;
        public Button desktopShareButton;
        public Button mobileShareButton;

        private Texture2D imageToShare;

        public BookCameraController cameraController;

        /// <summary>
        /// When the screenshot button is pressed this function opens the share UI that is different for desktop and mobile.
        /// </summary>
        /// <param name="image">Screenshotted image/texture</param>
        public void Open(Texture2D image)
        {
            // Copies through a render target so the preview uses a new texture built from GPU
            // pixels rather than the texture passed in.
            imageToShare = DuplicateTexture(image); // screenshot captured as texture2d but it got buggy when applied to raw image because it was RW enabled, so we're making it read only
            imageToShare.name = image.name;

            // Make Travelogue static
            cameraController.disablePanning = true;
            cameraController.disableZooming = true;

            // Handheld devices get the mobile layout; every other device type gets the desktop
            // one.
            bool isMobile = (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld);
            if (isMobile)
            {
                mobileImagePreview.texture = imageToShare;
                desktopUI.SetActive(false);
                mobileUI.SetActive(true);
                overlay.SetActive(true);
            }
            else
            {
                desktopImagePreview.texture = imageToShare;
                desktopUI.SetActive(true);
                mobileUI.SetActive(false);
                overlay.SetActive(true);
            }
        }

        public void Close()
        {
            desktopUI.SetActive(false);
            mobileUI.SetActive(false);
            overlay.SetActive(false);

            // Don't make Travelogue static and set them to true if on share
            cameraController.disablePanning = false;
            cameraController.disableZooming = false;
        }

        /// <summary>
        /// When user clicks download button this function downloads/saves the screenshot in their device.
        /// </summary>
        public void DownloadImage()
        {
            // If no path is produced the callback is skipped or gets an empty path, and the panel
            // stays open.
            GetOutputFilePath(imageToShare.name, (path) =>
            {
                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogWarning("Screenshot cancelled.");
                    return;
                }
                SaveImageToDisk(imageToShare, path);
                Close();
            });
        }

        /// <summary>
        /// When user clicks share button this function shares the screenshot through the appropriate channel
        /// I.E. in the android app, the share window will open and we can choose Gmail, WhatsApp, etc.
        /// </summary>
        public void ShareImage()
        {
            GetOutputFilePath(imageToShare.name, (path) =>
            {
                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogWarning("Screenshot cancelled.");
                    return;
                }
                SaveImageToDisk(imageToShare, path);
                ShareRecipe(path);
            });
        }

        /// <summary>
        /// Mobile and macOS versions parsed as below 12 get a path at once; other platforms get it
        /// from a save panel. The version check reads the first "major.minor" number from the OS
        /// string, for example "10.15" gives 10.15.
        /// </summary>
        public static void GetOutputFilePath(string fileName, Action<string> path)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Mobile writes into the temporary cache under a fixed name, so a second save with
                // the same name overwrites the first.
                string finalPath = Path.Combine(Application.temporaryCachePath, fileName + ".png");
                path?.Invoke(finalPath);
            }
            else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX &&
                float.Parse(Regex.Match(SystemInfo.operatingSystem, @"\d+\.\d+").Value, CultureInfo.InvariantCulture) < 12) // detect versions earlier than Monterey
            {
                // The Unix seconds suffix keeps repeated desktop saves from overwriting each
                // other.
                string finalPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/"
                    + fileName + "_" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ".png";
                path?.Invoke(finalPath);
            }
            else
            {
                SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
            }
        }

        private void SaveImageToDisk(Texture2D ss, string filePath)
        {
            File.WriteAllBytes(filePath, ss.EncodeToPNG());
        }

        /// <summary>
        /// The new texture is read back from a temporary render texture; the active render target
        /// is restored afterwards and the temporary one released, so other rendering is not
        /// disturbed.
        /// </summary>
        private Texture2D DuplicateTexture(Texture2D source)
        {
            RenderTexture renderTex = RenderTexture.GetTemporary(
                        source.width,
                        source.height,
                        0,
                        RenderTextureFormat.Default,
                        RenderTextureReadWrite.Linear);
            Graphics.Blit(source, renderTex);
            RenderTexture previous = RenderTexture.active;

            RenderTexture.active = renderTex;
            Texture2D readableText = new(source.width, source.height);
            readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
            readableText.Apply();

            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(renderTex);
            return readableText;
        }

        private void ShareRecipe(string filePath)
        {
           
        }
    }
}
