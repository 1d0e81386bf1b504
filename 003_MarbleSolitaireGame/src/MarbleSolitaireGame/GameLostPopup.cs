/*
 * Each button handler first runs the matching callback from the popup's DTO. The call is skipped
 * when the DTO or that callback is null. The handler then hides the popup.
 */
using Templates.Games;

namespace MarbleSolitaireGame
{
    public class GameLostPopup : BaseGameLostPopup<GameLostPopupDTO>
    {
        public void OnKeepPlayingClicked()
        {
            _dto?.OnKeepPlayingClicked?.Invoke();
            Hide();
        }

        public void OnForfeitClicked()
        {
            _dto?.OnForfeitClicked?.Invoke();
            Hide();
        }

        public void OnPlayAgainClicked()
        {
            _dto?.OnPlayAgainClicked?.Invoke();
            Hide();
        }
    }
}
