/*
 * Scales this object evenly each frame from the target's height: maxScale at minYPosition and
 * minScale at maxYPosition, so higher targets look smaller.
 */
using UnityEngine;

public class ScaleBasedOnYPosition : MonoBehaviour
{
    public Transform positionTarget;
    public float minScale = 0.5f;
    public float maxScale = 1f;
    public float minYPosition;
    public float maxYPosition = 10;

    void Update() {
        UpdateScale();
    }

    public void UpdateScale() {
        // InverseLerp clamps t to the range 0 to 1. With the defaults, y = 5 gives t = 0.5 and a
        // scale of 0.75.
        float t = Mathf.InverseLerp(minYPosition, maxYPosition, this.positionTarget.position.y);
        float scaleValue = Mathf.Lerp(maxScale, minScale, t);
        this.transform.localScale = new Vector3(scaleValue, scaleValue, 1);
    }
}
