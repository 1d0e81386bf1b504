// Stand-in for the Vectrosity line-drawing package: a line keeps its points, width, texture and
// canvas; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        public string name;
        public List<Vector3> points3;
        public Texture texture;
        public float textureScale;
        public Transform drawTransform;
        public GameObject canvas;
        float width;

        public VectorLine(string name, List<Vector3> points, float width) { this.name = name; points3 = points; this.width = width; }
        public float GetWidth(int index) => width;
        public void SetCanvas(GameObject canvas) => this.canvas = canvas;
        public void Draw() { }
        public static void Destroy(ref VectorLine line) => line = null;
    }
}
