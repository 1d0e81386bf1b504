/*
 * Concrete asset whose serialized GameTypesAssets list is exposed as the base class's game type
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
    public class GameTypeAssetsSO : BaseGameTypeAssetsSO
    {
        public List<GameTypeAssetsDTO> GameTypesAssets;

        public override List<GameTypeAssetsDTO> GameTypeAssetsDTOs => GameTypesAssets;
    }

}
