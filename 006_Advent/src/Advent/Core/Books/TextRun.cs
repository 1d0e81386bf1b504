using System;
using UnityEngine;
/// <summary>
/// This file defines two classes for storing TextRun formatting details. When a user is editing
/// in Indesign, text can have different formats within a text page element. This includes things
/// like: bold, italic, size, color, etc. Here each block of consecutive text with unique formatting
/// is a text run, with all its details stored in the TextRun class and TextRunAttributes class.
/// </summary>
namespace Advent.Core.Books
{
    /// <summary>
    /// One span of consecutive text sharing a single format; startIndex and length locate it in the
    /// parent element's text.
    /// </summary>
    [Serializable]
    public class TextRun
    {
        // start location of text
        public int startIndex;
        // length of text
        public int length;
        // character content we're displaying (cached because .Substring allocates)
        public string characters;
        // other attributes storing details about text
        public TextRunAttributes textAttrs;
    }

    /// <summary>
    /// Formatting shared by every character in one run, such as face, size, fill colour, spacing
    /// and margins.
    /// </summary>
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
        public bool aliasText;
        public string target;
        public string url;
        public float ascent;
        public float descent;
        public string alignment;
        public float indent;
        public float leftMargin;
        public float rightMargin;
        public float lineSpacing;
        public bool legacyLineSpacing;
    }
}
