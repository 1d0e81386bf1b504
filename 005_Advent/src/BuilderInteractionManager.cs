using System.Collections.Generic;
using Advent.Core;
using Advent.CoreExtensions;
using DTT.MinigameBoard.TrayButtonSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class BuilderInteractionManager : MonoBehaviour
{
	//-----------------------------------------------------------------------------
	// VARIABLES
	//-----------------------------------------------------------------------------
	#region VARIABLES

	public float scaleModifier = 0.05f;
	public float rotationModifier = 20f;
	public float scaleMax = 0.8f;
	public float scaleMin = 0.5f;

	private float draggingThreshold = 0.01f;
	protected string currentSelectedOrnament;

	public string CurrentSelectedOrnament
	{
		get { return currentSelectedOrnament; }
	}

	private Dictionary<Texture2D, Texture2D> readableTextureCache = new Dictionary<Texture2D, Texture2D>();

	public BuilderManager builderManager;
	public BuilderTrayHandler trayHandler;

	public GameObject EditModePanel;
	public GameObject EditedObject;

	public bool AutoMovePlaceableToFrontOnClick = false;

	private bool isMouseDragging;
	private bool draggingThresholdReached;
	private bool clearingObjects = false;
	private Vector3 dragOffset;
	private Vector3 startingDragPos;
	private GameObject DraggedObject;
	// Prevents the currently selected object from being unintentionally determined after modifying its state.
	// The current use is when exiting draggin an object.  Also keeps checking clicks while the mouse is held down,
	// preventing the camera from unlocking while holding.
	bool clickSafety = false;

	public ConfirmModal confirmModal;

	public Vector3 BuilderCamPositionOrig;
	public ScrollingSceneCamera BuilderCam;

	private bool MobileInputZoomLock;

	// Set by every edit of the design and cleared when it is saved; the exit buttons ask to
	// confirm while it is set, and send the deselect event to close the edit panel first.
	public static bool isDirty;
	public static string DESELECT_PLACEABLE_EVENT = "DeselectPlaceable";

	private struct RaycastHitPlaceableItem
	{
		public RaycastHit2D hit;
		public int placeableSortingNumber;
		public int placeableIndex;
		public SpriteRenderer spriteRenderer;
	}

	#endregion VARIABLES

	//-----------------------------------------------------------------------------
	// STANDARD
	//-----------------------------------------------------------------------------
	#region STANDARD

	protected void Start()
	{
		isDirty = false;
		EventManager.instance.AddEventListener(DESELECT_PLACEABLE_EVENT, OnDeselectPlaceable);
		OnInitializationEvent?.Invoke();
		trayHandler.FillTrays();

		if (EditModePanel)
		{
			EditModePanel.SetActive(false);
		}
	}

	/// <summary>This function is called every frame, if the
	/// Behaviour is enabled.</summary>
	private void Update()
	{
		if (Input.touchCount == 0)
		{
			MobileInputZoomLock = false;
		}
		// Two or more touches hand input to the camera for pinch and pan. The lock holds until
		// every finger is lifted, so a leftover single touch after a pinch never starts a drag or
		// a selection.
		if (Input.touchCount >= 2 || MobileInputZoomLock)
		{
			MobileInputZoomLock = true;

			// Cannot drag on  mouse with 2 finger input, zoom/pan camera instead
			isMouseDragging = false;
			draggingThresholdReached = false;
			DraggedObject = null;
			BuilderCam.LockCamera = false;

			return;
		}
		// Only the press and release frames are handled here. Frames where the button is held fall
		// through to the dragging branch below.
		if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0))
		{
			if (Input.GetMouseButtonDown(0))
			{
				clearingObjects = false;
			}

			if (IsPointerOverUIObject())
			{
				return;
			}

			if (clickSafety == true)
			{
				return;
			}

			// Ray direction is zero, so RaycastAll returns every 2D collider lying under the
			// pointer, not just the first one.
			Vector3 rayPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D[] hitInfo = Physics2D.RaycastAll(new Vector2(rayPos.x, rayPos.y), Vector2.zero);

			if (hitInfo.Length != 0)
			{
				bool hitPlaceableItem = false;
				int selectedPlaceable = -1;
				int placeableSortingNumber = 0;
				bool hitInteractableArea = false;
				bool wasHitFullyTransparent = true;

				List<RaycastHitPlaceableItem> raycastHitPlaceableObjects = new List<RaycastHitPlaceableItem>();

				for (int i = 0; i < hitInfo.Length; i++)
				{
					if (hitInfo[i].collider.CompareTag("BuilderPlaceable"))
					{
						hitPlaceableItem = true;

						SpriteRenderer hitSpriteRenderer = hitInfo[i].transform.gameObject.GetComponent<SpriteRenderer>();

						int priority = hitSpriteRenderer.sortingOrder;

						RaycastHitPlaceableItem raycastHitPlaceableItem = new RaycastHitPlaceableItem()
						{
							hit = hitInfo[i],
							placeableSortingNumber = priority,
							placeableIndex = i,
							spriteRenderer = hitSpriteRenderer
						};

						raycastHitPlaceableObjects.Add(raycastHitPlaceableItem);

					}
					if (hitInfo[i].collider.CompareTag("BuilderInteractableArea"))
					{
						hitInteractableArea = true;
					}
				}

				if (hitPlaceableItem)
				{
					// The sort is ascending by sortingOrder, so index 0 is the lowest-drawn
					// placeable. It is only the default pick if no hit passes the alpha test.
					raycastHitPlaceableObjects.Sort((x, y) =>
					{
						return x.placeableSortingNumber - y.placeableSortingNumber;
					});

					selectedPlaceable = raycastHitPlaceableObjects[0].placeableIndex;
					placeableSortingNumber = raycastHitPlaceableObjects[0].placeableSortingNumber;



					// This walks from the highest sortingOrder down. The first opaque hit that
					// sorts above the default is selected. With orders 2, 5 and 7, and 7
					// transparent where it was hit, the loop skips 7 and selects 5.
					for (int i = raycastHitPlaceableObjects.Count - 1; i >= 0; i--)
					{
						RaycastHitPlaceableItem raycastHitPlaceableItem = raycastHitPlaceableObjects[i];

						if (PlaceableSpriteAlphaTestSuccessful(raycastHitPlaceableItem.hit, raycastHitPlaceableItem.spriteRenderer))
						{
							wasHitFullyTransparent = false;

							// A strict greater-than means an opaque hit at the same order as the
							// default leaves the default in place.
							if (raycastHitPlaceableItem.placeableSortingNumber > placeableSortingNumber)
							{
								selectedPlaceable = raycastHitPlaceableItem.placeableIndex;
								placeableSortingNumber = raycastHitPlaceableItem.placeableSortingNumber;
								break;
							}
						}
					}

				}
				if (Input.GetMouseButtonUp(0))
				{
					// Handles releasing a valid drag event
					if (isMouseDragging && draggingThresholdReached)
					{
						isDirty = true;
						isMouseDragging = false;
						draggingThresholdReached = false;

						// If placed outside an interactable area, remove the object.
						if (!hitInteractableArea)
						{
							builderManager.RemovePlaceable(DraggedObject);
						}
					}
					//---------------------------

					// If the camera was panning, do not check for item selection
					// Instead, disable edit mode if listening
					else if (Vector3.Distance(BuilderCamPositionOrig, BuilderCam.transform.position) > 0.3f)
					{
						DisableEditModeIfActive();
					}
					//---------------------------

					// Handles releasing a valid selection event
					else
					{
						// Find the desired placeable item based on selection handling and object selection history
						if (hitPlaceableItem && ((currentSelectedOrnament == null) || (!wasHitFullyTransparent)))
						{
							if (EditedObject != null)
								HelperChildren.GetChildren(EditedObject)[0].SetActive(false);
							if (EditModePanel)
							{
								EditModePanel.SetActive(true);
							}
							EditedObject = hitInfo[selectedPlaceable].collider.gameObject;
							HelperChildren.GetChildren(EditedObject)[0].SetActive(true);

							EventManager.instance.DispatchEvent(BuilderSFX.SELECT_PLACED_OBJECT, null);

							if (AutoMovePlaceableToFrontOnClick)
							{
								builderManager.BringPlaceableToTopLayer(EditedObject);
							}
						}
						//---------------------------

						// Add a new object to builder.
						else if (hitInteractableArea && (currentSelectedOrnament != null))
						{
							//If we are out of edit mode, meaning a placeable was selected     AND     clearing objects is false
							if (!DisableEditModeIfActive() && !clearingObjects)
							{
								// Coordinates are converted into builderManager's local space
								// before DropPlaceable receives them.
								Vector3 localBuilderSpacePoint = builderManager.transform.InverseTransformPoint(rayPos);

								DropPlaceable(localBuilderSpacePoint.x, localBuilderSpacePoint.y);
							}

						}
						//Else remove current selection
						else
						{
							DisableEditModeIfActive();
						}
					}

					isMouseDragging = false;
					draggingThresholdReached = false;
					DraggedObject = null;
					hitInteractableArea = false;

					BuilderCam.LockCamera = false;
					//---------------------------
				}
				else if (Input.GetMouseButtonDown(0) && !isMouseDragging)
				{
					// This baseline is what the pan check on release compares against.
					BuilderCamPositionOrig = BuilderCam.transform.position;

					// Only set this after the click down, because the mouse button up needs to detect edit mode
					if (hitPlaceableItem)
					{
						isMouseDragging = true;
						DraggedObject = hitInfo[selectedPlaceable].collider.gameObject;
						startingDragPos = DraggedObject.transform.position;
						// The offset keeps the point that was grabbed under the pointer, so the
						// item does not jump its pivot to the cursor.
						dragOffset = DraggedObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f));
					}
				}
			}
			//Else remove current selection.
			else
			{
				DisableEditModeIfActive();
			}
		}

		// Attempted to unlock camera bug fix.
		// Currently this:
		// 1. Prevents camera locking by dragging
		// 2. Allows camera locking by dragging possibly too close to a placeable
		// 3. Does not allow camera moving from a mouse button hold onto a placeable - (Input changes not yet set to work without a mouse button hold)
		else if (isMouseDragging)
		{
			// If the button was released on a frame the press/release branch skipped, for example
			// over UI or under clickSafety, the dragged item is removed.
			if (!Input.GetMouseButton(0))
			{
				isMouseDragging = false;
				draggingThresholdReached = false;

				if (DraggedObject != null)
				{
					isDirty = true;
					builderManager.RemovePlaceable(DraggedObject);
				}
			}

			Vector3 dragPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f);
			Vector3 worldPointToDrag = Camera.main.ScreenToWorldPoint(dragPosition) + dragOffset;
			// Until the item has moved more than draggingThreshold (0.01 units), the press still
			// counts as a click. After that, release is handled as a drop.
			if (Vector3.Distance(worldPointToDrag, startingDragPos) > draggingThreshold)
			{
				DisableEditModeIfActive();

				// Locking the camera stops the scrolling camera from panning while an item is
				// dragged.
				BuilderCam.LockCamera = true;

				draggingThresholdReached = true;
				DraggedObject.transform.position = worldPointToDrag;

				Vector3 rayPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				RaycastHit2D[] hitInfo = Physics2D.RaycastAll(new Vector2(rayPos.x, rayPos.y), Vector2.zero);

				if (hitInfo.Length != 0)
				{
					// Determine if placeable asset is within an interacable area, and display half alpha if not
					bool hitInteractableArea = false;
					for (int i = 0; i < hitInfo.Length; i++)
					{
						if (hitInfo[i].collider.tag == "BuilderInteractableArea")
						{
							hitInteractableArea = true;
						}
					}
					// Items outside any interactable area are drawn at half alpha. Releasing them
					// there removes them.
					if (hitInteractableArea)
					{
						DraggedObject.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(DraggedObject.GetComponent<SpriteRenderer>().color, 1f);
					}
					else
					{
						DraggedObject.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(DraggedObject.GetComponent<SpriteRenderer>().color, .5f);
					}
					//--------------------------
				}
			}
		}
		else
		{
			BuilderCam.LockCamera = false;
			//---------------------------
		}

		// clickSafety stays on until the button is fully released, so one held press cannot
		// trigger more than one action.
		if (clickSafety == true && !Input.GetMouseButton(0))
		{
			clickSafety = false;
		}
	}

	//This return true if it hits a pixel with alpha greater than the input threshold
	private bool PlaceableSpriteAlphaTestSuccessful(RaycastHit2D hit, SpriteRenderer spriteRenderer, float threshold = 0.01f)
	{
		Vector2 spritePosition = hit.transform.position;
		Vector2 localPoint = Quaternion.Inverse(hit.transform.rotation) * (hit.point - spritePosition);

		var size = ((BoxCollider2D)hit.collider).size * hit.transform.localScale;
		Vector2 offset = new Vector2(Mathf.InverseLerp(-size.x / 2, size.x / 2, localPoint.x),
									 Mathf.InverseLerp(-size.y / 2, size.y / 2, localPoint.y));
		if (spriteRenderer.flipX)
		{
			offset.x = 1f - offset.x;
		}
		if (spriteRenderer.flipY)
		{
			offset.y = 1f - offset.y;
		}

		var sprite = spriteRenderer.sprite;

		Texture2D readableTexture = GetReadableTexture2D(sprite.texture);

		Vector2 pixelUV = new Vector2(
			(sprite.rect.x + sprite.rect.width * offset.x) / readableTexture.width,
			(sprite.rect.y + sprite.rect.height * offset.y) / readableTexture.height
		);

		Color color = readableTexture.GetPixelBilinear(pixelUV.x, pixelUV.y);
		return color.a >= threshold;
	}

	/// <summary>
	/// Unreadable textures are copied through the GPU once, then cached for each source texture for
	/// the life of this component.
	/// </summary>
	private Texture2D GetReadableTexture2D(Texture2D spriteTex)
	{
		if (spriteTex.isReadable)
		{
			return spriteTex;
		}

		Texture2D existingTexture;
		if (readableTextureCache.TryGetValue(spriteTex, out existingTexture))
		{
			return existingTexture;
		}

		Texture2D texture = DuplicateTexture(spriteTex);
		readableTextureCache[spriteTex] = texture;

		return texture;
	}

	private Texture2D DuplicateTexture(Texture2D source)
	{
		RenderTexture renderTex = RenderTexture.GetTemporary(
					source.width,
					source.height,
					0,
					RenderTextureFormat.ARGB32,
					RenderTextureReadWrite.Linear);

		Graphics.Blit(source, renderTex);
		// The active render texture is saved and restored, because ReadPixels reads from whichever
		// texture is active.
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = renderTex;
		Texture2D readableText = new Texture2D(source.width, source.height);
		readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
		readableText.Apply();
		RenderTexture.active = previous;
		RenderTexture.ReleaseTemporary(renderTex);

		return readableText;
	}

	#endregion STANDARD

	//-----------------------------------------------------------------------------
	// ADD - DROP - PLACEABLE
	//-----------------------------------------------------------------------------
	#region ADD - DROP - PLACEABLE

	public virtual void AddPlaceable(float x, float y)
	{
		isDirty = true;
		builderManager.AddPlaceable(currentSelectedOrnament, x, y, 0f, -1f);
		EventManager.instance.DispatchEvent(BuilderSFX.PLACEOBJECT, currentSelectedOrnament);
	}

	public virtual void DropPlaceable(float x, float y)
	{
		isDirty = true;
		builderManager.DropPlaceable(currentSelectedOrnament, x, y);
		EventManager.instance.DispatchEvent(BuilderSFX.PLACEOBJECT, currentSelectedOrnament);
	}
#endregion ADD - DROP - PLACEABLE

	//-----------------------------------------------------------------------------
	// UI OBJECT HELPERS
	//-----------------------------------------------------------------------------
	#region UI OBJECT HELPERS
	// Verify that the current user input was on the UI canvas before interected with a game object.
	private bool IsPointerOverUIObject()
	{
		PointerEventData eventDataCurPos = new PointerEventData(EventSystem.current);
		eventDataCurPos.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurPos, results);
		return results.Count > 0;
	}

	/// <summary>
	/// Returns true only if something was deselected. Callers use this to let a click end edit mode
	/// without doing anything else.
	/// </summary>
	void OnDeselectPlaceable(object e) => DisableEditModeIfActive();

	void OnDestroy() => EventManager.instance.RemoveEventListener(DESELECT_PLACEABLE_EVENT, OnDeselectPlaceable);

	private bool DisableEditModeIfActive()
	{
		//If an object is currently selected that has not been moved and is in Edit Mode
		if (EditedObject != null)
		{
			//Close the edit bar
			HelperChildren.GetChildren(EditedObject)[0].SetActive(false);   //Disable the selection circle
			EditedObject = null; //Close the edit mode panel since an object was actually deselected

			if (EditModePanel)
			{
				EditModePanel.SetActive(false);
			}
			return true;
		}
		return false;
	}

	//
	//Enable a click safe timer that forces player to lift up their mouse before performing another mouse check
	//This is intended to stop mouse checking when the user clicks an undo button
	public void EnableClickSafety()
	{
		clickSafety = true;
	}

	#endregion UI OBJECT HELPERS

	//-----------------------------------------------------------------------------
	// TRAY / TOGGLE / BUTTON METHODS
	//-----------------------------------------------------------------------------
	#region TRAY / TOGGLE / BUTTON METHODS

	public virtual void ToggleTouched(string category, string item, GameObject tb)    //Tray Button version
	{
		isDirty = true;
		bool toggleOn = builderManager.ToggleOn(category, item);
		trayHandler.UpdateToggleTrayButton(toggleOn, category, tb);

		EventManager.instance.DispatchEvent(BuilderSFX.SECOND_COLUMN_SELECT, category);
	}

	public void SelectTouched(string category, string item, GameObject tb)  //Tray Button version
	{
		isDirty = true;
		bool onOff = builderManager.SelectOn(category, item); //If the select call actually turns both of these on
		trayHandler.UpdateToggleTrayButton(onOff, category, tb);
	}

	public void SaveButton()
	{
		builderManager.SaveToFile();
		isDirty = false;
		EventManager.instance.DispatchEvent(BuilderSavedMessage.BUILDER_SAVED_EVENT);
	}

	public void LoadButton()
	{
	}
	//
	//
	public virtual void ClearButton()
	{
		// clearingObjects stays set until the next press, so a release arriving right after Clear
		// does not drop an item.
		clearingObjects = true;
		DisableEditModeIfActive();  //Disable edit tool edit mode
		trayHandler.UnselectAllToggleButtons(); //Unselect all of the toggle pallet options - does not make additonal events like this causes.
		builderManager.ClearDesign(true);   //Clear the current design and sync clear the current file that may be loaded up
	}

	public void OnClickConfirmClear()
	{
		confirmModal.SetupModal(
			() => { ClearButton(); EnableClickSafety(); },
			() => { EnableClickSafety(); });
		confirmModal.showModal();
	}

	public void OnClickConfirmExit()
	{
		SceneNavigator.GoToHomebase();
	}

	#endregion TRAY / TOGGLE / BUTTON METHODS

	//-----------------------------------------------------------------------------
	// PLACEABLE
	//-----------------------------------------------------------------------------
	#region PLACEABLE

	public void OrnamentIconClicked(string prefabName, GameObject tb)
	{
		EventManager.instance.DispatchEvent(BuilderSFX.SECOND_COLUMN_SELECT, prefabName);
		currentSelectedOrnament = prefabName;
		trayHandler.SelectPlaceableTrayButton(tb);
	}
	public void OrnamentIconsOff()
	{
		currentSelectedOrnament = null;
		trayHandler.UnselectPlaceableTrayButton();
	}
	// Called when a ButtonClick is used to create an event dispatch
	public void ChangeTray(string tray)
	{
		OrnamentIconsOff();
		trayHandler.ChangeTrays(tray);
	}

	//--------------------------------------------------
	// AUTOMATIC VISUAL BUTTON SELECTIONS
	//--------------------------------------------------
	public void SelectTrayButton_VisualOnly(string trayName)
	{
		foreach (var tray in trayHandler.menuTrays)
		{
			if (tray.name == trayName && tray.categoryInfo.categoryButtonInstance)
			{
				tray.categoryInfo.categoryButtonInstance.Select();
				return;
			}
		}
	}

	//--------------------------------------------------
	// AUTOMATIC SELECTION
	//--------------------------------------------------
	//
	//
	//This selects like normal but doesn't fire an event, and can be used to replace an onboarding event
	//
	// This function is specifically designed to fit the level generator formatting
	public void SelectFirstItemInTray_VisualOnly(string trayName)
	{
		foreach (var tray in trayHandler.menuTrays)
		{
			if (tray.name == trayName)
			{
				ItemScrollMenu itemScrollMenu = tray.menuObject.GetComponent<ItemScrollMenu>();

				if (itemScrollMenu != null)
				{
					// Assumes the tray's scroll content has at least one child. This only updates
					// the button's appearance; currentSelectedOrnament is not changed.
					Transform firstItem = itemScrollMenu.ScrollingContent.content.GetChild(0);
					trayHandler.SelectPlaceableTrayButton(firstItem.gameObject);
				}
			}
		}
	}

	//
	//Called when the close button in an item scroller menu is pressed
	//Disables currently highlight button and clears current selected staged tile.
	public void CloseAllItemScrollMenus()
	{
		foreach (var tray in trayHandler.menuTrays)
		{
			ItemScrollMenu itemScrollMenu = tray.menuObject.GetComponent<ItemScrollMenu>();
			if (itemScrollMenu != null)
			{
				itemScrollMenu.OnCloseButton();
			}
		}
		OrnamentIconsOff();
	}
	#endregion PLACEABLE

	//-----------------------------------------------------------------------------
	// EDIT MENU
	//-----------------------------------------------------------------------------
	#region EDIT MENU

	public virtual void ScaleModify(bool IncreaseScale)
	{
		Vector3 scale = new Vector3(scaleModifier, scaleModifier, 1f);
		// The limit is checked on the projected x scale. Steps of 0.05 from 0.5 stop at 0.8. Float
		// drift can leave a step just short of a limit.
		float ScaleCalc = EditedObject.transform.localScale.x + (IncreaseScale ? scaleModifier : -scaleModifier);
		isDirty = true;

		if (IncreaseScale)
		{
			if ((ScaleCalc <= scaleMax))
			{
				EditedObject.transform.localScale += scale;
			}
		}
		else
		{
			if ((ScaleCalc >= scaleMin))
			{
				EditedObject.transform.localScale -= scale;
			}
		}
	}

	public void RotationModify(bool IncreaseAngle)
	{
		isDirty = true;
		if (IncreaseAngle)
		{
			// In Unity, a positive z rotation is counter-clockwise, so an increase turns the item
			// clockwise.
			EditedObject.transform.Rotate(0f, 0f, -rotationModifier);
		}
		else
		{
			EditedObject.transform.Rotate(0f, 0f, rotationModifier);
		}
	}
	//
	//current layer is whether it is above or below the border layer
	public virtual void LayerModify(bool IncreaseLayer)
	{
		//IncreaseLayer only refers to the overall sorting order within the layer of placeables.
		//The layer of placeables sorting order class relative to the foreground and background is fixed.
		//   -2 is background plants
		//   -1 is background normal
		//	  0 is border
		//   1 is foreground normal
		isDirty = true;
		builderManager.LayerModify(IncreaseLayer, EditedObject);
	}

	public virtual void FlipModify(bool HorizontalFlip)
	{
		isDirty = true;
		if (HorizontalFlip)
		{
			EditedObject.GetComponent<SpriteRenderer>().flipX = !EditedObject.GetComponent<SpriteRenderer>().flipX;
		}
		else
		{
			EditedObject.GetComponent<SpriteRenderer>().flipY = !EditedObject.GetComponent<SpriteRenderer>().flipY;
		}
	}

	//Kind of a misnomer, this is called from the edit mode trashcan button
	public void ToolbarDelete()
	{
		// builderManager removes the item while EditedObject still points at it, then edit mode is
		// closed.
		isDirty = true;
		builderManager.RemovePlaceable(EditedObject);
		DisableEditModeIfActive();

		// Disable new actions momentarily to prevent accidental clicking.
		EnableClickSafety();
	}

	#endregion EDIT MENU

	//-----------------------------------------------------------------------------
	// BUILDER INITIALIZATION
	//-----------------------------------------------------------------------------
	#region BUILDER INITIALIZATION

	[System.NonSerialized] public UnityEvent OnInitializationEvent = new UnityEvent();

	#endregion BUILDER INITIALIZATION
}
