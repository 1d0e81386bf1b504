/*
 * Selection popup: Initialize spawns one GameTypeSelectBtn per asset entry under a container; a
 * choice forwards the game type to the DTO callback, clears the buttons and hides.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Templates.Whimsy.Games.Puzzle
{
	public class GameTypeSelectPopup : BasePopup<GameTypeSelectPopupDTO>
	{
		[SerializeField] private Transform _gameTypesContainer = default;

		public override void Initialize(GameTypeSelectPopupDTO dto)
		{
			base.Initialize(dto);
			GenerateGameTypes();
		}

		protected virtual void GenerateGameTypes()
		{
			foreach (var gameType in _dto.GameTypeAssetsSO.GameTypeAssetsDTOs)
			{
				var p = Instantiate(_dto.GameTypeAssetsSO.GameTypeSelectBtnPrefab, _gameTypesContainer);
				p.OnGameTypeSelected += OnGameTypeSelected;
				p.Initialize(gameType);
			}
		}

		public virtual void OnGameTypeSelected(GameTypeAssetsDTO gameType)
		{
			_dto?.OnGameTypeSelected?.Invoke(gameType);
			
			// Removing every Button under the container stops the next Initialize from adding a
			// second set beside the first.
			var strips = _gameTypesContainer.GetComponentsInChildren<Button>();
			foreach (var s in strips)
			{
				Destroy(s.gameObject);
			}
			
			Hide();
		}
		
		public void SelectFirstGame()
		{
			OnGameTypeSelected(_dto.GameTypeAssetsSO.GameTypeAssetsDTOs[0]);
		}
	}
}
