/*
 * Plays parsed subtitle parts against a clock derived from Time.time and reports which parts cover
 * the current moment. Awake creates a SubtitlesParser and fills subtitleParts from the TextAsset.
 * The control methods move the clock through the CurrentTime setter, which rebases startTime and
 * rewinds the scan index that GetCurrentSubtitles only moves forward.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SubtitltesTool
{
    public class SubtitlePlayer : MonoBehaviour
    {
        [SerializeField]
        protected float currentTime;

        [SerializeField]
        protected int currentId;

        [SerializeField]
        protected bool isPlaying;

        public SubtitlesParser Parser { get => parser; set => parser = value; }

        public float CurrentTime
        {
            get => currentTime;

            set
            {
                currentTime = value;
                // Rebases the clock: at Time.time 50, setting 10 gives startTime 40, so later
                // reads start counting from 10.
                startTime = Time.time - currentTime;
                // Restarts the forward scan, since the new time may come before parts already
                // passed.
                currentId = 0;
            }
        }

        public bool IsPlaying { get => isPlaying; set => isPlaying = value; }


        [SerializeField]
        protected TextAsset subtitleFile;

        protected float startTime = 0;

        protected SubtitlePart[] subtitleParts;

        protected SubtitlesParser parser;

        public virtual void Awake()
        {
            parser = new SubtitlesParser();
            ParseFile();
        }


        public virtual void ParseFile()
        {
            if (subtitleFile != null)
            {
                subtitleParts = (SubtitlePart[])parser.ParseFile(subtitleFile);
            }

        }

        public void Play(float subtitleStartTime = 0)
        {
            IsPlaying = true;
            CurrentTime = subtitleStartTime;
        }

        public void Continue()
        {
            // Rebasing from the stored time leaves out the time spent paused.
            CurrentTime = currentTime;
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
            CurrentTime = 0;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public SubtitlePart[] GetCurrentSubtitles()
		{

            List<SubtitlePart> currentSubtitles = new List<SubtitlePart>();

            currentTime = Time.time - startTime;

            // Skips parts that have ended: with end times 2, 5 and 9 and a current time of 6,
            // currentId stops at the third part.
            while (currentId < subtitleParts.Length && subtitleParts[currentId].EndTime < currentTime) 
                currentId++;
            if (currentId >= subtitleParts.Length) return currentSubtitles.ToArray();


            // Collects consecutive parts that cover the current time and stops at the first one
            // that starts later. currentId is left just after the last part collected.
            while (subtitleParts[currentId].EndTime >= currentTime && subtitleParts[currentId].StartTime <= currentTime)
			{
                currentSubtitles.Add(subtitleParts[currentId]);
                currentId++;
                if (currentId >= subtitleParts.Length) break;
            }

            return currentSubtitles.ToArray();
		}

        public virtual bool IsPreviousFinished()
        {
            if (currentId - 1 >= subtitleParts.Length) return true;
            else return subtitleParts[currentId-1].EndTime < currentTime;
        }



    }
}
