namespace SubtitltesTool
{
    /// <summary>
    /// One caption of a subtitle file: shown from StartTime to EndTime, in seconds.
    /// </summary>
    public class SubtitlePart
    {
        public int Id;
        public float StartTime;
        public float EndTime;
        public string Text;
    }
}
