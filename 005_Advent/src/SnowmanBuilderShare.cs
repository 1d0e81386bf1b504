using UnityEngine;
using UnityEngine.UI;
using NativeShareNamespace;
using System.IO;
using SFB;

/// <summary>
/// Renders the snowman camera to an image, previews it, and saves it on desktop or saves and shares
/// it on mobile.
/// </summary>
public class SnowmanBuilderShare : MonoBehaviour
{
	public Camera cam;
	[HideInInspector] public RenderTexture rTex;
	public RawImage previewImage;
	private Texture2D savedOutputImage;

	public float width = 1080;
	public float height = 1080;
	public string fileName = "saveimage_snowmanbuilder";

	public GameObject ShareCanvas;
	public BuilderManager ShareTree;

	// Save Snowman
	public GameObject DesktopSaveButton;
	public GameObject MobileSaveButton;

	/// <summary>
	/// Opens Share Tree screen
	/// </summary>
	public void OpenShareCanvas()
	{
		// Open Desktop Saving Modal
		if (SystemInfo.deviceType == DeviceType.Desktop)
		{
			// Device types other than Desktop and Handheld change neither save button.
			DesktopSaveButton.SetActive(true);
			MobileSaveButton.SetActive(false);

		}

		// Open Mobile Save and Share Modal
		if (SystemInfo.deviceType == DeviceType.Handheld)
		{
			MobileSaveButton.SetActive(true);
			DesktopSaveButton.SetActive(false);
		}

		cam.gameObject.SetActive(true);
		PreviewImage();
		ShareCanvas.SetActive(true);
	}

	/// <summary>
	/// Collect Image and Save onto Desktop
	/// </summary>
	public void DesktopSaveImage()
	{
		// The path arrives asynchronously on desktop; null or empty means the user cancelled.
		GetOutputFilePath(fileName, (path) =>
		{
			if (string.IsNullOrEmpty(path))
			{
				Debug.LogWarning("Screenshot cancelled.");
				return;
			}

			// Save the screenshot to Png
			Debug.Log("[Snowman Builder] Saving image to " + path);
			SaveImageToDisk(savedOutputImage, path);
		});
	}

	/// <summary>
	/// Save and Share Snowman as a Mobile Device
	/// </summary>
	public void MobileSaveImage()
	{
		GetOutputFilePath(fileName, (path) =>
		{
			if (string.IsNullOrEmpty(path))
			{
				Debug.LogWarning("Screenshot cancelled.");
				return;
			}

			// Save the screenshot to Png
			SaveImageToDisk(savedOutputImage, path);
			// The file must be written before sharing, since the share reads it from the path.
			ShareImage(path);
		});
	}

	/// <summary>
	/// Saves image pre-share
	/// </summary>
	public void PreviewImage()
	{
		savedOutputImage = GenerateOutputTexture();
		// Preview keeps the image's height and scales the width to match; at 1080x1080 it becomes
		// square.
		float aspectRatio = (float)savedOutputImage.width / (float)savedOutputImage.height;

		Vector2 newXSize = previewImage.rectTransform.sizeDelta;
		previewImage.rectTransform.sizeDelta = new Vector2(newXSize.y * aspectRatio, newXSize.y);

		previewImage.texture = savedOutputImage;
	}

	/// <summary>
	/// Closes Share Tree screen
	/// </summary>
	public void CloseShareCanvas()
	{
		ShareCanvas.SetActive(false);

		// The texture is created on every preview, so it is destroyed here to free it; saving
		// after closing uses a destroyed texture.
		Destroy(savedOutputImage);
	}

	/// <summary>
	/// saves generated output texture to a png on disk
	/// </summary>
	public void SaveImageToDisk(Texture2D ss, string filePath)
	{
		byte[] bytes = ss.EncodeToPNG();
		File.WriteAllBytes(filePath, bytes);
	}

	/// <summary>
	/// uses Native Share to share an image to devices
	/// </summary>
	/// <param name="filePath"></param>
	public void ShareImage(string filePath)
	{
		// Create a Native Share window
		NativeShare nativeShare = new NativeShare();

		// Add the output image to the Native Share
		nativeShare.AddFile(filePath);

		// Set image subject header
		nativeShare.SetSubject("Holiday Digital Advent Calendar");

		// Set text to go along with provided image
		nativeShare.SetText("I decorated this snowman in the Holiday Digital Advent" + " Calendar");

		// Open the Native Share window
		nativeShare.Share();
	}

	/// <summary>
	/// Gets an output file path, asking the user for one on desktop
	/// </summary>
	public static void GetOutputFilePath(string fileName, System.Action<string> path)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// Mobile file access.

			string localfileName = Path.Combine(Application.temporaryCachePath, fileName + ".png");
			if (path != null)
				path(localfileName);

		}
		else
		{
			// Desktop file access.
			string defaultName = fileName;
			StandaloneFileBrowser.SaveFilePanelAsync("Save Image", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), defaultName, "png", path);
		}
	}

	public Texture2D GenerateOutputTexture()
	{
		// Assemble the actual render target.
		int outputWidth = (int)Mathf.Max(width, 1);
		int outputHeight = (int)Mathf.Max(height, 1);
		if (rTex != null)
		{
			if (RenderTexture.active == rTex)
			{
				RenderTexture.active = null;
			}
			rTex.Release();
			Destroy(rTex);
		}
		rTex = new RenderTexture(outputWidth, outputHeight, 16);

		// Initialize the render target so we can craft and save our assembled image.
		RenderTexture.active = rTex;
		// The camera's aspect and target are saved and restored so its normal rendering is left as
		// it was.
		float camAspect = cam.aspect;
		RenderTexture camTarget = cam.targetTexture;
		// Uses the unclamped floats; a height of 0 gives an infinite or invalid aspect.
		cam.aspect = width / height;
		cam.targetTexture = rTex;
		cam.Render();
		cam.aspect = camAspect;
		cam.targetTexture = camTarget;

		// Assemble the output Texture.
		Texture2D result = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
		result.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
		result.Apply();

		return result;
	}

}
