/*
 * Shows the end-of-game popup with best and current times and routes its three buttons to
 * callbacks from its GameEndPopupDTO, hiding after each.
 */
using Advent.Core;
using TMPro;
using UnityEngine;

namespace Templates.Whimsy.Games.Puzzle
{
	public class GameEndPopup : BaseGameWonPopup<GameEndPopupDTO>
	{
		[SerializeField] private TextMeshProUGUI _timeTxt;
		private CanvasGroup canvas;

		public override void Show()
		{
			base.Show();
			if (_timeTxt != null)
				_timeTxt.text = " Best Time: " + _dto.BestTime + " | Time: " + _dto.CurrentTime;
		}

		public virtual void OnDonePlayingClicked()
		{
			// Clearing the static selection makes the next GameStateMachine.Start open game
			// selection instead of replaying the same game type.
			GameStateMachine.DiscardSelectedGameType();
			_dto?.OnDonePlayingClicked?.Invoke();
			Hide();
		}

		public virtual void OnPlayAgainClicked()
		{
			_dto?.OnPlayAgainClicked?.Invoke();
			Hide();
		}
		
		public virtual void OnSelectPuzzleClicked()
		{
			_dto?.OnSelectPuzzleClicked?.Invoke();
			Hide();
		}
	}
}
