/*
 * Drives the coloring-sheet workshop. A source texture whose pixels hold palette indices in their
 * green and blue channels is drawn through a palette-swapping material into a render texture, and
 * clicks recolor single palette slots. LoadColoringSheet must run before Update does useful work,
 * because it sets the source texture, builds the palette and render texture, and sizes the view.
 * Each frame, Controls handles zoom, pan and click detection, writes new colors into tempPalette
 * and blits again. Undo, redo and the recent-colors row are fed by UpdateHistories, and
 * BuilderInteractionManager.isDirty marks unsaved changes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

using TMPro;

using Advent.Core;

public class ColoringSheetInteractionManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to whichever instance woke last.
	/// </summary>
	public static ColoringSheetInteractionManager instance;

	public RawImage coloringSheetImage;

	public Mask mask;

	public Slider brightnessSlider;

	public Image brightnessSliderHandle;

	public RawImage brightnessSliderBG;

	public ConfirmModal clearModal;

	public Button undoButton;
	public Button redoButton;

	/// <summary>
	/// A 256x2 palette: the pixel at (green, blue) of a sheet pixel holds that region's current
	/// color.
	/// </summary>
	Texture2D tempPalette;

	/// <summary>
	/// Target of BlitImage and the texture shown by coloringSheetImage; it is recreated at the
	/// source texture's size on each load.
	/// </summary>
	RenderTexture rt;

	Texture2D sliderTexture;

	//Colors
	Color curColor = Color.white;

	/// <summary>
	/// White; erasing writes it, and it is never added to the recent colors.
	/// </summary>
	Color clearColor = Color.white;

	public ColoringSheetEntry[] coloringSheetEntries;

	[System.Serializable]
	public class ColoringSheetEntry
	{
		public string name;

		public string shareFileName;

		public Texture2D paletteTexture;

		public string addressableTextureKey;
	}

	public string ScreenshotFileName => shareScreenshotFileName;

	public string ColoringSheetFileName => coloringSheetName;

	[Header("Mouse Control Settings")]
	[Range(0, 1)] public float redClickThreshold = 0.5f;

	ColorChangeHistory history = new ColorChangeHistory();

	RecentColorsHistory recentColorsHistory= new RecentColorsHistory();

	public SwatchButton[] recentlyUsedColorButtons;
	public bool LastSwatchButtonClickedWasOfRecentlyUsedType { get => lastSwatchButtonClickedWasOfRecentlyUsedType; set => lastSwatchButtonClickedWasOfRecentlyUsedType = value; }

	/// <summary>
	/// Default zoom range in sheet size units; LoadColoringSheet replaces it with mask width to
	/// texture width.
	/// </summary>
	Vector2 scaleLimits = new Vector2(752.6f, 2048f);

	[System.Serializable]
	public enum ClickMode
	{
		Color,
		Erase,
	};

	ClickMode clickMode = ClickMode.Color;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		ReduceRecentlyUsedColorsForMobile();
	}

	/// <summary>
	/// Mobile shows three recent-color buttons and the rest show nine. The button array must hold
	/// at least maxColors entries, because UpdateRecentlyUsedColorButtons indexes it up to that
	/// count.
	/// </summary>
	void ReduceRecentlyUsedColorsForMobile()
	{
		if (AdjustByPlatform.IsMobile())
		{
			for (int i = 3; i < recentlyUsedColorButtons.Length; i++)
				recentlyUsedColorButtons[i].gameObject.SetActive(false);
			recentColorsHistory.maxColors = 3;
		}
		else
		{
			foreach (SwatchButton button in recentlyUsedColorButtons) button.gameObject.SetActive(true);
			recentColorsHistory.maxColors = 9;
		}
	}

	void Update()
	{
		UpdateUIElements();
		Controls();
	}

	void OnDestroy()
	{
		instance = null;
		// These textures are created at runtime by this class, so it destroys them itself.
		Destroy(rt);
		Destroy(sliderTexture);
		Destroy(tempPalette);
	}

	void UpdateUIElements()
	{
		brightnessSliderHandle.color = GetBrightenedColor();
		undoButton.interactable = history.CanUndo;
		redoButton.interactable = history.CanRedo;

		debugText.enabled = showDebugText;
	}

	public void ToggleDebugText()
	{
		showDebugText = !showDebugText;
	}

	/// <summary>
	/// Runs every frame. Drag tracking happens before any early return, so a press that wanders off
	/// the sheet still counts its movement. Zoom and pan only act while the pointer is inside the
	/// sheet rect and the mask is the topmost UI hit.
	/// </summary>
	void Controls()
	{
		Vector2 mousePos = Input.mousePosition;

		RectTransform coloringSheetRecTrans = coloringSheetImage.rectTransform;
		bool insideRect = RectTransformUtility.ScreenPointToLocalPointInRectangle(coloringSheetRecTrans, mousePos, null, out Vector2 localRelativeClickPos);

		bool overMask = RaycastOverColoringSheetMask(mousePos);

		if (Input.GetMouseButtonDown(0))
		{
			lastDragPosition = Input.mousePosition;
			
			startClickMouseTime = Time.time;
			clickDragDistance = 0;
			clickStartWasOverMask = overMask;
		}

		// Screen pixels moved since the press, summed frame by frame; this is what separates a tap
		// from a pan.
		clickDragDistance += (lastDragPosition - mousePos).magnitude;
		lastDragPosition = mousePos;

		if (!(insideRect && overMask))
			return;

		ZoomWithMouseWheel();

		if (Input.touchCount > 1)
			ZoomWithPinch();
		else
			PanColoringSheet();

		KeepColoringSheetPositionWithinBounds();

		lastTouchCount = Input.touchCount;
		

		//(0, 1) within coloring sheet
		Vector2 texCoord = GetTextureCoordFromLocalPoint(coloringSheetRecTrans, localRelativeClickPos);

		if (!IsTextureCoordInsideRect(texCoord))
		{
			debugText.text = $"LocalPoint: {localRelativeClickPos}\n" +
				$"TexCoord: {texCoord} (\"Outside\"))";
			return;
		}

		Texture2D tex = blitColoringBookTexture;

		// Point sampling at the texture coordinate scaled to pixels, e.g. (0.5, 0.25) on a
		// 2048x2048 sheet reads pixel (1024, 512).
		Color32 pixelColor = ((Texture2D)tex).GetPixel((int)(texCoord.x * tex.width), (int)(texCoord.y * tex.height));

		// Flattens the palette position into one index; green 10 with blue 1 gives 266, which Undo
		// and Redo turn back into (266 % 256, 266 / 256) = (10, 1).
		int index = pixelColor.g + pixelColor.b * 256;

		if (pixelColor.r >= (byte)(255 * redClickThreshold))
		{
			debugText.text = $"LocalPoint: {localRelativeClickPos}\n" +
				$"TexCoord: {texCoord} (\"Inside\"))\n" +
				$"Color: {pixelColor}\n" +
				$"Palette Index: {index}\n" +
				"Can't click here";
			return;
		}

		// The lowest palette slots are overwritten by BlitImage with reservedColors replacements,
		// so those regions cannot be painted.
		if (index < reservedColors.Length)
		{
			debugText.text = $"LocalPoint: {localRelativeClickPos}\n" +
				$"TexCoord: {texCoord} (\"Inside\"))\n" +
				$"Color: {pixelColor}\n" +
				$"Palette Index: {index}\n" +
				"Can't click here (Reserved Color)";
			return;
		}

		var clickDuration = Time.time - startClickMouseTime;
		var isClick = clickDuration < clickDurationThreshold;
		var isEffectiveClick = clickDragDistance < clickDistanceThreshold;

		// A fill needs the button released on this frame, a press that began over the mask, and
		// both duration and drag distance under their thresholds.
		if (Input.GetMouseButtonUp(0) && clickStartWasOverMask && isEffectiveClick && isClick)
		{
			Color prevColor = tempPalette.GetPixel(pixelColor.g, pixelColor.b);

			Color newColor = GetClickColor();

			// No history entry or sound is made when the new color has the same RGB as the slot
			// already has.
			if (!AreColorsEqual(newColor, prevColor))
			{
				tempPalette.SetPixel(pixelColor.g, pixelColor.b, newColor);
				tempPalette.Apply();

				BlitImage();

				UpdateHistories(index, prevColor, newColor);

				if(clickMode == ClickMode.Color)
				{
					ColoringSheetSoundEffects.PlaySound(ColoringSheetSoundEffects.SoundEffect.FillColor);
				}
				else if(clickMode == ClickMode.Erase)
				{
					ColoringSheetSoundEffects.PlaySound(ColoringSheetSoundEffects.SoundEffect.EraseColor);
				}
			}
		}

		debugText.text = $"LocalPoint: {localRelativeClickPos}\n" +
				$"TexCoord: {texCoord} (\"Inside\"))\n" +
				$"Color: {pixelColor}\n" +
				$"Palette Index: {index}\n" +
				"Clickable";
	}

	/// <summary>
	/// Uses the change in distance between two fingers since last frame. The difference is scaled
	/// by mobilePinchZoomSpeed / 100 and subtracted from scale, so fingers moving apart enlarge the
	/// sheet.
	/// </summary>
	void ZoomWithPinch()
	{
		if (Input.touchCount > 1)
		{
			var touch0 = Input.GetTouch(0);
			var touch1 = Input.GetTouch(1);

			RectTransformUtility.ScreenPointToLocalPointInRectangle(coloringSheetImage.rectTransform, touch0.position, null, out Vector2 centerPoint);
			var prevImageSize = coloringSheetImage.rectTransform.sizeDelta;

			var prevTouchPos0 = touch0.position - touch0.deltaPosition;
			var prevTouchPos1 = touch1.position - touch1.deltaPosition;

			//positive when zooming in
			var zoomAmount = (prevTouchPos0 - prevTouchPos1).magnitude - (touch0.position - touch1.position).magnitude;
			zoomAmount *= mobilePinchZoomSpeed / 100f;

			scale = Mathf.Clamp(scale - zoomAmount, scaleLimits.x, scaleLimits.y);
			coloringSheetImage.rectTransform.sizeDelta = Vector2.one * scale;

			//Keep point in same screen position
			Vector2 remap = RemapVector2(centerPoint, prevImageSize, coloringSheetImage.rectTransform.sizeDelta);
			// Equivalent to adding (centerPoint - remap): the sheet shifts so the point under the
			// first finger stays under it after resizing.
			coloringSheetImage.rectTransform.anchoredPosition -= -(centerPoint - remap);
		}
	}
	
	void ZoomWithMouseWheel()
	{
		// Skipped while a button-driven zoom animation runs, so the two never fight over scale.
		if (Input.mouseScrollDelta.y != 0 && zoomCoroutine == null)
		{
			RectTransformUtility.ScreenPointToLocalPointInRectangle(coloringSheetImage.rectTransform, Input.mousePosition, null, out Vector2 centerPoint);

			var prevImageSize = coloringSheetImage.rectTransform.sizeDelta;

			var zoomAmount = Input.mouseScrollDelta.y * mouseWheelScaleDelta;

			scale = Mathf.Clamp(scale + zoomAmount, scaleLimits.x, scaleLimits.y);
			coloringSheetImage.rectTransform.sizeDelta = Vector2.one * scale;

			//Keep point in same screen position
			Vector2 remap = RemapVector2(centerPoint, prevImageSize, coloringSheetImage.rectTransform.sizeDelta);
			coloringSheetImage.rectTransform.anchoredPosition -= (remap - centerPoint);
		}
	}

	void PanColoringSheet()
	{
		// The reference point is reset on a new press or when a pinch drops to one finger, so the
		// sheet does not jump by the distance the finger moved while pinching.
		if (Input.GetMouseButtonDown(0) || lastTouchCount > 1 && Input.touchCount == 1)
			lastMousePos = Input.mousePosition;

		if (Input.GetMouseButton(0))
		{
			Vector2 deltaMouse = Input.mousePosition - (Vector3)lastMousePos;
			// Converts screen pixels to a 1920x1080 reference, so on a 3840x2160 screen a 100
			// pixel drag moves the sheet 50 units.
			deltaMouse = RemapVector2(deltaMouse, new Vector2(Screen.width, Screen.height), new Vector2(1920, 1080));
			coloringSheetImage.rectTransform.anchoredPosition += deltaMouse;
		}

		lastMousePos = Input.mousePosition;
	}

	/// <summary>
	/// Keeps the mask fully covered by the sheet. With sheet 2048 and mask 752.6, each axis is held
	/// within plus or minus 647.7.
	/// </summary>
	void KeepColoringSheetPositionWithinBounds()
	{
		Vector2 currentPosition = coloringSheetImage.rectTransform.anchoredPosition;
		Vector2 sheetSize = coloringSheetImage.rectTransform.sizeDelta;
		Vector2 maskSize = mask.rectTransform.sizeDelta;

		coloringSheetImage.rectTransform.anchoredPosition = new Vector2(
			Mathf.Clamp(currentPosition.x, -sheetSize.x / 2 + maskSize.x / 2, sheetSize.x / 2 - maskSize.x / 2),
			Mathf.Clamp(currentPosition.y, -sheetSize.y / 2 + maskSize.y / 2, sheetSize.y / 2 - maskSize.y / 2)
		);
	}

	//https://forum.unity.com/threads/re-map-a-number-from-one-range-to-another.119437/#post-3916256
	private Vector2 RemapVector2(Vector2 delta, Vector2 mapA, Vector2 mapB)
	{
		float InverseLerp(float a, float b, float value)
		{
			if (a != b)
				return (value - a) / (b - a);
			else
				return 0.0f;     // Or NaN.
		}

		float remapPercentX = InverseLerp(0, mapA.x, delta.x);
		float remapPercentY = InverseLerp(0, mapA.y, delta.y);
		return new Vector2(Mathf.LerpUnclamped(0, mapB.x, remapPercentX), Mathf.LerpUnclamped(0, mapB.y, remapPercentY));
	}

	string coloringSheetName = "CS";

	public void LoadColoringSheet(int index)
	{
		LoadColoringSheet(coloringSheetEntries[index]);
	}

	string shareScreenshotFileName = "Coloring Sheet";

	/// <summary>
	/// Order matters: the source texture must be set before InitTempPalette sizes the render
	/// texture from it. ClearImageFast whitens the palette and blits before any saved palette is
	/// loaded over it. The brightness slider background is rebuilt last from the reset color.
	/// </summary>
	public void LoadColoringSheet(ColoringSheetEntry entry)
	{
		BuilderInteractionManager.isDirty = false;
		this.coloringSheetName = entry.name;
		this.shareScreenshotFileName = entry.shareFileName;

		if (entry.paletteTexture != null)
			blitColoringBookTexture = entry.paletteTexture;
		else if (!string.IsNullOrWhiteSpace(entry.addressableTextureKey))
		{
			ReleaseFetchedTexture();
			textureFetch = Addressables.LoadAssetAsync<Texture2D>(entry.addressableTextureKey);
			// Blocks until the asset is loaded. The result is instantiated, so the copy can be
			// destroyed later without touching the loaded asset.
			textureFetch.WaitForCompletion();
			blitColoringBookTexture = Instantiate(textureFetch.Result);
			fetchedTextureCopy = blitColoringBookTexture;
		}

		scale = mask.rectTransform.sizeDelta.x;
		// Zoom ranges from exactly filling the mask up to one unit per texture pixel.
		scaleLimits = new Vector2(scale, blitColoringBookTexture.width);

		coloringSheetImage.rectTransform.sizeDelta = Vector2.one * scale;
		KeepColoringSheetPositionWithinBounds();

		InitTempPalette();
		ClearImageFast();
		// A second blit is only needed when a saved palette replaced the white one ClearImageFast
		// already drew.
		if (ColoringSheetStorageManager.LoadSavedPaletteIfAvailable(ColoringSheetFileName, ref tempPalette))
			BlitImage();

		SetColor(clearColor);
		RecenterBrightnessSlider();

		recentColorsHistory.Clear();
		UpdateRecentlyUsedColorButtons(false);

		brightnessSliderBG.texture = GetBrightnessSliderBackgroundGradient();
	}

	public void ReleaseFetchedTexture()
	{
		// Only the copy made from a fetched texture is destroyed; an entry's own paletteTexture is left alone.
		if (fetchedTextureCopy != null)
			Destroy(fetchedTextureCopy);
		fetchedTextureCopy = null;

		// A default handle is not valid, so this is skipped when nothing was fetched.
		if (textureFetch.IsValid())
			Addressables.Release(textureFetch);
	}

	public void RecenterBrightnessSlider()
	{
		brightnessSlider.value = Mathf.Lerp(brightnessSlider.minValue, brightnessSlider.maxValue, 0.5f);
	}

	/// <summary>
	/// The palette has 512 entries: green gives the column (0 to 255) and blue the row (0 or 1).
	/// The white fill is not applied to the GPU here; ClearImageFast does that.
	/// </summary>
	public void InitTempPalette()
	{
		if (tempPalette == null)
		{
			tempPalette = new Texture2D(256, 2, UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
			tempPalette.filterMode = FilterMode.Point;
			tempPalette.wrapMode = TextureWrapMode.Clamp;
		}

		Color[] tempPaletteCols = tempPalette.GetPixels();
		for (int i = 0; i < tempPaletteCols.Length; i++)
			tempPaletteCols[i] = Color.white;
		tempPalette.SetPixels(tempPaletteCols);

		if (rt != null)
			Destroy(rt);
		rt = new RenderTexture(blitColoringBookTexture.width, blitColoringBookTexture.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
	}

	public void ClearImageFast()
	{
		history.Clear();

		// Also clears undo history, so a cleared sheet cannot be undone back to its old colors.
		Color32[] tempPaletteCols = tempPalette.GetPixels32();
		for (int i = 0; i < tempPaletteCols.Length; i++)
			tempPaletteCols[i] = Color.white;
		tempPalette.SetPixels32(tempPaletteCols);
		tempPalette.Apply();
		BlitImage();
	}

	public void SaveColoringSheetToDisk()
	{
		ColoringSheetStorageManager.SaveColoringSheetToDisk(rt, tempPalette, ColoringSheetFileName);
		BuilderInteractionManager.isDirty = false;
	}
	
	public RenderTexture GetColoringSheetRenderTexture => rt;

	/// <summary>
	/// Fills buttons from the recent-colors list in order; the newest color's button, index 0, is
	/// highlighted only when the last swatch click came from this row.
	/// </summary>
	public void UpdateRecentlyUsedColorButtons(bool autoSelectColorButton = true)
	{
		for (int i = 0; i < recentColorsHistory.maxColors; i++)
		{
			recentlyUsedColorButtons[i].SetColor(recentColorsHistory.history[i]);
			if (LastSwatchButtonClickedWasOfRecentlyUsedType && autoSelectColorButton)
				recentlyUsedColorButtons[0].SelectHighlight();
			else
				recentlyUsedColorButtons[0].UnHighlightAllInGroup();
		}
	}

	static bool IsTextureCoordInsideRect(Vector2 textureCoord)
	{
		return textureCoord.x >= 0 && textureCoord.x <= 1 && textureCoord.y >= 0 && textureCoord.y <= 1;
	}

	/// <summary>
	/// Turns a local point into the sheet's 0 to 1 coordinates, following uvRect. With a 1000-unit
	/// rect, pivot centered and full uvRect, local (0, 0) maps to (0.5, 0.5).
	/// </summary>
	Vector2 GetTextureCoordFromLocalPoint(RectTransform rectTrans, Vector2 localPoint)
	{
		//Adjust for pivot
		Vector2 texCoord = localPoint - rectTrans.rect.min;

		//Adjust for width/height of rect
		texCoord.x *= coloringSheetImage.uvRect.width / rectTrans.rect.width;
		texCoord.y *= coloringSheetImage.uvRect.height / rectTrans.rect.height;

		//Adjust for uv rect position offset
		texCoord += coloringSheetImage.uvRect.min;

		return texCoord;
	}

	/// <summary>
	/// True only when the mask is hit and is the first raycast result. Another UI element over the
	/// sheet blocks painting and is named in the debug text.
	/// </summary>
	bool RaycastOverColoringSheetMask(Vector2 mousePosition)
	{
		var pointerData = new PointerEventData(EventSystem.current)
		{
			position = mousePosition
		};

		var raycastResults = new List<RaycastResult>();

		EventSystem.current.RaycastAll(pointerData, raycastResults);

		bool hitMask = false;

		foreach (var result in raycastResults)
		{
			if (result.gameObject == mask.gameObject)
			{
				hitMask = true;
			}
		}

		if (!hitMask)
		{
			debugText.text = "Not over mask";
			return false;
		}

		if (raycastResults[0].gameObject != mask.gameObject)
		{
			debugText.text = "[BLOCKED BY UI ELEMENT \"" + raycastResults[0].gameObject.name + "\"]";
			return false;
		}

		debugText.text = "Over mask";

		return true;
	}

	void UpdateHistories(int paletteIndex, Color oldColor, Color newColor)
	{
		BuilderInteractionManager.isDirty = true;
		history.AddEntry(paletteIndex, oldColor, newColor);

		// Erasing to white is recorded for undo but kept out of the recent colors.
		if (newColor != clearColor)
		{
			if (recentColorsHistory.AddColor(newColor))
				UpdateRecentlyUsedColorButtons();
		}
	}

	public void OpenClearImageModal()
	{
		clearModal.SetupModal(() =>
		{
			BuilderInteractionManager.isDirty = true;
			ClearImageFast();
			ColoringSheetSoundEffects.PlaySound(ColoringSheetSoundEffects.SoundEffect.ClearSheet);
		}, () => { });
		clearModal.showModal();
	}
	
	[Header("Blit Palette")]
	public Material blitPaletteSwappingMaterial;
	Texture2D blitColoringBookTexture;
	AsyncOperationHandle<Texture2D> textureFetch;
	Texture2D fetchedTextureCopy;

	public ColoringSheetReservedColorEntry[] reservedColors;
	
	/// <summary>
	/// Before each blit, palette slots 0 up to the count of reserved entries get their replacement
	/// colors, so a click can never change them. A fresh material copy is made per blit and
	/// destroyed right after.
	/// </summary>
	public void BlitImage()
	{
		Color32[] tempPaletteCols = tempPalette.GetPixels32();
		for (int i = 0; i < reservedColors.Length; i++)
		{
			tempPaletteCols[i] = reservedColors[i].replacement;
		}
		tempPalette.SetPixels32(tempPaletteCols);
		tempPalette.Apply();

		Material blit = new Material(blitPaletteSwappingMaterial);
		blit.SetTexture("_MainTex", blitColoringBookTexture);
		blit.SetTexture("_PaletteTex", tempPalette);

		Graphics.Blit(blitColoringBookTexture, rt, blit);

		Destroy(blit);

		coloringSheetImage.texture = rt;
	}

	public void ColorClickMode()
	{
		if (clickMode != ClickMode.Color)
			ColoringSheetSoundEffects.PlaySound(ColoringSheetSoundEffects.SoundEffect.SelectTool);

		clickMode = ClickMode.Color;
	}

	public void EraseClickMode()
	{
		if (clickMode != ClickMode.Erase)
			ColoringSheetSoundEffects.PlaySound(ColoringSheetSoundEffects.SoundEffect.SelectTool);

		clickMode = ClickMode.Erase;
	}

	public void SetColor(Color color)
	{
		curColor = color;

		brightnessSliderBG.texture = GetBrightnessSliderBackgroundGradient();
	}

	/// <summary>
	/// Erase mode ignores the slider and returns white.
	/// </summary>
	public Color GetClickColor()
	{
		if (clickMode == ClickMode.Erase)
			return clearColor;

		return GetBrightenedColor();
	}

	
	/// <summary>
	/// The slider position is normalized to 0..1 and read from the white-color-black gradient, so a
	/// centered slider gives curColor unchanged and a quarter position gives a color halfway
	/// between white and curColor.
	/// </summary>
	public Color GetBrightenedColor()
	{
		float t = Mathf.InverseLerp(brightnessSlider.minValue, brightnessSlider.maxValue, brightnessSlider.value);
		return GetBrightnessGradient().Evaluate(t);
	}

	public Gradient GetBrightnessGradient()
	{
		Gradient gradient = new Gradient();
		gradient.colorKeys = new GradientColorKey[]
		{
			new GradientColorKey(Color.white, 0f),
			new GradientColorKey(curColor, 0.5f),
			new GradientColorKey(Color.black, 1f),
		};
		gradient.alphaKeys = new GradientAlphaKey[]
		{
			new GradientAlphaKey(1f, 1f)
		};
		return gradient;
	}

	/// <summary>
	/// The previous gradient texture is destroyed before a new one is made, so one texture exists
	/// at a time. Its 300 samples span 0 to 299/300 of the gradient.
	/// </summary>
	public Texture2D GetBrightnessSliderBackgroundGradient()
	{
		if (sliderTexture != null)
			Destroy(sliderTexture);

		Gradient gradient = GetBrightnessGradient();
		sliderTexture = new Texture2D(300, 1)
		{
			wrapMode = TextureWrapMode.Clamp
		};
		for (int x = 0; x < sliderTexture.width; x++)
		{
			sliderTexture.SetPixel(x, 0, gradient.Evaluate(x / (float)sliderTexture.width));
		}
		sliderTexture.Apply();
		return sliderTexture;
	}

	public float clickDistanceThreshold;
	public float clickDurationThreshold;
	public float mobilePinchZoomSpeed;

	float startClickMouseTime = 0f;

	Vector2 lastDragPosition;

	bool clickStartWasOverMask = false;

	float clickDragDistance = 0f;

	int lastTouchCount;
	Vector2 lastMousePos;

	/// <summary>
	/// Compares 8-bit RGB only, so float colors that round to the same bytes count as equal and
	/// alpha is ignored.
	/// </summary>
	bool AreColorsEqual(Color32 a, Color32 b)
	{
		return a.r == b.r && a.g == b.g && a.b == b.b;
	}

	public void Undo()
	{
		var entry = history.GoToPreviousEntry();

		// A colorIndex of -1 means there is no earlier entry to go to.
		if (entry.colorIndex == -1) return;

		BuilderInteractionManager.isDirty = true;
		var prevColor = entry.from;

		var index = entry.colorIndex;

		Vector2Int pixel = new Vector2Int(index % 256, index / 256);

		tempPalette.SetPixel(pixel.x, pixel.y, prevColor);
		tempPalette.Apply();
		BlitImage();

		ColoringSheetSoundEffects.PlaySound(ColoringSheetSoundEffects.SoundEffect.Undo);
	}

	public void Redo()
	{
		var entry = history.GoToNextEntry();

		// A colorIndex of -1 means there is no later entry to go to.
		if (entry.colorIndex == -1) return;

		BuilderInteractionManager.isDirty = true;
		var nxtColor = entry.to;

		var index = entry.colorIndex;

		Vector2Int pixel = new Vector2Int(index % 256, index / 256);

		tempPalette.SetPixel(pixel.x, pixel.y, nxtColor);
		tempPalette.Apply();
		BlitImage();

		ColoringSheetSoundEffects.PlaySound(ColoringSheetSoundEffects.SoundEffect.Redo);
	}

	public float mouseWheelScaleDelta;
	public float zoomIncrement;
	public float zoomIncrementDuration = 0.25f;


	float scale;

	Coroutine zoomCoroutine;

	public void ScaleDetailViewUp()
	{
		AnimateScaleDetailView(zoomIncrement);
	}

	public void ScaleDetailViewDown()
	{
		AnimateScaleDetailView(-zoomIncrement);
	}

	/// <summary>
	/// Ignored while an animation is running. The target is clamped to the zoom limits before the
	/// coroutine starts.
	/// </summary>
	public void AnimateScaleDetailView(float amount)
	{
		if (zoomCoroutine != null) return;

		var newValue = Mathf.Clamp(scale + amount, scaleLimits.x, scaleLimits.y);
		zoomCoroutine = StartCoroutine(AnimateScaleDetailViewCoroutine(newValue));
	}

	IEnumerator AnimateScaleDetailViewCoroutine(float goal)
	{
		float timer = 0;
		var zoomLevelStart = scale;

		// Duration scales with distance: with zoomIncrement 200 and a target clamped to 100 away,
		// 0.25 seconds becomes 0.125.
		var duration = zoomIncrementDuration * (Mathf.Abs(zoomLevelStart - goal) / zoomIncrement);

		while (timer < duration)
		{
			scale = Mathf.Lerp(zoomLevelStart, goal, timer / duration);
			coloringSheetImage.rectTransform.sizeDelta = Vector2.one * scale;
			timer += Time.deltaTime;

			KeepColoringSheetPositionWithinBounds();
			yield return new WaitForEndOfFrame();
		}

		// Snaps to the goal, since the loop stops before timer / duration reaches 1, then clears
		// zoomCoroutine to allow the next zoom.
		scale = goal;
		coloringSheetImage.rectTransform.sizeDelta = Vector2.one * scale;
		KeepColoringSheetPositionWithinBounds();
		zoomCoroutine = null;
	}

	public TMP_Text debugText;

	public bool showDebugText = false;

	bool lastSwatchButtonClickedWasOfRecentlyUsedType = false;
}

[System.Serializable]
public class ColoringSheetReservedColorEntry
{
	/// <summary>
	/// Matched by array position: entry i replaces palette slot i.
	/// </summary>
	public Color color;
	public Color replacement;
}
