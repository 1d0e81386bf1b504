/*
 * Turns pointer and touch input on the snowflake builder into placing, dragging and removing
 * ornaments, and forwards toolbar edits of the selected ornament to SnowflakeMakerManager. Each
 * frame Update first checks for multi-touch: while it lasts, any drag is dropped and the camera is
 * left free. Otherwise a press records the camera position and starts a drag, and a release ends
 * the drag, treats the click as a camera pan, or places the chosen ornament on the wedge under the
 * pointer. The chosen prefab name and its highlighted tray button are set by the UI callbacks and
 * read on release. The edit functions act on EditedObject and need it to be set before they are
 * called.
 */
using Advent.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SnowflakeMakerInteractionManager : MonoBehaviour
{
    //Inspector Values
    public float scaleModifier = 0.05f;
    /// <summary>
    /// Degrees per RotationModify call: an increase applies the negative angle around z and a
    /// decrease the positive one.
    /// </summary>
    public float rotationModifier = 15f;

    public SnowflakeMakerManager snowflakeMakerManager;

    public GameObject PlaceableMenuContent1;
    public GameObject PlaceableMenuContent2;
    public GameObject PlaceableMenu1;
    public GameObject PlaceableMenu2;
    public GameObject EditModePanel;

    /// <summary>
    /// Ornament selected for editing, which the toolbar functions act on. DisableEditModeIfActive
    /// resets its tint and clears it.
    /// </summary>
    private GameObject EditedObject;

    /// <summary>
    /// Set when a drag begins on a press. draggingThresholdReached turns true only after the
    /// pointer has moved past draggingThreshold, so a short click and release is not handled as a
    /// drop.
    /// </summary>
    private bool isMouseDragging;
    private bool draggingThresholdReached;
    /// <summary>
    /// Set by ClearButton and reset on the next press, so releases in between never place an
    /// ornament.
    /// </summary>
    private bool clearingTree;
    /// <summary>
    /// Offset from the pointer's world point to the object's position at the press, added back
    /// while dragging so the object keeps its grab point instead of jumping to the pointer.
    /// </summary>
    private Vector3 dragOffset;
    /// <summary>
    /// Object's world position at the press; drag distance is measured from here.
    /// </summary>
    private Vector3 startingDragPos;
    /// <summary>
    /// World-unit distance the dragged object must move before the drag takes effect.
    /// </summary>
    private float draggingThreshold = 0.01f;
    public Color selectColor = Color.red;

    //Caching Placeable values
    private string currentSelectedOrnament;
    /// <summary>
    /// Tray button whose first child is shown as the selection marker, so the marker can be hidden
    /// when the selection changes.
    /// </summary>
    private GameObject currentPlaceableButton;
    private GameObject DraggedObject;

    //Scale Limit
    private float scaleMax = 0.75f;
    /// <summary>
    /// Bounds checked against localScale.x by ScaleModify.
    /// </summary>
    private float scaleMin = 0.35f;

    //Tray Buttons
    public GameObject TrayButtonPrefab;
    public ConfirmModal confirmModal;
    
    //Builder Cam
    public Vector3 BuilderCamPositionOrig;
    public ScrollingSceneCamera BuilderCam;

    private int ornamentHuntOrnamentsFound;

    // Start is called before the first frame update
    private void Start()
    {
    }
    
    /// <summary>
    /// Set while two or more touches are down and held until the touch count reaches zero, so
    /// lifting one finger of a pinch is not read as a tap.
    /// </summary>
    private bool MobileInputZoomLock = false;
    

    // Update is called once per frame
    private void Update()
    {
        // The lock is released only once every finger is up.
        if (Input.touchCount == 0)
        {
            MobileInputZoomLock = false;
        }
        
        //Ignore touchscreen mulit-tap and reject bugs happening while a zoom event 
        if (Input.touchCount >= 2 || MobileInputZoomLock == true)
        {
            // Drag state is wiped so a drag interrupted by a pinch does not resume or drop when
            // the fingers lift.
            MobileInputZoomLock = true;
            
            isMouseDragging = false;
            draggingThresholdReached = false;
            DraggedObject = null;
            
            // The camera is left unlocked so it can respond to the pinch.
            BuilderCam.LockCamera = false;
            
            return;
        }
        
        //Mouse Button event checking
        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonDown(0))
        {
            // The reset happens before the UI check, so any press, even on a button, allows
            // placement again after a clear.
            if (Input.GetMouseButtonDown(0))
            {
                clearingTree = false;
            }

            // Presses and releases over UI elements are ignored, so tapping a button never places
            // an ornament behind it.
            if (IsPointerOverUIObject())
            {
                return;
            }

            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            //Raycast from mouse point
            RaycastHit2D[] collidedObjects = Physics2D.RaycastAll(new Vector2(mousePos.x, mousePos.y), Vector2.zero);

            // A zero-direction RaycastAll returns every 2D collider that overlaps the point, so
            // all stacked objects are seen at once.
            if (collidedObjects.Length > 0) // Click Ray
            {
                bool boolDragStart = false;
                
                int IndexofTopPlaceable = -1;
                bool boolHoveringOverMask = false;
                GameObject hoveredWedge = null;
                
                //Loop over all objects under the mouse
                for (int i = 0; i < collidedObjects.Length; i++)
                {
                    // Objects tagged BuilderInteractableArea mark where ornaments may sit. A hit
                    // on one anywhere in the array sets the flag.
                    if (collidedObjects[i].collider.tag == "BuilderInteractableArea")
                    {
                        boolHoveringOverMask = true;
                    }
                    
                    if (collidedObjects[i].collider.tag == "SnowflakeWedge")
                    {
                        // If several wedges overlap the point, the last one in the hit array is
                        // used.
                        hoveredWedge = collidedObjects[i].collider.gameObject;
                    }
                }

                if (Input.GetMouseButtonUp(0))
                {
                    // A drag that passed the threshold ends here. If it was released outside the
                    // interactable area, the ornament and its copies are removed.
                    if (isMouseDragging == true && draggingThresholdReached == true)
                    {
                        isMouseDragging = false;
                        draggingThresholdReached = false;

                        if (boolHoveringOverMask == false)
                        {
                            snowflakeMakerManager.RemovePlaceable(DraggedObject);
                        }
                    }
                    else if (Vector3.Distance(BuilderCamPositionOrig, BuilderCam.transform.position) > 0.3f)
                    {
                        DisableEditModeIfActive();
                    }
                    else if (boolDragStart == false)
                    {
                        if (boolHoveringOverMask == true && currentSelectedOrnament != null)
                        {
                            // A click that closes edit mode is used up by that and does not also
                            // place an ornament.
                            if (DisableEditModeIfActive() == false && clearingTree == false)
                            {
                                //Place Ornament
                                if (hoveredWedge != null)
                                {
                                    //One last thing. get the proper local position based on a moving object.
                                    Vector3 localPos = hoveredWedge.transform.InverseTransformPoint(mousePos);
                                
                                    // Rotation 0 and scale 0.5, with the default sortingNumber of
                                    // -1, so the manager gives the new piece the next sorting
                                    // order.
                                    snowflakeMakerManager.AddPlaceable(currentSelectedOrnament, localPos.x, localPos.y, 0f, scale: 0.5f);
                                }
                            }
                        }
                        else
                        {
                            DisableEditModeIfActive();
                        }
                    }
                    
                    // Every release that hits a collider clears all drag state, so a stale
                    // DraggedObject cannot carry over to the next press.
                    isMouseDragging = false;
                    draggingThresholdReached = false;
                    DraggedObject = null;
                    boolHoveringOverMask = false;
                    BuilderCam.LockCamera = false;
                    return;
                }

                if (Input.GetMouseButtonDown(0) && isMouseDragging == false)
                {
                    // Baseline for the pan test on the next release.
                    BuilderCamPositionOrig = BuilderCam.transform.position;
                    if (boolDragStart == true)
                    {
                        //Start Dragging
                        isMouseDragging = true;
                        //store details for fancy dragging
                        DraggedObject = collidedObjects[IndexofTopPlaceable].collider.gameObject;
                        startingDragPos = DraggedObject.transform.position;
                        // The mouse position is used with z 0, matching the live drag computation
                        // below, so the offset stays consistent.
                        dragOffset = DraggedObject.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                    }
                }
            }
            else
            {
                // A press or release over empty space, with no colliders hit, only closes edit
                // mode.
                DisableEditModeIfActive();
            }
        }
        
        //Mouse Hold State
        else if (isMouseDragging == true)
        {
            // A release over a UI element returns early above without clearing the drag. The next
            // frame then lands here with the button up, and the dragged ornament is removed.
            if (Input.GetMouseButton(0) == false)
            {
                isMouseDragging = false;
                draggingThresholdReached = false;
                if (DraggedObject != null)
                {
                    snowflakeMakerManager.RemovePlaceable(DraggedObject);
                }
            }

            Vector3 currentMousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
            // Adding dragOffset keeps the grab point under the pointer.
            Vector3 newDragPos = Camera.main.ScreenToWorldPoint(currentMousePosition) + dragOffset;
            if (Vector3.Distance(newDragPos, startingDragPos) > draggingThreshold)
            {
                DisableEditModeIfActive();
                // The camera is locked during a real drag so moving the ornament does not also pan
                // the view.
                BuilderCam.LockCamera = true;
                draggingThresholdReached = true;
                DraggedObject.transform.position = newDragPos;
                // Passing false moves the copies in the other parents without tinting them red.
                snowflakeMakerManager.UpdateAllRelatedShapes(DraggedObject, false);
                
                //Placed Outside of Interactable made aparent
                Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                RaycastHit2D[] collidedObjects = Physics2D.RaycastAll(new Vector2(mousePos.x, mousePos.y), Vector2.zero);
                if (collidedObjects.Length > 0)
                {
                    //Loop over all objects under the mouse
                    bool boolHoveringOverMask = false;
                    for (int i = 0; i < collidedObjects.Length; i++)
                    {
                        if (collidedObjects[i].collider.tag == "BuilderInteractableArea")
                        {
                            boolHoveringOverMask = true;
                        }
                    }
                    if (boolHoveringOverMask)
                    {
                        // The dragged ornament is drawn opaque inside the area and at half alpha
                        // outside it, which shows that dropping it there will remove it.
                        DraggedObject.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(DraggedObject.GetComponent<SpriteRenderer>().color, 1f);
                    }
                    else
                    {
                        DraggedObject.GetComponent<SpriteRenderer>().color = HelperAlpha.SetAlphaValue(DraggedObject.GetComponent<SpriteRenderer>().color, 0.5f);
                    }
                }
            }
        }
        
        //Unlock camera if cam isnt already unlocked.
        else
        {
            // Any frame with no press, release or drag frees the camera.
            BuilderCam.LockCamera = false;
        }
    }
    
    private bool IsPointerOverUIObject()
    {
        // The current EventSystem is raycast at the mouse position, and any UI hit counts as over
        // UI. This needs an EventSystem in the scene.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, raycastResults);
        return raycastResults.Count > 0;
    }

    #region Editing Placed Objects
    /// <summary>
    /// The return value tells callers whether edit mode was active, so they can treat the click as
    /// already used.
    /// </summary>
    private bool DisableEditModeIfActive()
    {
        if (EditedObject != null)
        {
            EditedObject.GetComponent<SpriteRenderer>().color = Color.white;
            // This must run before EditedObject is cleared, since it uses the object's sibling
            // index to find the copies to untint.
            snowflakeMakerManager.DeselectAllRelatedShapes(EditedObject);
            EditedObject = null;
            EditModePanel.SetActive(false);
            
            return true;
        }

        return false;
    }
    #endregion

    /////Hierachy editing from UI buttons called here
    public void SaveButton()
    {
        snowflakeMakerManager.SaveToFile();
    }

    public void LoadButton()
    {
    }

    public void ClearButton()
    {
        // The flag is set before clearing so the release that follows does not drop a new ornament
        // onto the emptied design.
        clearingTree = true;
        DisableEditModeIfActive();
        snowflakeMakerManager.ClearDesign();
    }

    public void OnClickConfirmClear()
    {
        // Confirming runs ClearButton, and cancelling does nothing.
        confirmModal.SetupModal(() =>
        {
            ClearButton();
        }, () =>
        {
            //Nothing
        });
        confirmModal.showModal();
    }

    /// <summary>
    /// The first child of each tray button is its selection marker. The previous button's marker is
    /// hidden first so only one shows.
    /// </summary>
    public void OrnamentIconClicked(string prefabName, GameObject tb)
    {
        currentSelectedOrnament = prefabName;
        if (currentPlaceableButton != null)
        {
            HelperChildren.GetChildren(currentPlaceableButton)[0].SetActive(false);
        }
        currentPlaceableButton = tb;
        HelperChildren.GetChildren(tb)[0].SetActive(true);
    }

    private void OrnamentIconsOff()
    {
        if (currentPlaceableButton != null)
        {
            HelperChildren.GetChildren(currentPlaceableButton)[0].SetActive(false);
        }
        // A null selection makes releases over the area place nothing.
        currentSelectedOrnament = null;
    }

    /// <summary>
    /// Both trays and the current selection are hidden first. A name other than the two handled
    /// leaves both trays hidden.
    /// </summary>
    public void ChangeTray(string tray)
    {
        OrnamentIconsOff();
        PlaceableMenu1.SetActive(false);
        PlaceableMenu2.SetActive(false);
        switch (tray)
        {
            case "Placeable1":
                PlaceableMenu1.SetActive(true);
                return;
            case "Placeable2":
                PlaceableMenu2.SetActive(true);
                return;
        }
    }

    #region Editing Functions
    public void ScaleModify(bool IncreaseScale)
    {
        Vector3 SM = new Vector3(scaleModifier, scaleModifier, 1f);
        if (IncreaseScale)
        {
            // Only x is checked, since x and y change together. A step that would cross a bound is
            // skipped, not clamped: for example, 0.72 + 0.05 = 0.77 is above 0.75, so the scale
            // stays 0.72.
            if (EditedObject.transform.localScale.x + scaleModifier <= scaleMax)
            {
                EditedObject.transform.localScale += SM;
            }
        }
        else
        {
            if (EditedObject.transform.localScale.x - scaleModifier >= scaleMin)
            {
                EditedObject.transform.localScale -= SM;
            }
        }
        // The default applyColor of true also tints the copies red as the selection colour.
        snowflakeMakerManager.UpdateAllRelatedShapes(EditedObject);
    }

    public void RotationModify(bool IncreaseAngle)
    {
        if (IncreaseAngle)
        {
            EditedObject.transform.Rotate(0f, 0f, -rotationModifier);
        }
        else
        {
            EditedObject.transform.Rotate(0f, 0f, rotationModifier);
        }
        snowflakeMakerManager.UpdateAllRelatedShapes(EditedObject);
    }

    public void LayerModify(bool IncreaseLayer)
    {
        // Reordering is handled entirely by the manager's sorting list.
        snowflakeMakerManager.LayerModify(IncreaseLayer, EditedObject);
    }

    public void FlipModify(bool HorizontalFlip)
    {
        if (HorizontalFlip)
        {
            // Each call toggles the flag, so two calls restore the sprite. The copies then receive
            // the new flip state.
            EditedObject.GetComponent<SpriteRenderer>().flipX = !EditedObject.GetComponent<SpriteRenderer>().flipX;
        }
        else
        {
            EditedObject.GetComponent<SpriteRenderer>().flipY = !EditedObject.GetComponent<SpriteRenderer>().flipY;
        }
        snowflakeMakerManager.UpdateAllRelatedShapes(EditedObject);
    }

    public void ToolbarDelete()
    {
        // Destroy is deferred to the end of the frame, so DisableEditModeIfActive can still read
        // EditedObject's index and renderer right after this call.
        snowflakeMakerManager.RemovePlaceable(EditedObject);
        DisableEditModeIfActive();
    }
    #endregion
}
