/*
 * Supplies the game type asset source and the callback given the chosen type.
 */
using System;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class GameTypeSelectPopupDTO : BasePopupDTO
    {
        public BaseGameTypeAssetsSO GameTypeAssetsSO;
        public Action<GameTypeAssetsDTO> OnGameTypeSelected;
    }
}
