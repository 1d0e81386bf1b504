/*
 * GameTypeAssetsSO is set in the inspector; GameStateMachine fills in the EventManager and the
 * selection callback at runtime.
 */
using System;
using Advent.Core;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    [Serializable]
    public class GameSelectStateDTO : BaseStateDTO
    {
        public BaseGameTypeAssetsSO GameTypeAssetsSO;
        [NonSerialized] public EventManager EventManager;
        [NonSerialized] public Action<GameTypeAssetsDTO> OnGameTypeSelected;
    }
}
