/*
 * Toggles a comic between normal size and a zoomed scale on a double click. Update watches left
 * clicks inside the mask rectangle, and ClickImageCheck pairs clicks that arrive within
 * doubleClickThreshold. ZoomIn and ZoomOut set the content scale, the instruction text and the
 * zoomedIn flag together. ScavengerHuntComicModal calls ZoomOut when it changes or opens a comic.
 */
using Advent.Core;
using TMPro;
using UnityEngine;

public class ScavengerHuntZoomableComic : MonoBehaviour
{
    [Header("Zoom Interactions")]
    public float zoomInScale = 2.0f;
    /// <summary>
    /// Measured in unscaled seconds, so time-scale changes do not affect it.
    /// </summary>
    public float doubleClickThreshold = 0.5f;
    
    public RectTransform scrollViewContent;
    public RectTransform scrollViewMask;
    public TMP_Text zoomInstructions;
    public string zoomInstructionsZoomInText;
    public string zoomInstructionsZoomOutText;
    
    public AudioClip zoomInSound;
    public AudioClip zoomOutSound;

    private float lastClickTime;
    private bool zoomedIn;
    
    private void Start()
    {
        // Starts unzoomed, with the zoom-in instruction shown.
        ZoomOut();
    }
    
    void Update()
    {
        // Left click
        if (Input.GetMouseButtonDown(0) && RectTransformUtility.RectangleContainsScreenPoint(scrollViewMask, Input.mousePosition))
        {
            // Check if image was clicked, no false positives over the interface
            ClickImageCheck();
        }
    }

    public void ZoomIn()
    {
        // Scales uniformly, to 2x with the default zoomInScale.
        scrollViewContent.localScale = Vector3.one * zoomInScale;
        zoomInstructions.text = zoomInstructionsZoomOutText;
        zoomedIn = true;
    }

    public void ZoomOut()
    {
        scrollViewContent.localScale = Vector3.one;
        zoomInstructions.text = zoomInstructionsZoomInText;
        zoomedIn = false;
    }
    
    public void ClickImageCheck()
    {
        // If the first click comes at t=10 and the second at 10.3, the gap of 0.3 is under the 0.5
        // threshold, so the zoom toggles.
        if (Time.unscaledTime - lastClickTime < doubleClickThreshold)
        {
            // Double click
            if (zoomedIn)
            {
                ZoomOut();
                SFXPlayer.instance.PlaySFXInterruptable(zoomOutSound, "ComicZoomSFX");
            }
            else
            {
                ZoomIn();
                SFXPlayer.instance.PlaySFXInterruptable(zoomInSound, "ComicZoomSFX");
            }

            // Resetting to 0 makes a third quick click start a new pair instead of toggling again.
            lastClickTime = 0;
        }
        else
        {
            lastClickTime = Time.unscaledTime;
        }
    }
}
