using Templates.Whimsy.Games.Puzzle;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// Puzzles type game assets that includes a GameImg where game title is featured on.
    /// </summary>
    [Serializable]
    public class GameTypeAssetsDTO : Templates.Whimsy.Games.Puzzle.GameTypeAssetsDTO
    {
       
        /// <summary>
        /// Sprite shown on this game's select button.
        /// </summary>
        public Sprite GameImg;
        public int GameIndex;
    }
}
