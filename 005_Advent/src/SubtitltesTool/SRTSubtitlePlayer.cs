using System.Linq;
using UnityEngine;

namespace SubtitltesTool
{
    /// <summary>
    /// Plays an SRT subtitle file: while playing, shows the caption for the current time in its
    /// text component and clears it once that caption has ended.
    /// </summary>
    public class SRTSubtitlePlayer : SubtitlePlayer
    {
        [SerializeField]
        private TextComponentWrapper textComponent;

        public override void Awake()
        {
            parser = new SRTParser();
            ParseFile();
        }

        void Update()
        {
            if (!isPlaying || subtitleParts == null || subtitleParts.Length == 0)
                return;

            SubtitlePart[] parts = GetCurrentSubtitles();
            if (parts.Length > 0)
                textComponent.SetText(string.Join("\n", parts.Select(p => p.Text)));
            else if (currentId > 0 && IsPreviousFinished())
                textComponent.SetText("");
        }
    }
}
