/*
 * Serializable list of the words that make up one level.
 */
using System;

namespace ZaldaTix.WordGame
{
    [Serializable]
    public class LevelInfo
    {
        public string[] words;
    }
}
