/*
 * Holds the designer-set data for the drop game: per-size prefabs, next-piece icons and merge
 * points, one free-piece entry, and the size caps the game manager uses when it picks pieces to
 * spawn.
 */
using UnityEngine;

namespace Advent.Games.SantaDrop
{
    [CreateAssetMenu(fileName = "GameConfig", menuName = "SantaDrop Game Config")]
    public class GameConfig : ScriptableObject
    {
        [Header("Game Pieces")]
        [Tooltip("An array containing all of the game piece data. GamePiece sizes should go from smallest to largest. Ex: Index 0 should be the smallest game piece")]
        public GamePieceInfo[] GamePieceData;
        public GamePieceInfo FreePieceData;

        [Header("Game Data")]
        [Tooltip("The biggest sized piece that the game can spawn by default")]
        public int BiggestInitialPieceToSpawn = 2;
        [Tooltip("The biggest sized piece that the game can give the user to drop")]
        public int BiggestPieceToSpawn = 5;
    }

    [System.Serializable]
    public class GamePieceInfo
    {
        public GameObject GamePiecePrefab;
        public Sprite GamePieceNextIcon;
        /// <summary>
        /// Points awarded when a merge creates this piece; the last entry's value also decides when
        /// a santa is counted.
        /// </summary>
        public int MergePoints = 1;
    }
}
