/*
 * Shows or hides a decorative object according to the screen's aspect ratio, measured as long side
 * over short side so orientation has no effect. Update recomputes the ratio every frame but acts
 * only when it changes. Below the threshold, the object is hidden in the editor and on non-desktop
 * devices, and on desktop only when hideOnDesktop is set. At or above the threshold, the object is
 * shown again.
 */
using Advent.Core;
using UnityEngine;

public class HideArtOnDevices : MonoBehaviour
{
    [Tooltip("Increase this value to hide art sooner on wider screens.")]
    public float aspectRatioThreshold = 2;
    public GameObject objectToHide;
    public float currentAspectRatio;
    public bool hideOnDesktop;
    bool onDesktop;
    float previousAspectRatio;

    void Start()
    {
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            onDesktop = true;
        }
    }

    /// <summary>
    /// Called every frame
    /// </summary>
    void Update()
    {
        // Example: 2436x1125 gives about 2.17, which keeps the art at a threshold of 2; 2048x1536
        // gives 1.33, which hides it on a device.
        currentAspectRatio = Mathf.Max((float)Screen.width, (float)Screen.height) / Mathf.Min((float)Screen.width, (float)Screen.height);

        // previousAspectRatio starts at 0, so the first frame always evaluates the ratio.
        if (currentAspectRatio != previousAspectRatio)
        {
            previousAspectRatio = currentAspectRatio;
            if (currentAspectRatio < aspectRatioThreshold)
            {
                if (Application.isEditor)
                {
                    RemoveArt();
                }
                else if (onDesktop)
                {
                    if (hideOnDesktop)
                    {
                        objectToHide.SetActive(false);
                    }
                }
                else
                {
                    RemoveArt();
                }
            }
            else
            {
                ReAddArt();
            }
        }
    }

    /// <summary>
    /// Removes the art
    /// </summary>
    void RemoveArt()
    {
        objectToHide.SetActive(false);
    }

    /// <summary>
    /// Re-Adds the art
    /// </summary>
    void ReAddArt()
    {
        objectToHide.SetActive(true);
    }
}
