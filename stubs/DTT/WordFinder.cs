// Stand-in for the DTT word-finder kit (vendor): a manager that runs a level's word list on the
// engine clock. The board, the letter grid and line drawing are not here; a test or the Player
// drives the player's letter drags through the stand-in calls SelectLetter and SubmitWord, which
// raise the kit's events as its line drawer would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DTT.MiniGame.WordFinder
{
    public class WordFinderLevel : ScriptableObject
    {
        public List<string> words = new List<string>();
    }

    public class WordFinderResult
    {
        public float TimeTaken;
    }

    /// <summary>The kit's line drawer raises these for each letter dragged over and each finished drag.</summary>
    public class LineDrawer : MonoBehaviour
    {
        public static event Action OnLetterSound;
        public static event Action<bool> OnCompleteSFX;
        internal static void Letter() => OnLetterSound?.Invoke();
        internal static void Complete(bool found) => OnCompleteSFX?.Invoke(found);
    }

    public class WordFinderEventHandler
    {
        public event Action OnDeselectLetter;
        internal void Deselect() => OnDeselectLetter?.Invoke();
    }

    public class WordFinderManager : MonoBehaviour
    {
        const string FirstRunKey = "DTT_WordFinder_Played";
        protected WordFinderEventHandler _eventHandler;
        public event Action<WordFinderResult> Finish;
        public event Action Finished;
        /// <summary>True until a game has been started on this device.</summary>
        public bool IsFirstRun => PlayerPrefs.GetInt(FirstRunKey, 0) == 0;
        public WordFinderLevel CurrentLevel { get; private set; }
        public List<string> FoundWords { get; } = new List<string>();
        float startTime;
        bool running;

        public virtual void Awake() => _eventHandler = new WordFinderEventHandler();

        public virtual void StartGame() => StartGame(CurrentLevel);

        public void StartGame(WordFinderLevel level)
        {
            PlayerPrefs.SetInt(FirstRunKey, 1);
            CurrentLevel = level;
            FoundWords.Clear();
            startTime = Time.time;
            running = true;
        }

        /// <summary>Stand-in call: the player drags over one more letter.</summary>
        public void SelectLetter() => LineDrawer.Letter();

        /// <summary>Stand-in call: the player lets go of a drag that spelt word.</summary>
        public void SubmitWord(string word)
        {
            bool found = running && CurrentLevel.words.Contains(word) && !FoundWords.Contains(word);
            if (found) FoundWords.Add(word);
            LineDrawer.Complete(found);
            _eventHandler.Deselect();
            if (found && CurrentLevel.words.All(FoundWords.Contains))
            {
                running = false;
                Finish?.Invoke(new WordFinderResult { TimeTaken = Time.time - startTime });
                Finished?.Invoke();
            }
        }
    }
}
