/*
 * Draws the aim line as a two-point LineRenderer and hides it by setting the point count to zero.
 */
using UnityEngine;

public class TrajectoryLine : MonoBehaviour
{
    public LineRenderer lr;

    /// <summary>
    /// Replaces any inspector value of lr with the LineRenderer on this GameObject.
    /// </summary>
    private void Awake()
    {
        lr = GetComponent<LineRenderer>();
    }

    public void RenderLine(Vector3 startPoint, Vector3 endPoint)
    {
        lr.positionCount = 2;
        Vector3[] points = new Vector3[2];
        points[0] = startPoint;
        points[1] = endPoint;
        lr.SetPositions(points);
    }

    public void EndLine()
    {
        lr.positionCount = 0;
    }
}
