using Templates.Whimsy.Games.Puzzle;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// Setup the game type with other assets.
    /// </summary>
    [CreateAssetMenu(fileName = "WhimsicalPuzzle_GameTypeAssetsSO", menuName = "ScriptableObjects/Games/WhimsicalPuzzle/Game Types Assets")]
    public class GameTypeAssetsSO : BaseGameTypeAssetsSO
    {
        /// <summary>
        /// Turns the game-specific list into the base DTO type the template reads.
        /// </summary>
        public override List<Templates.Whimsy.Games.Puzzle.GameTypeAssetsDTO> GameTypeAssetsDTOs
        {
            //This concrete implementation returns a game different way.
            get => GameTypesAssets.ToList<Templates.Whimsy.Games.Puzzle.GameTypeAssetsDTO>();
        }

        public List<GameTypeAssetsDTO> GameTypesAssets;
    }
}
