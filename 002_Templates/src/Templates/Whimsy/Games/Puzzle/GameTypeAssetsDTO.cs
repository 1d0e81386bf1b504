/*
 * One selectable game type: its name and the board prefab used for it.
 */
using System;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
    [Serializable]
    public class GameTypeAssetsDTO
    {
        public string GameName;
        public BoardManager BoardPrefab;
    }
}
