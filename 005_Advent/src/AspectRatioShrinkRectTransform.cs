/*
 * Scales this object's RectTransform uniformly to smallSize when the screen is narrower than a
 * 1.75 width-to-height ratio, and to 1 otherwise; Awake applies it once, and other code can call
 * it again.
 */
using UnityEngine;

public class AspectRatioShrinkRectTransform : MonoBehaviour
{
    RectTransform trans;
    public float smallSize;

    // Use this for initialization
    void Awake()
    {
        trans = GetComponent<RectTransform>();

        UpdateRectTransformSize();
    }

    void Start()
    {
    }

    public void UpdateRectTransformSize()
    {
        //Get the screen
        float screenAspectRatio = (float)Screen.width / (float)Screen.height;

        float maxAspectRatio = 1.75f;

        // For example, 1920x1080 gives about 1.78, so the full size is used, while 1024x768 gives
        // about 1.33, which selects smallSize.
        bool useSmallSize = screenAspectRatio < maxAspectRatio;

        trans.localScale = Vector3.one * (useSmallSize ? smallSize : 1f);
    }
}
