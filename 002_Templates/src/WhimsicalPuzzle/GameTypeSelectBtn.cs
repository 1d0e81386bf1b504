/*
 * Adds the entry's GameImg as the button icon; Initialize casts to the WhimsicalPuzzle
 * GameTypeAssetsDTO, so other DTO types throw.
 */
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    public class GameTypeSelectBtn : Templates.Whimsy.Games.Puzzle.GameTypeSelectBtn
    {
        [SerializeField] Image IconImg;

        public override void Initialize(Templates.Whimsy.Games.Puzzle.GameTypeAssetsDTO dto)
        {
            base.Initialize(dto);
            IconImg.sprite = ((GameTypeAssetsDTO)dto).GameImg;

        }

    }
}
