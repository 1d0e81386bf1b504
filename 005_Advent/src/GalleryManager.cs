/*
 * Turns mouse or touch releases in the gallery into actions. A release that is not over UI and
 * stays near its press is raycast into the 2D physics scene. Hitting a display button marks it as
 * on display and every other entry in DisplayButtons as off. Hitting an object whose name contains
 * the edit key saves that object's edit value and opens the builder scene. Awake seeds the display
 * key with the builder's default, so it exists when the display buttons read it in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Advent.Core;

public class GalleryManager : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> DisplayButtons;
    /// <summary>
    /// Viewport position of the last press outside UI, compared with the release position to tell a
    /// tap from a drag.
    /// </summary>
    private Vector2 MouseDownPos;
    private float clickThreshold = .3f;
    [SerializeField]
    private BuilderSpecificInfo builderInfo;
    public AudioClip OnSelectionSFX;





    void Awake()
    {
        // initializes the value for first time usage
        if (!PlayerPrefs.HasKey(builderInfo.builderDisplayKey))
        {
            PlayerPrefs.SetString(builderInfo.builderDisplayKey, builderInfo.builderDefaultOnDisplayValue);
        }
    }


    void Update()
    {        
        // This check runs before any button is read, so a press over UI leaves MouseDownPos at its
        // previous value, and a release over UI does nothing.
        if (IsPointerOverUIObject()) return;
        
        // DETECT MOUSE DOWN START POSITION
        if (Input.GetMouseButtonDown(0))
        {
            MouseDownPos = new Vector2(Camera.main.ScreenToViewportPoint(Input.mousePosition).x, Camera.main.ScreenToViewportPoint(Input.mousePosition).y);
        }
        
        //CHECK TO SEE IF MOUSE DRAGGED
        if (Input.GetMouseButtonUp(0))
        {
            Vector2 MouseUpPos = new Vector2(Camera.main.ScreenToViewportPoint(Input.mousePosition).x, Camera.main.ScreenToViewportPoint(Input.mousePosition).y);
            // Distance is in the values ScreenToViewportPoint returns; releases further than 0.3
            // from the press count as drags.
            if (Vector2.Distance(MouseDownPos, MouseUpPos) > clickThreshold)
            {
                // DRAG! EXIT OUT
                return;
            }
            
            // A zero-direction 2D raycast at this world point only finds colliders lying under the
            // pointer.
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(touchPos.x, touchPos.y), Vector2.zero);

            if (hit.collider != null)
            {
                // The name test runs before the edit-key test, so an object whose name matches
                // both is treated as a display button.
                if (hit.collider.gameObject.name.Contains("DisplayButton"))
                {
                    foreach (GameObject db in DisplayButtons)
                    {
                        // Entries are matched by name, so each must have a distinct name and a
                        // GalleryDisplayButton component. The hit one stores its filename, and
                        // every other entry is switched off.
                        if (hit.collider.gameObject.name == db.name)
                        {
                            db.GetComponent<GalleryDisplayButton>().OnDisplayActive(true);
                        }
                        else
                        {
                            db.GetComponent<GalleryDisplayButton>().OnDisplayInactive();
                        }
                    }
                }
                else if (hit.collider.gameObject.name.Contains(builderInfo.builderEditKey))
                {
                    if (OnSelectionSFX != null)
                    {
                        SFXPlayer.instance.PlayOneShot(OnSelectionSFX);
                    }
                    // The hit object must carry GalleryEditValue. The value is written before the
                    // scene change, so it is in PlayerPrefs when the builder scene loads.
                    PlayerPrefs.SetString(builderInfo.builderEditKey, hit.collider.gameObject.GetComponent<GalleryEditValue>().builderEditValue);
                    // load builder scene
                    SceneNavigator.GoToScene(builderInfo.builderSceneName);
                }
            }
        }

    }


    //------ link to onboarding handler
    public void TutorialAdvance()
    {
        // Stores the default display value as the edit value, so the builder opens as if the
        // default item had been clicked.
        PlayerPrefs.SetString(builderInfo.builderEditKey, builderInfo.builderDefaultOnDisplayValue);
        SceneNavigator.GoToScene(builderInfo.builderSceneName);
    }


    /// <summary>
    /// Returns 'true' if we touched or hovering on Unity UI element.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
        // A hit from any raycaster counts, including graphics that are raycast targets but not
        // interactive.
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
    
}
