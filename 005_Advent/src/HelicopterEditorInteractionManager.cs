/*
 * Handles mouse editing of the current level set. Pressing an object panel stores its key, and
 * dragging into the scene takes an instance from that key's pool and records a new notation (LON).
 * Pressing a scene object drags it and writes its position back to its LON. A short in-place click
 * opens the probability window, and a right-click removes the object. levelObjectMap pairs each
 * spawned object with its LON, and Link/Unlink keep the set's list, that map and the pools in
 * step. The scene is rebuilt whenever the data manager reports a change of set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class HelicopterEditorInteractionManager : MonoBehaviour
{
	public HelicopterEditorDataManager dataManager;
	public HelicopterEditorUIManager uiManager;

	/// <summary>
	/// The key of the object panel pressed in the UI. It is cleared on every release.
	/// </summary>
	string storedObjectKey;
	/// <summary>
	/// Set once an instance has been spawned, or Space has set the key, during the current press,
	/// so dragging over the scene spawns at most one object.
	/// </summary>
	bool overScene;

	public LevelObjectManager levelObjectManager;

	LevelObject draggedLevelObject;
	Vector3 draggedLevelObject_MouseOffset;

	public Transform levelPlaneTransform;
	public Vector2 editorBounds;
	public bool drawBoundsWithDebugLines;
	public bool drawObjectBoundsWithDebugLines;

	[Header("Click Detection")]
	public float clickDurationThreshold;
	public float clickDistanceThreshold;

	float startClickMouseTime;
	float clickDragDistance;
	Vector2 lastDragPosition;

	/// <summary>
	/// Maps each level object in the scene to the notation that stores it in the current set.
	/// </summary>
	Dictionary<LevelObject, LevelDataManager.LevelObjectNotation> levelObjectMap = new Dictionary<LevelObject, LevelDataManager.LevelObjectNotation>();

	private void Start()
	{
		dataManager.OnSelectedLevelSetChanged += LoadLevelObjects;
	}

	/// <summary>
	/// The combined renderer bounds of the dragged object, computed once per press for debug
	/// drawing and reset on release.
	/// </summary>
	Bounds? rendererBounds = null;
	Vector3 rendererBoundsStartPosition;

	public void Update()
	{
		if (drawBoundsWithDebugLines)
		{
			DrawDebugBounds();
		}

		if (Input.GetMouseButtonDown(0))
		{
			lastDragPosition = Input.mousePosition;
			startClickMouseTime = Time.time;
			clickDragDistance = 0f;

			// The user is pressing down on the mouse, so choose pick up the level object that is stored in the UIElement
			List<RaycastResult> results;
			if (IsPointerOverUIObject(out results))
			{
				// Only the first UI raycast result is checked for an object panel.
				var firstResult = results[0];

				var levelObjInfo = firstResult.gameObject.GetComponent<HelicopterEditorObjectPanel>();
				if (levelObjInfo != null)
				{
					// The key is kept only if a pool exists for it. Otherwise the stored key is
					// left as it was.
					if (levelObjectManager.GetPoolEntryByName(levelObjInfo.objectKey) != null)
					{
						storedObjectKey = levelObjInfo.objectKey;
					}
				}
				else 
					storedObjectKey = null;
			}
			// Drag an existing level object instead
			else
			{
				uiManager.HideObjectProbabilityWindow();

				// Picks whichever 2D collider lies under the cursor. It counts only if that
				// collider's GameObject holds a LevelObject.
				Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));

				if (hit != null && (hit.gameObject.GetComponent<LevelObject>() != null))
				{
					draggedLevelObject = hit.gameObject.GetComponent<LevelObject>();

					// A z of 5 gives ScreenToWorldPoint a depth from the camera. The offset keeps
					// the grab point under the cursor during the drag.
					var mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5f);
					mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
					draggedLevelObject_MouseOffset = draggedLevelObject.transform.position - mousePosition;
				}
			}
		}

		if (Input.GetMouseButton(0))
		{
			// Generate a new level object from pool memory if overScene.
			if (!overScene && !string.IsNullOrWhiteSpace(storedObjectKey) && !IsPointerOverUIObject())
			{
				overScene = true;

				var poolEntry = levelObjectManager.GetPoolEntryByName(storedObjectKey);
				draggedLevelObject = poolEntry.pool.GetInstanceFromPool() as LevelObject;
				draggedLevelObject_MouseOffset = Vector3.zero;

				var lon = CreateLON(storedObjectKey, draggedLevelObject);
				LinkLevelObjectToLON(draggedLevelObject, lon);

				dataManager.LevelSetModified();
			}

			// Drag the pieces
			if (draggedLevelObject != null)
			{
				var mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 5f);

				// Click Detection - If the mouse hasn't been dragged far enough, don't drag the object.
				if (clickDragDistance > clickDistanceThreshold)
				{
					draggedLevelObject.transform.position = Camera.main.ScreenToWorldPoint(mousePosition) + draggedLevelObject_MouseOffset;

					// Only objects in the map write their new position back to the data.
					if (levelObjectMap.TryGetValue(draggedLevelObject, out LevelDataManager.LevelObjectNotation lon))
					{
						lon.position = ConvertLevelObjectPositionToLONPosition(draggedLevelObject);
						dataManager.LevelSetModified();
					}
				}

				if (drawObjectBoundsWithDebugLines)
				{
					if (!rendererBounds.HasValue)
					{
						var renderers = draggedLevelObject.gameObject.GetComponentsInChildren<Renderer>();
						var bounds = new Bounds();

						foreach (var renderer in renderers)
						{
							// A new Bounds has zero extents, so the first renderer seeds the box
							// and later ones are encapsulated into it.
							if (bounds.extents == Vector3.zero)
							{
								bounds = renderer.bounds;
							}
							else
							{
								bounds.Encapsulate(renderer.bounds);
							}
						}
						rendererBounds = bounds;
						rendererBoundsStartPosition = draggedLevelObject.transform.position;
					}
					else
					{
						// offset the renderer bounds from its start position
						var b = rendererBounds.Value;
						// Shifts the cached box by how far the object has moved since caching,
						// instead of rebuilding it from the renderers.
						var cc = b.center + (draggedLevelObject.transform.position - rendererBoundsStartPosition);
						var offsetY = Vector3.up * b.extents.y;
						var offsetW = Vector3.right * b.extents.x;
						var c44 = cc + offsetY - offsetW;
						var c11 = cc + offsetY + offsetW;
						var c00 = cc - offsetY - offsetW;
						var c10 = cc - offsetY + offsetW;

						Debug.DrawLine(c44, c11, Color.white);
						Debug.DrawLine(c00, c10, Color.white);
						Debug.DrawLine(c44, c00, Color.white);
						Debug.DrawLine(c11, c10, Color.white);
					}
				}

				// Duplicate the held level object when spacebar is pressed.
				if (Input.GetKeyDown(KeyCode.Space))
				{
					var pool = draggedLevelObject.Pool;

					// When dragging an object that was already in the scene, the key is looked up
					// from its pool. Setting overScene stops the spawn branch above from adding a
					// second copy.
					if (string.IsNullOrWhiteSpace(storedObjectKey))
					{
						storedObjectKey = levelObjectManager.GetNameFromPool(pool);
						overScene = true;
					}

					if (!string.IsNullOrWhiteSpace(storedObjectKey))
					{
						// The copy is placed at the cursor, and the held object keeps being
						// dragged.
						var newLevelObject = pool.GetInstanceFromPool() as LevelObject;
						newLevelObject.transform.position = Camera.main.ScreenToWorldPoint(mousePosition) + draggedLevelObject_MouseOffset;

						var lon = CreateLON(storedObjectKey, newLevelObject);
						LinkLevelObjectToLON(newLevelObject, lon);

						dataManager.LevelSetModified();
					}
				}
			}

			var mdp = (Vector2)Input.mousePosition;
			// This adds up the path length, not the net displacement, so moving away and back
			// still counts as dragging.
			clickDragDistance += (lastDragPosition - mdp).magnitude;
			lastDragPosition = mdp;
		}

		if (Input.GetMouseButtonUp(0))
		{
			rendererBounds = null;

			// if mouse is up, save data
			var overUI = IsPointerOverUIObject();

			// A click must be short, in place, off the UI and on an object. Only then does the
			// probability window open.
			var clickedBriefly = Time.time - startClickMouseTime < clickDurationThreshold;
			var clickedInPlace = clickDragDistance < clickDistanceThreshold;

			if (!overUI && clickedInPlace && clickedBriefly && draggedLevelObject != null)
			{
				if (levelObjectMap.TryGetValue(draggedLevelObject, out LevelDataManager.LevelObjectNotation lon))
				{
					uiManager.ShowObjectProbabilityWindow(lon);
				}
			}

			// The drag state is reset on every release, whether or not a click was detected.
			storedObjectKey = null;
			overScene = false;
			draggedLevelObject = null;
			draggedLevelObject_MouseOffset = Vector3.zero;
		}

		if (Input.GetMouseButtonDown(1) && !IsPointerOverUIObject())
		{
			Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));

			if (hit != null && (hit.gameObject.GetComponent<LevelObject>() != null))
			{
				LevelObject targetLevelObject;
				targetLevelObject = hit.gameObject.GetComponent<LevelObject>();

				// A right-click removes both the scene object and its LON from the set.
				UnlinkLevelObjectToLON(targetLevelObject, true);
				dataManager.LevelSetModified();
			}
		}
	}

	LevelDataManager.LevelObjectNotation CreateLON(string objectKey, LevelObject levelObject)
	{
		return new LevelDataManager.LevelObjectNotation()
		{
			objectKey = objectKey,
			position = ConvertLevelObjectPositionToLONPosition(levelObject)
		};
	}

	#region Level Geometry Conversions
	/// <summary>
	/// Converts a LON to a world position. The offset is the plane's top-left corner, x grows to
	/// the right and y grows downward. For example, x = XBounds/2 gives xLerp 0.5, which is the
	/// plane's horizontal centre.
	/// </summary>
	Vector3 ConvertLONPositionToLevelObjectPosition(LevelDataManager.LevelObjectNotation lon)
	{
		float xLerp = InverseLerpUnclamped(0, LevelDataManager.XBounds, lon.position.x);
		float yLerp = InverseLerpUnclamped(0, LevelDataManager.YBounds, lon.position.y);

		var offset = levelPlaneTransform.position - editorBounds.x * levelPlaneTransform.right + editorBounds.y * levelPlaneTransform.up;

		var position = offset + (editorBounds.x * 2f * xLerp) * levelPlaneTransform.right - (editorBounds.y * 2f * yLerp) * levelPlaneTransform.up;

		return position;
	}

	/// <summary>
	/// The reverse mapping: the world offset from -editorBounds.x to +editorBounds.x becomes 0 to
	/// XBounds, and the offset from +editorBounds.y to -editorBounds.y becomes 0 to YBounds.
	/// </summary>
	Vector2 ConvertLevelObjectPositionToLONPosition(LevelObject levelObject)
	{
		var offsetPosition = levelObject.transform.position - levelPlaneTransform.position;
		float xLerp = InverseLerpUnclamped(-editorBounds.x, editorBounds.x, offsetPosition.x) * LevelDataManager.XBounds;
		float yLerp = InverseLerpUnclamped(editorBounds.y, -editorBounds.y, offsetPosition.y) * LevelDataManager.YBounds;

		return new Vector2(xLerp, yLerp);
	}

	/// <summary>
	/// Not clamped, so values outside a to b give results below 0 or above 1. When a equals b it
	/// returns 0 to avoid dividing by zero.
	/// </summary>
	float InverseLerpUnclamped(float a, float b, float value)
	{
		if (a == b)
			return 0;
		else
			return (value - a) / (b - a);
	}
	#endregion

	#region Level Data CRUD
	/// <summary>
	/// With no set, nothing is linked and the object stays out of the map. The Contains check lets
	/// loading reuse LONs that are already in the set. Dictionary.Add throws if the object is
	/// already mapped.
	/// </summary>
	public void LinkLevelObjectToLON(LevelObject levelObject, LevelDataManager.LevelObjectNotation lon)
	{
		var set = dataManager.GetCurrentLevelSet();

		if (set == null) return; // no level sets in the file, this won't work!

		// Save level data by adding to the set's LONs
		if (!set.levelObjectNotations.Contains(lon))
		{
			set.levelObjectNotations.Add(lon);
		}

		// Map this Level Object to its LON
		levelObjectMap.Add(levelObject, lon);
	}

	/// <summary>
	/// Objects that are not mapped are still sent back to their pool. Pass false to keep the LON in
	/// the set, which clears the scene without changing the data.
	/// </summary>
	public void UnlinkLevelObjectToLON(LevelObject levelObject, bool removeLONFromSet = true)
	{
		var set = dataManager.GetCurrentLevelSet();

		if (set == null || !levelObjectMap.ContainsKey(levelObject) || levelObjectMap[levelObject] == null)
		{
			levelObjectMap.Remove(levelObject);
			levelObject.ReturnToPool();
			return;
		}

		var lon = levelObjectMap[levelObject];

		// Remove the LON from the set's level data
		if (set.levelObjectNotations.Contains(lon) && removeLONFromSet)
		{
			set.levelObjectNotations.Remove(lon);
		}

		// Unmap this Level Object to its LON
		levelObjectMap.Remove(levelObject);

		levelObject.ReturnToPool();

	}
	#endregion

	/// <summary>
	/// Using level set, spawn in level objects and their LONs
	/// </summary>
	public void LoadLevelObjects()
	{
		// Clears first so the old objects return to their pools before the new set's objects are
		// taken from them.
		ClearLevelObjects();

		var set = dataManager.GetCurrentLevelSet();

		if (set == null) return;	// no level sets in the file, this won't work!

		// Spawn in level objects and map them
		foreach (var lon in set.levelObjectNotations)
		{
			var poolEntry = levelObjectManager.GetPoolEntryByName(lon.objectKey);
			var levelObj = poolEntry.pool.GetInstanceFromPool() as LevelObject;
			levelObj.transform.position = ConvertLONPositionToLevelObjectPosition(lon);

			LinkLevelObjectToLON(levelObj, lon);
		}

		uiManager.HideObjectProbabilityWindow();
	}

	public void ClearLevelObjects()
	{
		// Clear level objects in scene
		foreach (var levelObj in levelObjectMap.Keys.ToArray())
		{
			UnlinkLevelObjectToLON(levelObj, false);
		}
	}

	// Returns 'true' if we touched or hovering on Unity UI element.
	private bool IsPointerOverUIObject()
	{
		// The results list is not used; any UI hit counts.
		return IsPointerOverUIObject(out var results);
	}

	// Returns 'true' if we touched or hovering on Unity UI element.
	private bool IsPointerOverUIObject(out List<RaycastResult> results)
	{
		// Raycasts all UI at the mouse position through the current EventSystem. Any hit at all
		// returns true.
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}

	/// <summary>
	/// Draws the editor area in red, centred on the plane and extending editorBounds along its
	/// right and up axes.
	/// </summary>
	void DrawDebugBounds()
	{
		var hh = levelPlaneTransform.up * editorBounds.y;
		var ww = levelPlaneTransform.right * editorBounds.x;

		var centre = levelPlaneTransform.position;

		var c44 = centre + hh - ww;
		var c11 = centre + hh + ww;
		var c00 = centre - hh - ww;
		var c10 = centre - hh + ww;

		Debug.DrawLine(c44, c11, Color.red);
		Debug.DrawLine(c00, c10, Color.red);
		Debug.DrawLine(c44, c00, Color.red);
		Debug.DrawLine(c11, c10, Color.red);
	}
}
