/*
 * Connects game events to popups. Initialize subscribes to three events, and Dispose removes the
 * same three. PlayableStateStarted stores the board type in play, and the mode-select popups use
 * it to mark the current toggle. Won and lost events carry a ready DTO that is passed to the
 * matching popup. A mode picked in the non-onboarding popup must be confirmed in a modal before
 * GameModeSelected is dispatched.
 */
using Advent.Core;
using Templates.Games;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class UIManager : BaseUIManager
    {
        [SerializeField]
        GameModeSelectPopup _gameSelectPopup;
        [SerializeField]
        GameWonPopup _gameWonPopup;
        [SerializeField]
        GameLostPopup _gameLostPopup;
        [SerializeField]
        GameModeSelectPopup _gameSelectPopupOnboarding;
        [Space(10)]
        [SerializeField]
        ConfirmModal _changeGameModeModal;
        BoardType _currentBoardType;

        public override void Initialize()
        {
            EventManager.instance.AddEventListener(MarbleSolitaireEvents.ShowGameWonPopup, OnShowGameWonPopup);
            EventManager.instance.AddEventListener(MarbleSolitaireEvents.ShowGameLostPopup, OnShowGameLostPopup);
            EventManager.instance.AddEventListener(MarbleSolitaireEvents.PlayableStateStarted, OnPlayableStateStarted);
        }

        public override void ShowExitModal()
        {
            // Confirming goes to the last hub, and cancelling does nothing.
            _exitModal.SetupModal(() => SceneNavigator.GoToLastHub(), () => { });
            _exitModal.showModal();
        }
        
        void OnPlayableStateStarted(object e)
        {
            // The payload must be a boxed BoardType, or the unboxing cast throws.
            _currentBoardType = (BoardType)e;
        }

        public void UndoButtonPressed()
        {
            EventManager.instance.DispatchEvent(MarbleSolitaireEvents.UndoLastMove);
        }

        public void ShowGameSelectPopup()
        {
            var popupDto = new GameModeSelectPopupDTO();
            popupDto.OnBoardTypeSelected = OnBoardTypeSelectedCallback;
            popupDto.CurrentBoardType = _currentBoardType;
            _gameSelectPopup.Initialize(popupDto);
            _gameSelectPopup.Show();
        }

        public void SetupOnboardingGameSelect()
        {
            var popupDto = new GameModeSelectPopupDTO();
            popupDto.OnBoardTypeSelected = OnBoardTypeSelectedCallback;
            popupDto.CurrentBoardType = _currentBoardType;
            // The onboarding popup is only set up here and not shown.
            _gameSelectPopupOnboarding.Initialize(popupDto);
        }

        void OnBoardTypeSelectedCallback(BoardType gameMode)
        {
            // The chosen mode is captured in the confirm action, and cancelling leaves the game
            // unchanged.
            _changeGameModeModal.SetupModal(() => EventManager.instance.DispatchEvent(MarbleSolitaireEvents.GameModeSelected, gameMode), () => { });
            _changeGameModeModal.showModal();
        }

        void OnShowGameWonPopup(object e)
        {
            // This cast throws if the event payload is not a GameWonPopupDTO.
            var dto = (GameWonPopupDTO)e;
            _gameWonPopup.Initialize(dto);
            _gameWonPopup.Show();
        }

        void OnShowGameLostPopup(object e)
        {
            var dto = (GameLostPopupDTO)e;
            _gameLostPopup.Initialize(dto);
            _gameLostPopup.Show();
        }

        public override void Dispose()
        {
            EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.ShowGameWonPopup, OnShowGameWonPopup);
            EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.ShowGameLostPopup, OnShowGameLostPopup);
            EventManager.instance.RemoveEventListener(MarbleSolitaireEvents.PlayableStateStarted, OnPlayableStateStarted);
        }
    }
}
