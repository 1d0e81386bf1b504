/*
 * Serializable page element read from spread data. It holds position, size and pivot, text styling
 * with optional runs, an image sprite with a tint, and a private raw type string.
 */
using UnityEngine;

[System.Serializable]
public class UniversalPageElement
{
    public PageElementType elementType;

    [SerializeField]
    private string type = "rect";
    /// <summary>
    /// Maps the raw type to elementType: "page", "image" and "text" map to their kinds, and
    /// anything else, including the default "rect", becomes Rect. Until this is called, elementType
    /// keeps its deserialized or default value.
    /// </summary>
    public void SetElementTypeFromSpreadData()
    {
        switch(type)
        {
            case "page":
                elementType = PageElementType.Page;
                break;
            case "image":
                elementType = PageElementType.Image;
                break;
            case "text":
                elementType = PageElementType.Text;
                break;
            default:
                elementType = PageElementType.Rect;
                break;
        }
    }

    public float x;
    public float y;
    public float width;
    public float height;
    public float pivotX;
    public float pivotY;
    public string text;
    public string font;
    public float size;
    public string alignment;
    public bool bold;
    public bool italic;
    public string color;
    public float letterSpacing;
    public float lineSpacing;
    public Vector2 textScaleHack = Vector2.one;
    /// <summary>
    /// Defaults to white; PeanutsBookTools overwrites it from per-page tint entries.
    /// </summary>
    public Color imageTintHack = Color.white;
    public TextRun[] runs;

    public string name;
    public Sprite imageSprite;
}
