/*
 * Concrete asset holding the editable list of game types, each pairing a display name with the
 * board prefab that PlayableState instantiates. GameTypeAssetsDTOs returns the same list instance.
 */
using System;
using System.Collections.Generic;

namespace Templates.Games.Puzzle
{
    public class GameTypeAssetsSO : BaseGameTypeAssetsSO
    {
        public List<GameTypeAssetsDTO> GameTypesAssets;
        public override List<GameTypeAssetsDTO> GameTypeAssetsDTOs => GameTypesAssets;
    }

    [Serializable]
    public class GameTypeAssetsDTO
    {
        public string GameName;
        public BoardManager BoardPrefab;
    }
}
