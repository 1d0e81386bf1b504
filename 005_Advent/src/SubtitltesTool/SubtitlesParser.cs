using UnityEngine;

namespace SubtitltesTool
{
    /// <summary>
    /// A base class that defines methods for parsing subtitle files (.srt etc.).
    /// </summary>
    public class SubtitlesParser
    {
        protected int pointer;


        public virtual object ParseFile(TextAsset textAsset)
        {
            return ParseString(textAsset.text);
        }

        /// <summary>
        /// Returns null here, but SubtitlePlayer casts the result to SubtitlePart[], so an override
        /// must return that type.
        /// </summary>
        public virtual object ParseString(string text)
        {
            return null;
        }




    }
}
