/*
 * Asset holding the button prefab for choosing a game type and, through subclasses, the list of
 * selectable game types.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
    [CreateAssetMenu(fileName = "PuzzleTemplate_GameTypeAssets", menuName = "ScriptableObjects/Games/PuzzleTemplate/Game Types Assets")]
    public abstract class BaseGameTypeAssetsSO : ScriptableObject
    {
        public GameTypeSelectBtn GameTypeSelectBtnPrefab;

        public abstract List<GameTypeAssetsDTO> GameTypeAssetsDTOs { get; }
    }
}
