/*
 * Puzzle UI hub: Initialize subscribes to the selection popup, play started, options and game
 * finished events and hides the in-game controls. Starting play hides the selection popup, shows
 * the controls and sets up the timers for the chosen game type; finishing fills the end popup with
 * the timers' times before showing it. Dispose removes the same four listeners.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Templates.Whimsy.Games.Puzzle.TemplatePuzzleEvents;

namespace Templates.Whimsy.Games.Puzzle
{
	public class UIManager : BaseUIManager
	{
		[SerializeField] private ConfirmModal _resetModal;
		[SerializeField] protected GameTypeSelectPopup _gameSelectPopup = default;

		[Space(10)]
		[SerializeField] private GameEndPopup _gameEndPopup = default;

		[Space(10)] 
		[SerializeField] protected GameObject _resetButton = default;
		[SerializeField] protected GameObject _hintButton = default;
		[SerializeField] protected GameObject _backButtonMenu = default;
		[SerializeField] protected GameObject _backButtonGame = default;
		[SerializeField] protected GameObject _gameUI = default;
		[SerializeField] protected GameObject _gameOptionsPopup = default;

		[Space(10)]
		[SerializeField] private TimersView _timersView = default;

		[Space(10)]
		[SerializeField] private string _gamePrefKey;

		protected GameTypeAssetsDTO _gameTypeSelected;

		public override void Initialize()
		{
			EventManager.instance.AddEventListener(ShowGameSelectPopup, OnShowGameSelectPopup);
			EventManager.instance.AddEventListener(PlayStateStarted, OnPlayStateStarted);
			EventManager.instance.AddEventListener(ShowGameOptionsPopup, OnShowGameOptionsPopup);
			EventManager.instance.AddEventListener(ShowGameFinishedPopup, OnShowGameFinishedPopup);
			// Starts in menu mode: game controls hidden, menu back button shown.
			SetUIActive(false);
		}

		public virtual void ShowHint()
		{
			EventManager.instance.DispatchEvent(FlashHintImage, null);
		}
		
		public virtual void ShowOptions()
		{
			EventManager.instance.DispatchEvent(ShowGameOptionsPopup, null);
		}

		protected virtual void OnShowGameFinishedPopup(object e)
		{
			var dto = (GameEndPopupDTO)e;
			// The times are read from TimersView here, so the sender of the event need only supply
			// the button callbacks.
			dto.BestTime = _timersView.BestTime;
			dto.CurrentTime = _timersView.CurrentTime;
			_gameEndPopup.Initialize(dto);
			_gameEndPopup.Show();
		}

		protected virtual void OnShowGameOptionsPopup(object e)
		{
			// Each ShowGameOptionsPopup toggles the options popup between shown and hidden.
			_gameOptionsPopup.SetActive(!_gameOptionsPopup.activeInHierarchy);
		}

		protected virtual void OnPlayStateStarted(object e)
		{
			var gameType = (GameTypeAssetsDTO) e;
			_gameTypeSelected = gameType;
			_gameSelectPopup.Hide();
			SetUIActive(true);
			// The game name becomes part of the PlayerPrefs key, so each game type keeps its own
			// best time.
			_timersView.Initialize(_gamePrefKey, gameType.GameName);
		}

		protected virtual void SetUIActive(bool active)
		{
			_resetButton.SetActive(active);
			_hintButton.SetActive(active);
			_gameUI.gameObject.SetActive(active);
			_backButtonGame.SetActive(active);
			// The menu back button is always in the opposite state to the game controls.
			_backButtonMenu.SetActive(!active);
		}

		protected virtual void OnShowGameSelectPopup(object e)
		{
			var dto = (GameTypeSelectPopupDTO)e;
			_gameSelectPopup.Initialize(dto);
			_gameSelectPopup.Show();
		}
		
		public virtual void ShowResetConfirmModal()
		{
			_resetModal.SetupModal(() =>
			{
				// Reloading the active scene restarts play; static fields survive the reload, so a
				// GameStateMachine in the reloaded scene starts the same game type without the
				// selection popup.
				SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			}, () =>
			{
				//don't reset
			});
	
			_resetModal.showModal();
		}

		public override void Dispose()
		{
			EventManager.instance.RemoveEventListener(ShowGameSelectPopup, OnShowGameSelectPopup);
			EventManager.instance.RemoveEventListener(PlayStateStarted, OnPlayStateStarted);
			EventManager.instance.RemoveEventListener(ShowGameFinishedPopup, OnShowGameFinishedPopup);
			EventManager.instance.RemoveEventListener(ShowGameOptionsPopup, OnShowGameOptionsPopup);
		}
	}
}
