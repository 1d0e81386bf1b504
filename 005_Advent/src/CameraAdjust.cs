/*
 * Each frame, after Update has run, the player's movementT is fed through the curve and this
 * object is placed that far between the left and right positions.
 */
using UnityEngine;

public class CameraAdjust : MonoBehaviour
{
    public Player player;

    public AnimationCurve cameraAdjustmentCurve = AnimationCurve.Linear(0, 0, 1, 1);

    public Vector3 leftAdjustment;
    public Vector3 rightAdjustment;

    private void LateUpdate()
    {
        float val = cameraAdjustmentCurve.Evaluate(player.movementT);

        this.transform.position = Vector3.Lerp(leftAdjustment, rightAdjustment, val);
    }
}
