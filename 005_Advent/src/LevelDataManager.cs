/*
 * Reads and writes a line-based level text format. ParseFile walks the lines as a small state
 * machine. Outside any block it waits for a Set: or Stage: header. Inside a set it reads
 * frequency, flag and bracketed object lines. Inside a stage it reads set names, shuffle indices
 * and frequencies. A blank line closes the block. Percentages become 0–1 fractions on load and are
 * written back as truncated whole percents. The Serialize methods emit the same grammar with a
 * blank line after each block, so ParseFile can read their output again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class LevelDataManager : MonoBehaviour
{
    // convenience values here so we don't have to re-call them
    public static float XBounds = 50;
    public static float YBounds = 15;

    /// <summary>
    /// Lines that do not fit the grammar are skipped rather than reported, so a malformed file
    /// yields partial data. A header with a blank name starts no block.
    /// </summary>
    public static LevelData ParseFile(string fileData)
    {
        LevelData data = new LevelData();

        // Converting \r\n and lone \r to \n lets one split on '\n' separate lines written with any
        // of the three conventions.
        fileData = fileData.Replace("\r\n", "\n").Replace("\r", "\n");

        var lines = fileData.Split('\n');

        // These two form the parser state. At most one is non-null, and which one it is decides
        // how the next line is read.
        LevelSet currentSet = null;
        Stage currentStage = null;

        // While non-null, these point at the list that following lines fill: the set's notation
        // list after -LONs:, or the stage's set-name list after -Sets:.
        List<LevelObjectNotation> currentNotationList = null;
        List<string> currentStageSetList = null;

        foreach (var origLine in lines)
        {
            string line = origLine.Trim();
            // Lines starting with # are dropped in every state, so a comment inside an object or
            // set-name list does not end that list.
            if (line.StartsWith('#')) { continue; }

            bool HasPrefix(string prefix, string line)
            {
                // The prefix test ignores case, so -LONS:, -LONs: and -lons: all match.
                return line.ToUpperInvariant().StartsWith(prefix.ToUpperInvariant());
            }


            if (currentSet != null && currentStage != null)
            {
                // if we have a set and stage, something went wrong
                return null;
            }
            else if (currentSet == null && currentStage == null)
            {
                if (HasPrefix("Set:", line))
                {
                    string setName = line.Substring(4).Trim();
                    if (!string.IsNullOrWhiteSpace(setName))
                    {
                        data.sets.Add(currentSet = new LevelSet());
                        currentSet.name = setName;
                    }
                }
                else if (HasPrefix("Stage:", line))
                {
                    string stageName = line.Substring(6).Trim();
                    if (!string.IsNullOrWhiteSpace(stageName))
                    {
                        data.stages.Add(currentStage = new Stage());
                        currentStage.name = stageName;
                    }
                }
            }
            else if (currentSet != null && currentStage == null)
            {
                // Inside an object list, bracketed lines become notations. The first line without
                // brackets ends the list and falls through to be read as a set directive, so a
                // -Freq: line or a blank line right after the objects still takes effect.
                if (currentNotationList != null)
                {
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        // Example: [tree|1.5, -2|50,100,0] gives the args "tree", "1.5, -2" and
                        // "50,100,0". Empty pieces from doubled pipes are dropped before the count
                        // check.
                        string[] args = line.Substring(1, line.Length - 2).Split('|', StringSplitOptions.RemoveEmptyEntries);

                        if (args.Length == 2 || args.Length == 3)
                        {
                            var lon = new LevelObjectNotation();

                            // Keys are stored uppercase, so tree and TREE give the same key.
                            lon.objectKey = args[0].Trim().ToUpperInvariant();

                            string[] positionData = args[1].Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);
                            // Positions use float.TryParse with the invariant culture, so "1.5"
                            // reads the same in every locale; a bad position skips the line.
                            if (positionData.Length != 2
                                || !float.TryParse(positionData[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float positionX)
                                || !float.TryParse(positionData[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float positionY))
                            {
                                continue;
                            }

                            lon.position = new Vector2(positionX, positionY);

                            // The notation is added before its frequencies are read. A third part
                            // without exactly three entries leaves all three at the default 1. An
                            // entry that fails to parse leaves just that frequency at 1.
                            currentSet.levelObjectNotations.Add(lon);

                            if (args.Length != 3)
                            {
                                continue;
                            }
                            string[] freqData = args[2].Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);
                            if (freqData.Length != 3) { continue; }

                            // These use float.TryParse with the current culture, unlike the
                            // invariant position parse above. For example, 50 becomes 0.5.
                            if (float.TryParse(freqData[0], out float lonEasyFreq)) { ClampPercentToFloatValue(ref lon.frequencyEasy, lonEasyFreq); }
                            if (float.TryParse(freqData[1], out float lonMediumFreq)) { ClampPercentToFloatValue(ref lon.frequencyMedium, lonMediumFreq); }
                            if (!float.TryParse(freqData[2], out float lonHardFreq)) { continue; }
                            else { ClampPercentToFloatValue(ref lon.frequencyHard, lonHardFreq); }

                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        currentNotationList = null;
                    }
                }

                // Substring(6) drops the six characters of -Freq:. The value needs exactly three
                // comma-separated entries, and each one that parses replaces its default.
                if (HasPrefix("-Freq:", line))
                {
                    string[] freqData = line.Substring(6).Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);

                    if (freqData.Length == 3)
                    {
                        if (float.TryParse(freqData[0], out float easyFreq)) { ClampPercentToFloatValue(ref currentSet.frequencyEasy, easyFreq); }
                        if (float.TryParse(freqData[1], out float mediumFreq)) { ClampPercentToFloatValue(ref currentSet.frequencyMedium, mediumFreq); }
                        if (float.TryParse(freqData[2], out float hardFreq)) { ClampPercentToFloatValue(ref currentSet.frequencyHard, hardFreq); }
                    }
                }
                else if (HasPrefix("-LONs:", line))
                {
                    // This aliases the set's own list, so the notations parsed above go straight
                    // into the set.
                    currentNotationList = currentSet.levelObjectNotations;
                }
                else if (HasPrefix("-StageOnly", line))
                {
                    currentSet.stageOnly = true;
                }
                else
                {
                    // A blank line closes the set. Other unrecognized lines inside a set are
                    // ignored.
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        currentSet = null;
                    }
                }
            }
            else if (currentSet == null && currentStage != null)
            {
                // After -Sets:, each trimmed line is stored as a set name. A blank line, or one
                // starting with -, ends the list and falls through. A - line is then read as a
                // directive, while a blank line also closes the stage.
                if (currentStageSetList != null)
                {
                    if (string.IsNullOrWhiteSpace(line) || line.StartsWith('-'))
                    {
                        currentStageSetList = null;
                    }
                    else
                    {
                        currentStage.sets.Add(line);
                        continue;
                    }
                }

                if (HasPrefix("-Freq:", line))
                {
                    string[] freqData = line.Substring(6).Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);

                    if (freqData.Length == 3)
                    {
                        if (float.TryParse(freqData[0], out float easyFreq)) { ClampPercentToFloatValue(ref currentStage.frequencyEasy, easyFreq); }
                        if (float.TryParse(freqData[1], out float mediumFreq)) { ClampPercentToFloatValue(ref currentStage.frequencyMedium, mediumFreq); }
                        if (float.TryParse(freqData[2], out float hardFreq)) { ClampPercentToFloatValue(ref currentStage.frequencyHard, hardFreq); }
                    }
                }
                else if (HasPrefix("-Shuffle:", line))
                {
                    // Substring(9) drops -Shuffle:. At least two entries are required. "2,0,1"
                    // gives [2,0,1], while "1,x" stops at x and clears the list, including indices
                    // added by any earlier -Shuffle: line.
                    string[] shuffleData = line.Substring(9).Trim().Split(',', StringSplitOptions.RemoveEmptyEntries);
                    if (shuffleData.Length >= 2)
                    {
                        foreach (var shuffleIndex in shuffleData)
                        {
                            if (int.TryParse(shuffleIndex, out int result))
                            {
                                currentStage.shuffle.Add(result);
                            }
                            else
                            {
                                currentStage.shuffle.Clear();
                                break;
                            }
                        }
                    }
                }
                else if (HasPrefix("-Sets:", line))
                {
                    currentStageSetList = currentStage.sets;
                }
                else if (string.IsNullOrWhiteSpace(line))
                {
                    // A blank line closes the stage. Unrecognized lines inside a stage are
                    // ignored.
                    currentStage = null;
                }

            }
        }

        // The end of the text closes any open block, so no trailing blank line is needed.
        return data;
    }

    /// <summary>
    /// Maps a 0–100 percent to a 0–1 fraction: 40 becomes 0.4. Values outside the range, such as
    /// 150 or -5, become 0 rather than the nearest bound.
    /// </summary>
    static void ClampPercentToFloatValue(ref float value, float number)
    {
        value = 0 <= number && number <= 100 ? number / 100 : 0;
    }

    [Serializable]
    public class LevelData
    {
        public List<LevelSet> sets = new List<LevelSet>();
        public List<Stage> stages = new List<Stage>();

        /// <summary>
        /// Returns the first set whose name matches ignoring case, or null when none does.
        /// </summary>
        public LevelSet GetSetByName(string name) { return sets.Find(x => x.name.ToUpperInvariant() == name.ToUpperInvariant()); }

        /// <summary>
        /// Each block's Serialize already ends in a newline, so AppendLine adds a blank line after
        /// it, which is what closes that block when the text is parsed again.
        /// </summary>
        public string Serialize()
        {
            var builder = new StringBuilder();

            foreach (var set in sets)
            {
                builder.AppendLine(set.Serialize());
            }

            foreach (var stage in stages)
            {
                builder.AppendLine(stage.Serialize());
            }
            return builder.ToString();
        }
    }

    [Serializable]
    public class LevelSet
    {
        public string name;
        public List<LevelObjectNotation> levelObjectNotations = new List<LevelObjectNotation>();

        [Range(0, 1)]
        public float frequencyEasy = 1;
        [Range(0, 1)]
        public float frequencyMedium = 1;
        [Range(0, 1)]
        public float frequencyHard = 1;

        public bool stageOnly = false;

        public string Serialize()
        {
            var builder = new StringBuilder();

            // The -LONS: header is written even for an empty list. The -Freq: line after the
            // notations has no brackets, so on load it ends the list and is read as a directive.
            builder.AppendLine("Set: " + name);

            builder.AppendLine("-LONS: ");
            foreach (var lon in levelObjectNotations)
            {
                builder.AppendLine(lon.Serialize());
            }

            // Frequencies are written only when one differs from 1. Lerp maps 0–1 to 0–100 and the
            // int cast truncates, so 0.257 is written as 25 and reloads as 0.25.
            if (frequencyEasy != 1 || frequencyMedium != 1 || frequencyHard != 1)
            {
                builder.AppendLine($"-Freq: {(int)Mathf.Lerp(0, 100, frequencyEasy)}, {(int)Mathf.Lerp(0, 100, frequencyMedium)}, {(int)Mathf.Lerp(0, 100, frequencyHard)}");
            }

            if (stageOnly)
            {
                builder.AppendLine("-StageOnly");
            }

            return builder.ToString();
        }
    }

    [Serializable]
    public class LevelObjectNotation
    {
        public string objectKey;
        public Vector2 position;

        [Range(0, 1)]
        public float frequencyEasy = 1;
        [Range(0, 1)]
        public float frequencyMedium = 1;
        [Range(0, 1)]
        public float frequencyHard = 1;

        public string Serialize()
        {
            var builder = new StringBuilder();

            // Coordinates use the invariant culture format, which matches the parse culture to
            // load again.
            builder.Append($"[{objectKey}|{position.x.ToString(CultureInfo.InvariantCulture)}, {position.y.ToString(CultureInfo.InvariantCulture)}");

            if (frequencyEasy != 1 || frequencyMedium != 1 || frequencyHard != 1)
            {
                builder.Append($"|{(int)Mathf.Lerp(0, 100, frequencyEasy)}, {(int)Mathf.Lerp(0, 100, frequencyMedium)}, {(int)Mathf.Lerp(0, 100, frequencyHard)}");
            }

            builder.Append("]");

            return builder.ToString();
        }

        /// <summary>
        /// Returns a separate notation with the same values. Copy does the reverse, overwriting
        /// this notation from a template.
        /// </summary>
        public LevelObjectNotation Clone()
        {
            return new LevelObjectNotation
            {
                objectKey = this.objectKey,
                position = this.position,

                frequencyEasy = this.frequencyEasy,
                frequencyMedium = this.frequencyMedium,
                frequencyHard = this.frequencyHard,
            };
        }

        public void Copy(LevelObjectNotation template)
        {
            this.objectKey = template.objectKey;
            this.position = template.position;

            this.frequencyEasy = template.frequencyEasy;
            this.frequencyMedium = template.frequencyMedium;
            this.frequencyHard = template.frequencyHard;
        }

    }

    [Serializable]
    public class Stage
    {
        public string name;
        public List<string> sets = new List<string>();
        public List<int> shuffle = new List<int>();

        [Range(0, 1)]
        public float frequencyEasy = 1;
        [Range(0, 1)]
        public float frequencyMedium = 1;
        [Range(0, 1)]
        public float frequencyHard = 1;

        public string Serialize()
        {
            var builder = new StringBuilder();

            builder.AppendLine("Stage: " + name);

            // Set names go before the - lines, because on load the first - line ends the name
            // list.
            builder.AppendLine("-Sets:");
            foreach (var set in sets)
            {
                builder.AppendLine(set);
            }

            if (shuffle.Count > 0)
            {
                // Every index gets a trailing comma, as in -Shuffle: 2,0,1, and on load
                // RemoveEmptyEntries drops the empty piece after the last comma.
                builder.Append("-Shuffle: ");
                foreach (var index in shuffle)
                {
                    builder.Append($"{index},");
                }
                builder.AppendLine("");
            }

            if (frequencyEasy != 1 || frequencyMedium != 1 || frequencyHard != 1)
            {
                builder.AppendLine($"-Freq: {(int)Mathf.Lerp(0, 100, frequencyEasy)},{(int)Mathf.Lerp(0, 100, frequencyMedium)},{(int)Mathf.Lerp(0, 100, frequencyHard)}");
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Returns the file text produced by LevelData.Serialize.
    /// </summary>
    public static string CreateLevelDataFile(LevelData data)
    {
        return data.Serialize();
    }
}
