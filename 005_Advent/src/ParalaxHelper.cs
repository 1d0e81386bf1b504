/*
 * Each LateUpdate places four background layers and an optional sky from the camera's position and
 * size, and scales and fades an optional vignette with zoom. A layer's x follows where the camera
 * sits between the world bounds. Its y follows the camera's offset from its Awake position times
 * that layer's multiplier, and CameraZoom tweens the multipliers for the sky, level1 and level2.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.Rendering;

public class ParalaxHelper : MonoBehaviour
{
    Camera cam;

    Vector3 defaultPos;
    Vector3 newPos;
    Vector3 offsetPos;

    public GameObject level4;
    public GameObject level3;
    public GameObject level2;
    public GameObject level1;
    public GameObject sky;

    public float level4margin;
    public float level3margin;
    public float level2margin;
    public float level1margin;
    public float skymargin;

    public Vector2 worldBoundsX;

    public float level4multiplier;
    public float level3multiplier = .12f;
    public float level2multiplier = .24f;
    public float level1multiplier = .48f;
    public float skymultiplier = .48f;

    float cameraInitialSize;

    float cameraZoomMultiplier;
    public float minZoomMultiplier = .35f;
    public Vector2 minMaxZoom = new Vector2(2.39f, 5.4f);
    float cameraOrthoHeight;
    float cameraOrthoWidth;

    float leftEdge;
    float rightEdge;

    public bool noParalaxOnZoom;

    void Awake()
    {
        cam = GetComponent<Camera>();

        defaultPos = cam.transform.position;

        cameraInitialSize = cam.orthographicSize;
    }

    void LateUpdate()
    {
        if (noParalaxOnZoom)
        {
            // With noParalaxOnZoom, the height is fixed at 10.8 (an ortho size of 5.4), and zoom
            // does not damp the vertical parallax.
            cameraOrthoHeight = 10.8f;
            cameraZoomMultiplier = 1f;
        }
        else
        {
            cameraOrthoHeight = cam.orthographicSize * 2f;
            // For example, an initial size of 5.4 and a current size of 2.7 give a ratio of 0.5
            // and a multiplier of Lerp(0.35, 1, 0.5) = 0.675. Lerp clamps the ratio, so sizes
            // above the initial one still give 1.
            cameraZoomMultiplier = Mathf.Lerp(minZoomMultiplier, 1f, cam.orthographicSize / cameraInitialSize);
        }

        cameraOrthoWidth = cam.aspect * cameraOrthoHeight;

        leftEdge = worldBoundsX.x + (cameraOrthoWidth / 2f);
        rightEdge = worldBoundsX.y - (cameraOrthoWidth / 2f);

        GetOffsetFromStart();
        SetParalax();
        SetVignette();
    }

    void GetOffsetFromStart()
    {
        newPos = cam.transform.position;

        offsetPos = newPos - defaultPos;
    }

    void SetParalax()
    {
        // Maps camera x from the range leftEdge to rightEdge onto -1 to 1: -1 at the left edge, 0
        // midway and 1 at the right edge. Each layer's x is its margin times this value.
        float percentage = ((newPos.x - leftEdge) / (rightEdge - leftEdge)) * 2f - 1f;

        level4.transform.position = multiplyPosition(offsetPos, level4multiplier, percentage, level4margin, 0);
        level3.transform.position = multiplyPosition(offsetPos, level3multiplier, percentage, level3margin, 1);
        level2.transform.position = multiplyPosition(offsetPos, level2multiplier, percentage, level2margin, 2);
        level1.transform.position = multiplyPosition(offsetPos, level1multiplier, percentage, level1margin, 3);
        if (sky != null)
        {
            sky.transform.position = multiplyPosition(offsetPos, skymultiplier, percentage, skymargin, 4);
        }
    }

    Vector3 multiplyPosition(Vector3 offset, float mutliplier, float percentage, float width, float zPos)
    {
        mutliplier *= cameraZoomMultiplier;

        // The x value comes only from the margin and the percentage, y comes from the vertical
        // offset, and z is fixed at the layer index passed in.
        return new Vector3(width * percentage, offset.y * mutliplier, zPos);
    }

    public GameObject vignette;
    public Volume GlobalVolumeRef;
    public Vector2 vignetteScaleLimits;
    Color VignetteAlpha = new Color(1f, 1f, 1f, 1f);
    void SetVignette()
    {
        if (vignette == null) { return; }

        // With the default bounds, size 2.39 gives a percent of 0, which means full alpha and
        // twice vignetteScaleLimits.x; size 5.4 gives 1, which leaves the vignette transparent.
        float percent = Mathf.InverseLerp(minMaxZoom.x, minMaxZoom.y, cam.orthographicSize);

        float vignetteScale = Mathf.Lerp(vignetteScaleLimits.x, vignetteScaleLimits.y, percent);

        vignetteScale = vignetteScale * 2f;
        vignette.transform.localScale = new Vector3(vignetteScale, vignetteScale, vignetteScale);
        
        VignetteAlpha.a = Mathf.Lerp(1f, 0f, percent);
        vignette.GetComponent<SpriteRenderer>().color = VignetteAlpha;
    }

    void SetBlur(float x)
    {
        GlobalVolumeRef.weight = 1f - x;
    }
}
