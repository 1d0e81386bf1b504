using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// One stroke of the snowflake maker in one wedge. Its points are in the wedge's space: the first
/// is where the stroke began (this object's position), the current one follows the mouse proxy
/// child while the stroke is drawn; the line is shown through the matching canvas wedge.
/// </summary>
public class SnowflakeLine : MonoBehaviour
{
    public GameObject mouseLocationProxy;
    public VectorLine line;
    public bool lineStarted;
    int currentPoint;

    public void Setup(GameObject canvas, Vector3 position, float width, Transform canvasWedge, Texture2D texture, float textureScale)
    {
        Vector3 start = transform.parent.InverseTransformPoint(position);
        MakeLine(new List<Vector3> { start, start }, width, canvas, canvasWedge, texture, textureScale);
        lineStarted = true;
    }

    public void CreateLineFromData(SnowflakeLineObject data, Transform canvasWedge, Texture2D texture, float textureScale)
    {
        var points = new List<Vector3>();
        foreach (SnowflakePoint p in data.points) points.Add(new Vector3(p.x, p.y, p.z));
        MakeLine(points, data.lineWidth, canvasWedge.GetComponentInParent<Canvas>()?.gameObject, canvasWedge, texture, textureScale);
        lineStarted = false;
    }

    void MakeLine(List<Vector3> points, float width, GameObject canvas, Transform canvasWedge, Texture2D texture, float textureScale)
    {
        line = new VectorLine(name, points, width) { texture = texture, textureScale = textureScale, drawTransform = canvasWedge };
        line.SetCanvas(canvas);
        currentPoint = points.Count - 1;
        line.Draw();
    }

    /// <summary>Fixes the current point and starts a new one at the same place (freehand strokes).</summary>
    public void IncrementCurrentPoint()
    {
        line.points3.Add(line.points3[currentPoint]);
        currentPoint++;
    }

    void Update()
    {
        if (!lineStarted || line == null) return;
        line.points3[currentPoint] = transform.parent.InverseTransformPoint(mouseLocationProxy.transform.position);
        line.Draw();
    }

    void OnDestroy() => VectorLine.Destroy(ref line);
}

/// <summary>A saved snowflake: every stroke of every wedge.</summary>
[Serializable]
public class SnowflakeDataObject
{
    public SnowflakeLineObject[] lines;
}

[Serializable]
public class SnowflakeLineObject
{
    public int wedgeId;
    public float lineWidth;
    public SnowflakePoint[] points;
}

[Serializable]
public class SnowflakePoint
{
    public float x;
    public float y;
    public float z;
}
