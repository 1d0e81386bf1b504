/*
 * ScriptableObject base that lists the selectable game types, each with a board prefab, plus the
 * button prefab used to pick one. Subclasses provide the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    [CreateAssetMenu(fileName = "PuzzleTemplate_GameTypeAssets", menuName = "ScriptableObjects/Games/PuzzleTemplate/Game Types Assets")]
    public abstract class BaseGameTypeAssetsSO:ScriptableObject
    {
        public abstract List<GameTypeAssetsDTO> GameTypeAssetsDTOs { get; }
        
        public GameTypeSelectBtn GameTypeSelectBtnPrefab;
    }
}
