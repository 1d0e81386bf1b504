/*
 * Keeps the zoom icon and sound in step with the camera. It listens for the camera zoom event,
 * whose payload is a bool meaning zoomed out, from Start until OnDestroy.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;
using Advent.Core;

public class ZoomButton : MonoBehaviour
{
    [SerializeField] Image icon;
    [SerializeField] Sprite zoomInIcon;
    [SerializeField] Sprite zoomOutIcon;

    [SerializeField] AudioClip zoomInSFX;
    [SerializeField] AudioClip zoomOutSFX;

    void Start()
    {
        icon.sprite = zoomInIcon;

        EventManager.instance.AddEventListener(CameraZoom.CAMERA_ZOOM_EVENT, OnZoom);
    }

    void OnZoom(object e)
    {
        // The payload must be a boxed bool; anything else makes this cast throw.
        bool isZoomOut = (bool)e;

        icon.sprite = isZoomOut ? zoomOutIcon : zoomInIcon;

        AudioClip clip = isZoomOut ? zoomInSFX : zoomOutSFX;

        // Each zoom sound is played under one shared key.
        SFXPlayer.instance.PlaySFXInterruptable(clip, "MainsceneZoom");
    }

    private void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(CameraZoom.CAMERA_ZOOM_EVENT, OnZoom);
    }
}
