/*
 * End-of-game popup: Show writes the current and best time strings from its DTO into one label,
 * and each button handler runs the matching DTO callback, if set, then hides the popup.
 */
using UnityEngine;
using TMPro;

namespace Templates.Games.Puzzle
{
    public class GameEndPopup : BaseGameWonPopup<GameEndPopupDTO>
    {
        [SerializeField] private TextMeshProUGUI _timeTxt;

        public override void Show()
        {
            base.Show();
            if (_timeTxt != null)
            {
                // Example output: "Time: 01:15  |  Best Time: 00:58"; both strings arrive already
                // formatted as mm:ss.
                _timeTxt.text = "Time: " + this._dto.CurrentTime + "  |  " + "Best Time: " + this._dto.BestTime; 
            }
        }

        public virtual void OnDonePlayingClicked()
        {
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
