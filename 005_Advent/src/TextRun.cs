/*
 * Serializable description of a styled run of text. It holds the run's start index, length and
 * characters, its font, size, colour, spacing and style attributes, its link target and URL, and
 * paragraph settings such as margins, alignment, indent and line spacing.
 */
using System;

[Serializable]
public class TextRun
{
    public int startIndex;
    public int length;
    public string characters;
    public TextRunAttributes textAttrs;
}

[Serializable]
public class TextRunAttributes
{
    public bool autoKern;
    public bool bold;
    public string characterPosition;
    public float characterSpacing;
    public float letterSpacing;
    public string face;
    public string fillColor;
    public bool italic;
    public bool rotation;
    public float size;

    // Link stuff
    public bool aliasText;
    public string target;
    public string url;

    // Paragraph stuff
    public float ascent;
    public float descent;
    public string alignment;
    public float indent;
    public float leftMargin;
    public float rightMargin;
    public float lineSpacing;
    public bool legacyLineSpacing;
}
