/*
 * Game type picker: Initialize fills the container with one button per entry in the DTO's asset
 * list, and a pick is passed to the DTO callback before the popup hides.
 */
using UnityEngine;
using TMPro;

namespace Templates.Games.Puzzle
{
    public class GameTypeSelectPopup : BasePopup<GameTypeSelectPopupDTO>
    {
        [SerializeField] private Transform _gameTypesContainer;
        
        public override void Initialize(GameTypeSelectPopupDTO dto)
        {
            base.Initialize(dto);

            GenerateGameTypes();
        }

        protected virtual void GenerateGameTypes()
        {
            // Each entry gets its own instantiated prefab under the container; an empty list
            // yields no buttons.
            foreach (var gameTypeAssets in this._dto.GameTypeAssetsSO.GameTypeAssetsDTOs)
            {
                GameTypeSelectBtn gameTypeBtn = Instantiate(this._dto.GameTypeAssetsSO.GameTypeSelectBtnPrefab, _gameTypesContainer);

                gameTypeBtn.OnGameTypeSelected += OnGameTypeSelected;
                gameTypeBtn.Initialize(gameTypeAssets);
            }
        }


        public virtual void OnGameTypeSelected(GameTypeAssetsDTO gameType)
        {
            this._dto?.OnGameTypeSelected?.Invoke(gameType);
            Hide();
        }
    }
}
