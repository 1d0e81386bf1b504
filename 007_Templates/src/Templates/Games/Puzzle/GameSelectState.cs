/*
 * Requests the game-type selection popup through the EventManager and passes the chosen type on to
 * the DTO's callback, which GameStateMachine sets to start play.
 */
namespace Templates.Games.Puzzle
{
    public class GameSelectState : BaseGameState<GameSelectStateDTO>
    {
        private GameTypeSelectPopupDTO _gameSelectDTO = new GameTypeSelectPopupDTO();

        public GameSelectState(GameSelectStateDTO dto) : base(dto)
        {
            _gameSelectDTO.GameTypeAssetsSO = dto.GameTypeAssetsSO;
            _gameSelectDTO.OnGameTypeSelected += OnGameTypeSelected;
        }

        public override void Enter()
        {
            if (IsCurrentStatus(StateStatus.Running))
                return;

            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.ShowGameSelectPopup, _gameSelectDTO);
            base.Enter();
        }

        protected virtual void OnGameTypeSelected(GameTypeAssetsDTO gameType)
        {
            // With no callback set, a selection does nothing.
            _dto.OnGameTypeSelected?.Invoke(gameType);
        }
    }
}
