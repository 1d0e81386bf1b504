/*
 * Payload for GameEndPopup: one callback per button plus best and current times already formatted
 * as strings.
 */
using System;

namespace Templates.Whimsy.Games.Puzzle
{
	public class GameEndPopupDTO : BasePopupDTO
	{
		public Action OnDonePlayingClicked;
		public Action OnPlayAgainClicked;
		public Action OnSelectPuzzleClicked;
		public string BestTime;
		public string CurrentTime;
	}
}
