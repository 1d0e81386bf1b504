/*
 * Toggles a camera between zoomed-in and zoomed-out views, tweening its orthographic size and the
 * sky, level1 and level2 parallax multipliers with DOTween over zoomDuration seconds. Zoom is the
 * entry point: it hides or restores ObjectsToHideOnZoom, then calls ZoomIn or ZoomOut, and both of
 * those broadcast CAMERA_ZOOM_EVENT with the new state. The bauble manager's zoomed flag is set
 * when zoom-in starts but is cleared only after the zoom-out size tween ends.
 */
using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class CameraZoom : MonoBehaviour
{

    private Camera cam;
    public ParalaxHelper paralax;
    public BaubleManager baubleManager;
    public ScrollingSceneCamera scrollingSceneCamera;
    public float zoomDuration = 1f;


    public static string CAMERA_ZOOM_EVENT = "CameraZoom";
    private bool isZoomedIn;

    public List<GameObject> ObjectsToHideOnZoom;
    public Vector3 zoomMultipler;
    /// <summary>
    /// Captured from ParalaxHelper in Awake so ZoomOut returns to the pre-zoom multipliers; Awake
    /// must run before any zoom tween alters them.
    /// </summary>
    private Vector3 defaultZoomMultipler;


    float timeInZoomedState = 0f;

    private void Awake()
    {
        cam = GetComponent<Camera>();

        defaultZoomMultipler = new Vector3(paralax.skymultiplier, paralax.level1multiplier, paralax.level2multiplier);
    }

    void Update()
    {
        if (isZoomedIn)
        {
            timeInZoomedState += Time.deltaTime;
        }
    }

    public void Zoom()
    {
        // Only tweens that target the camera count here, so a toggle is ignored while the size
        // tween of the previous toggle is still running.
        if (!DOTween.IsTweening(cam))
        {
            if (!isZoomedIn)
            {
                foreach (GameObject go in ObjectsToHideOnZoom)
                {
                    go.SetActive(false);
                }
                ZoomIn();
            }
            else
            {
                foreach (GameObject go in ObjectsToHideOnZoom)
                {
                    if (go.name == "UpsellButton")
                    {
                        // The upsell button is hidden again on desktop or when the full calendar
                        // is unlocked, and otherwise comes back as the other objects do.
                        if (SystemInfo.deviceType == DeviceType.Desktop || AccessControl.FullCalendarExperienceUnlocked())
                        {
                            go.SetActive(false);
                        }
                        else go.SetActive(true);
                    }
                    else
                    {
                        go.SetActive(true);
                    }
                }
                ZoomOut();
            }
        }
    }

    public void ZoomIn()
    {
        // The zoomed-in size is minMaxZoom.x and the zoomed-out size is minMaxZoom.y, which are
        // 2.39 and 5.4 with the defaults.
        cam.DOOrthoSize(paralax.minMaxZoom.x, zoomDuration);

        // The camera is only lowered to -4.2, never raised; a view that already sits below that
        // keeps its height.
        if (cam.transform.localPosition.y > -4.2f)
        {
            cam.transform.DOMoveY(-4.2f, zoomDuration);
        }


        isZoomedIn = true;
        baubleManager.IsZoomed = true;
        baubleManager.ZoomBaubleToggle();

        DOTween.To(() => paralax.skymultiplier, x => paralax.skymultiplier = x, zoomMultipler.x, zoomDuration);
        DOTween.To(() => paralax.level1multiplier, x => paralax.level1multiplier = x, zoomMultipler.y, zoomDuration);
        DOTween.To(() => paralax.level2multiplier, x => paralax.level2multiplier = x, zoomMultipler.z, zoomDuration);
        EventManager.instance.DispatchEvent(CAMERA_ZOOM_EVENT, true);
    }

    public void ZoomOut()
    {
        // HideDOF waits for OnComplete, so the baubles leave their zoomed state only once the
        // camera has fully widened.
        cam.DOOrthoSize(paralax.minMaxZoom.y, zoomDuration).OnComplete(HideDOF);

        isZoomedIn = false;
        timeInZoomedState = 0;
        DOTween.To(() => paralax.skymultiplier, x => paralax.skymultiplier = x, defaultZoomMultipler.x, zoomDuration);
        DOTween.To(() => paralax.level1multiplier, x => paralax.level1multiplier = x, defaultZoomMultipler.y, zoomDuration);
        DOTween.To(() => paralax.level2multiplier, x => paralax.level2multiplier = x, defaultZoomMultipler.z, zoomDuration);
        EventManager.instance.DispatchEvent(CAMERA_ZOOM_EVENT, false);
    }
    void HideDOF()
    {
        baubleManager.IsZoomed = false;
        baubleManager.ZoomBaubleToggle();
    }
}
