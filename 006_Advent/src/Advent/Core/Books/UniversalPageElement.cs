/*
 * Describes one serialized page layout element: position, size and pivot, text styling with
 * per-run formatting, and an optional sprite. SetElementTypeFromSpreadData maps the raw type
 * string to PageElementType, and elementType is only meaningful after that call.
 */
using System;
using UnityEngine;

namespace Advent.Core.Books
{
    public enum PageElementType
    {
        Rect,
        Page,
        Text,
        Image
    }

    [Serializable]
    public class UniversalPageElement
    {
        /// <summary>
        /// The default "rect" applies when the data supplies no type.
        /// </summary>
        [SerializeField] private string type = "rect"; // This gets changed to Enum: [Rect | Page | Text | Image]
        public PageElementType elementType;

        public float x;
        public float y;
        public float width;
        public float height;
        public float pivotX;
        public float pivotY;

        public Vector2 textScaleHack = Vector2.one; 

        public string text;
        public string font;

        public float size;


        public string alignment;
        public bool bold;
        public bool italic;
        public string color;
        public float letterSpacing;
        public float lineSpacing;

        public TextRun[] runs;
        public string name;

        public Sprite imageSprite;

        public void SetElementTypeFromSpreadData()
        {
            // Matching is case-sensitive against lowercase names; "rect", any unknown value or
            // null all become Rect.
            switch (type)
            {
                case "page":
                    this.elementType = PageElementType.Page;
                    break;
                case "image":
                    this.elementType = PageElementType.Image;
                    break;
                case "text":
                    this.elementType = PageElementType.Text;
                    break;
                default:
                    this.elementType = PageElementType.Rect;
                    break;

            }
        }
    }
}
