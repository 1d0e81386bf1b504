/*
 * Bundles camera settings as an editor-created asset: offset, zoom and whether it adapts, a
 * position choice, speed, move tolerance and margin.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "3Match/Camera")]
public class CameraTemplate : ScriptableObject
{
    public Vector3 camera_adjust;
    public float camera_zoom;
    public bool adaptive_zoom;
    public CameraController.CameraPosition camera_position_choice;
    public float camera_speed;

    private float new_camera_position_x;
    private float new_camera_position_y;

    public float camera_move_tolerance;

    public Vector2 margin = new Vector2(0, 0);
}
