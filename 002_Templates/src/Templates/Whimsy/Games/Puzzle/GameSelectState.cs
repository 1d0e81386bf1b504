/*
 * Game-selection state: entering asks the UI, through the ShowGameSelectPopup event, to open the
 * selection popup, and the chosen game type is forwarded to the owner's callback.
 */
using Advent.Core;
using Templates.Whimsy.Games;
using static Templates.Whimsy.Games.Puzzle.TemplatePuzzleEvents;

namespace Templates.Whimsy.Games.Puzzle
{
	public class GameSelectState : BaseGameState<GameSelectStateDTO>
	{
		private GameTypeSelectPopupDTO _gameSelectDTO = new GameTypeSelectPopupDTO();

		public GameSelectState(GameSelectStateDTO dto) : base(dto)
		{
			_gameSelectDTO.GameTypeAssetsSO = dto.GameTypeAssetsSO;
			// The popup calls this DTO's callback, which relays through OnGameTypeSelected into
			// GameSelectStateDTO.OnGameTypeSelected.
			_gameSelectDTO.OnGameTypeSelected += OnGameTypeSelected;	
		}

		public override void Enter()
		{
			if (IsCurrentStatus(StateStatus.Running))
			{
				return;
			}

			_dto.EventManager.DispatchEvent(ShowGameSelectPopup, _gameSelectDTO);
			base.Enter();
		}
		
		protected virtual void OnGameTypeSelected(GameTypeAssetsDTO gameType)
		{
			_dto.OnGameTypeSelected?.Invoke(gameType);
		}
	}
}
