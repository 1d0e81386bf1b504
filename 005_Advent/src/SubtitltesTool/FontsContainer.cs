using UnityEngine;

namespace SubtitltesTool
{
    /// <summary>
    /// The fonts a subtitle style may name, looked up by font name.
    /// </summary>
    public class FontsContainer : ScriptableObject
    {
        [SerializeField]
        private Font[] fonts;

        public Font GetFontByName(string fontName)
        {
            foreach (Font font in fonts)
            {
                if (font != null && font.name == fontName)
                    return font;
            }
            return null;
        }
    }
}
