/*
 * Turns SRT text into an array of SubtitlePart sorted by start time. Each line that matches the
 * timing pattern starts a caption. The line above it gives the id when that line is numeric, and
 * the non-blank lines below give the text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SubtitltesTool
{
    /// <summary>
    /// Parses SRT text: blocks separated by blank lines, each an index line, a
    /// "00:00:01,500 --> 00:00:04,000" timing line and one or more text lines.
    /// </summary>
    public class SRTParser : SubtitlesParser
    {
        static readonly Regex timing = new Regex(@"(\d+):(\d+):(\d+)[,.](\d+)\s*-->\s*(\d+):(\d+):(\d+)[,.](\d+)");

        public override object ParseString(string text)
        {
            List<SubtitlePart> parts = new List<SubtitlePart>();
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');

            // Lines with no timing match are skipped, including index lines and stray text. After
            // a caption is read, the loop resumes past its text lines.
            for (pointer = 0; pointer < lines.Length; pointer++)
            {
                Match m = timing.Match(lines[pointer]);
                if (!m.Success)
                    continue;

                SubtitlePart part = new SubtitlePart
                {
                    StartTime = Seconds(m, 1),
                    EndTime = Seconds(m, 5)
                };
                int id;
                if (pointer > 0 && int.TryParse(lines[pointer - 1].Trim(), out id))
                    part.Id = id;

                List<string> textLines = new List<string>();
                // A blank or whitespace-only line ends the caption's text, and each kept line is
                // trimmed. A timing line followed directly by a blank line gives an empty Text.
                while (pointer + 1 < lines.Length && lines[pointer + 1].Trim().Length > 0)
                    textLines.Add(lines[++pointer].Trim());
                part.Text = string.Join("\n", textLines);
                parts.Add(part);
            }

            // Captions come back in start-time order, whatever their order in the file.
            parts.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
            return parts.ToArray();
        }

        static float Seconds(Match m, int first)
        {
            // first is 1 for the start time and 5 for the end time. For example, "00:01:02,500"
            // gives 0*3600 + 1*60 + 2 + 500/1000 = 62.5 seconds.
            int Value(int i) => int.Parse(m.Groups[first + i].Value, CultureInfo.InvariantCulture);
            return Value(0) * 3600 + Value(1) * 60 + Value(2) + Value(3) / 1000f;
        }
    }
}
