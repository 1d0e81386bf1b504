/*
 * Shows best and current times and sends the player's after-win choice to DTO callbacks.
 */
using TMPro;
using Templates.Games;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class GameWonPopup : BaseGameWonPopup<GameWonPopupDTO>
    {
        [SerializeField]
        TimersView _timersView;
        [SerializeField]
        TextMeshProUGUI _timeTxt;

        void Start()
        {
            // Start runs once per object, so later showings keep this first text.
            _timeTxt.text = $"Best Time: {_timersView.BestTime} | Time: {_timersView.CurrentTime}";
        }

        public void OnDonePlayingClicked()
        {
            _dto?.OnDonePlayingClicked?.Invoke();
            Hide();
        }

        public void OnPlayAgainClicked()
        {
            _dto?.OnPlayAgainClicked?.Invoke();
            Hide();
        }
    }
}
