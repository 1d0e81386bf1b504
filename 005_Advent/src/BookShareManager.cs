/*
 * Shows a full-screen dialog for sharing one texture. The texture is either handed in and copied,
 * or loaded by address through Addressables, and the handheld or desktop layout is picked by
 * device type. While the dialog is open, camera panning and zooming are switched off, and the
 * earlier flags are remembered so Close can put them back. Download and share both ask
 * GetOutputFilePath for a destination, then write the image there as a PNG. Download then closes
 * the dialog, while share hands the file to NativeShare.
 */
using AsyncOperation = UnityEngine.AsyncOperation;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using AsyncOperationHandle = UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle;
using AsyncOperationStatus = UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.InteropServices;
using Application = UnityEngine.Application;
using Object = UnityEngine.Object;
using OperatingSystemFamily = UnityEngine.OperatingSystemFamily;
using RuntimePlatform = UnityEngine.RuntimePlatform;
using SystemInfo = UnityEngine.SystemInfo;
using DeviceType = UnityEngine.DeviceType;
using Advent.Core.Books;
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;

public class BookShareManager : MonoBehaviour
{
    public GameObject desktopUI;
    public GameObject mobileUI;
    public GameObject overlay;

    public RawImage desktopImagePreview;
    public RawImage mobileImagePreview;

    public Button desktopShareButton;
    public Button mobileShareButton;

    /// <summary>
    /// Set by Open or LoadShareImage and cleared by Close. Its name becomes the default file name
    /// for saving.
    /// </summary>
    [HideInInspector]
    public Texture2D imageToShare;

    /// <summary>
    /// Holds the addressable load. It is reset to default whenever it is released, so IsValid in
    /// Close is false for plain-texture shares.
    /// </summary>
    public AsyncOperationHandle<Texture2D> texHandle;

    public BookCameraController cameraController;
    /// <summary>
    /// Copied in SetupShareScreen and written back in Close.
    /// </summary>
    bool cachedCameraControllerPanningState;
    bool cachedCameraControllerZoomingState;

    public void Open(Texture2D image)
    {
        // The copy goes through DuplicateTexture so EncodeToPNG gets a CPU-readable texture. The
        // name is set afterwards because the new texture starts without the source's name.
        imageToShare = DuplicateTexture(image);
        imageToShare.name = image.name;

        SetupShareScreen();
    }

    public void OpenAddressable(string shareTextureAddress)
    {
        StartCoroutine(LoadShareImage(shareTextureAddress));
    }

    public IEnumerator LoadShareImage(string shareTextureRef)
    {
        texHandle = Addressables.LoadAssetAsync<Texture2D>(shareTextureRef);

        // The yield is skipped when the load has already completed.
        if (!texHandle.IsDone)
            yield return texHandle;

        if (texHandle.Status == AsyncOperationStatus.Succeeded)
        {
            imageToShare = texHandle.Result;
            SetupShareScreen();
        }
        else
        {
            // A failed load is released at once, so the dialog never opens and Close finds no
            // valid handle.
            Addressables.Release(texHandle);
            texHandle = default;
        }
    }

    private void SetupShareScreen()
    {
        // The UnityEngine.Device variant follows the Device Simulator when running in the editor.
        if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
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

        // Caching happens on every setup, so each open must be matched by one Close for the
        // original flags to return.
        cachedCameraControllerPanningState = cameraController.disablePanning;
        cachedCameraControllerZoomingState = cameraController.disableZooming;

        cameraController.disablePanning = true;
        cameraController.disableZooming = true;
    }

    /// <summary>
    /// Releases texHandle only when the image came through an addressable load, and forgets it,
    /// so a second Close or a later plain-texture share releases nothing.
    /// </summary>
    public void Close()
    {
        desktopUI.SetActive(false);
        mobileUI.SetActive(false);
        overlay.SetActive(false);

        cameraController.disablePanning = cachedCameraControllerPanningState;
        cameraController.disableZooming = cachedCameraControllerZoomingState;

        imageToShare = null;
        desktopImagePreview.texture = null;
        mobileImagePreview.texture = null;

        if (texHandle.IsValid())
        {
            Addressables.Release(texHandle);
            texHandle = default;
        }
    }

    public void DownloadImage()
    {
        GetOutputFilePath(imageToShare.name, (string path) =>
        {
            // A null or empty path means no destination was picked, so nothing is written and the
            // dialog stays open.
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }

            this.SaveImageToDisk(this.imageToShare, path);

            Close();
        });
    }

    public void ShareImage()
    {
        GetOutputFilePath(imageToShare.name, (string path) =>
        {
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }

            this.SaveImageToDisk(this.imageToShare, path);

            // Unlike DownloadImage, the dialog stays open after sharing.
            this.ShareRecipe(path);
        });
    }

    public static void GetOutputFilePath(string fileName, System.Action<string> path)
    {
        // Mobile writes to the app's temporary cache with no prompt.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            path?.Invoke(System.IO.Path.Combine(Application.temporaryCachePath, fileName + ".png"));
        }
        else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
        {
            // The regex takes the first "digits.digits" in the OS string, so "Mac OS X 11.6.1"
            // yields 11.6, which is below 12 and saves to the Desktop. The invariant culture keeps
            // "." as the decimal separator.
            if (float.Parse(Regex.Match(SystemInfo.operatingSystem, @"\d+\.\d+").Value, CultureInfo.InvariantCulture) < 12f)
            {
                // Adding the current Unix time in seconds keeps repeated saves from overwriting
                // each other.
                path?.Invoke(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "/" + fileName + "_" + System.DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() + ".png");
            }
            else
            {
                // The callback is passed straight to the save panel, which calls it with the
                // chosen path.
                SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Image", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), fileName, "png", path);
            }
        }
        else
        {
            SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Image", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), fileName, "png", path);
        }
    }

    void SaveImageToDisk(Texture2D ss, string filePath)
    {
        File.WriteAllBytes(filePath, ss.EncodeToPNG());
    }

    private Texture2D DuplicateTexture(Texture2D source)
    {
        // Blitting into a temporary render texture and reading it back produces a readable copy
        // even when the source isn't.
        RenderTexture renderTex = RenderTexture.GetTemporary(
                    source.width,
                    source.height,
                    0,
                    RenderTextureFormat.Default,
                    RenderTextureReadWrite.Linear);

        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        // ReadPixels reads from RenderTexture.active, so the temporary texture is made active and
        // the previous one is restored afterwards.
        RenderTexture.active = renderTex;
        Texture2D readableText = new Texture2D(source.width, source.height);
        readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        // Apply uploads the read pixels so the previews show them.
        readableText.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableText;
    }

    void ShareRecipe(string filePath)
    {
        new NativeShare().AddFile(filePath).SetSubject("A recipe for you!").SetText("I've sent you a recipe from the Snowberry Digital Advent Calendar.").Share();
    }
}
