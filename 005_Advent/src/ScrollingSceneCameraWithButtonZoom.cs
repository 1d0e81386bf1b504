/*
 * Button-driven zoom for a scrolling scene camera. Each press tweens the orthographic size by
 * zoomIncrement over zoomAnimationLength, clamped to limits measured from the size captured in
 * Awake.
 */
using Advent.Core;
using DG.Tweening;
using UnityEngine;

public class ScrollingSceneCameraWithButtonZoom : ScrollingSceneCamera
{
    private Camera cam;
    private float initialZoom;

    public float zoomIncrement;
    public float zoomAnimationLength;

    private void Awake()
    {
        cam = GetComponent<Camera>();
        initialZoom = cam.orthographicSize;
    }

    public void AnimateZoomIn()
    {
        if (!enableZooming)
        {
            return;
        }

        // A smaller size zooms in, and the clamp range runs from initialZoom + zoomLimits.y to
        // initialZoom + zoomLimits.x. For example, with initial size 5, limits (2, -2) and
        // increment 1, a size of 3.5 becomes 2.5 and is clamped to 3.
        float newZoom = Mathf.Clamp(cam.orthographicSize - zoomIncrement, initialZoom + zoomLimits.y,
            initialZoom + zoomLimits.x);

        cam.DOOrthoSize(newZoom, zoomAnimationLength);
    }

    public void AnimateZoomOut()
    {
        if (!enableZooming)
        {
            return;
        }

        // Same clamp as zooming in; with those numbers, a size of 6.5 grows to 7.5 and is clamped
        // to 7.
        float newZoom = Mathf.Clamp(cam.orthographicSize + zoomIncrement, initialZoom + zoomLimits.y,
            initialZoom + zoomLimits.x);

        cam.DOOrthoSize(newZoom, zoomAnimationLength);
    }
}
