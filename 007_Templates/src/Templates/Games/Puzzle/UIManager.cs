/*
 * Puzzle scene UI coordinator: Initialize subscribes to the popup and play-start events and shows
 * the menu layout. ShowGameSelectPopup opens the game type picker; PlayStateStarted hides it,
 * switches to the in-game layout and starts TimersView for the chosen type; ShowGameFinishedPopup
 * copies the timer strings into the end popup. Dispose removes the same three listeners.
 */
using UnityEngine;
using Advent.Core;
using UnityEngine.SceneManagement;

namespace Templates.Games.Puzzle
{
    public class UIManager : BaseUIManager
    {

        [SerializeField] private ConfirmModal _resetModal;
        [SerializeField] protected GameTypeSelectPopup _gameSelectPopup;
        [Space(10)]
        [SerializeField] private GameEndPopup _gameEndPopup;

        [Space(10)]
        [SerializeField] private GameObject _resetButton;
        [SerializeField] private GameObject _hintButton;
        [SerializeField] private GameObject _backButtonMenu;
        [SerializeField] private GameObject _backButtonGame;
        [SerializeField] private GameObject _gameUI;

        [Space(10)]
        [SerializeField] private TimersView _timersView;

        [Space(10)]
        [SerializeField] private string _gamePrefKey;

        protected GameTypeAssetsDTO _gameTypeSelected;

        public override void Initialize()
        {
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.ShowGameSelectPopup, OnShowGameSelectPopup);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PlayStateStarted, OnPlayStateStarted);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.ShowGameFinishedPopup, OnShowGameFinishedPopup);

            this.SetUIActive(false);
        }

        #region Show / Hide / Initialize Buttons

        public virtual void ShowHint()
        {
            // Dispatched with a null payload; listeners get only the notification.
            EventManager.instance.DispatchEvent(TemplatePuzzleEvents.ShowHintImage, null);
        }

        #endregion

        #region Game UI Display

        protected virtual void OnShowGameFinishedPopup(object e)
        {
            // The payload must be a GameEndPopupDTO or the cast throws InvalidCastException.
            GameEndPopupDTO gameEndPopupDTO = (GameEndPopupDTO)e;
            // BestTime includes this round only if TimersView has already handled PlayStateEnded.
            gameEndPopupDTO.BestTime = _timersView.BestTime;
            gameEndPopupDTO.CurrentTime = _timersView.CurrentTime;
            this._gameEndPopup.Initialize(gameEndPopupDTO);
            this._gameEndPopup.Show();
        }

        protected virtual void OnPlayStateStarted(object e)
        {
            // The chosen game type is expected as payload; its GameName selects the best-time
            // record.
            GameTypeAssetsDTO gameType = (GameTypeAssetsDTO)e;
            _gameTypeSelected = gameType;

            this._gameSelectPopup.Hide();
            SetUIActive(true);
            _timersView.Initialize(_gamePrefKey, gameType.GameName);
        }

        protected virtual void SetUIActive(bool active)
        {
            // true shows reset, hint, game UI and the game back button and hides the menu back
            // button; false does the reverse.
            this._resetButton.SetActive(active);
            this._hintButton.SetActive(active);
            this._gameUI.gameObject.SetActive(active);
            this._backButtonGame.SetActive(active);
            this._backButtonMenu.SetActive(!active);
        }

        protected virtual void OnShowGameSelectPopup(object e)
        {
            GameTypeSelectPopupDTO gameTypeSelectPopupDTO = (GameTypeSelectPopupDTO)e;

            this._gameSelectPopup.Initialize(gameTypeSelectPopupDTO);
            this._gameSelectPopup.Show();
        }

        public virtual void ShowResetConfirmModal()
        {
            // Confirming reloads the active scene by name, which starts everything over;
            // cancelling does nothing.
            this._resetModal.SetupModal(() => SceneManager.LoadScene(SceneManager.GetActiveScene().name), () => { });
            this._resetModal.showModal();
        }

        #endregion

        public override void Dispose()
        {
            // Removes exactly the three listeners Initialize added.
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.ShowGameSelectPopup, OnShowGameSelectPopup);
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PlayStateStarted, OnPlayStateStarted);
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.ShowGameFinishedPopup, OnShowGameFinishedPopup);
        }
    }
}
