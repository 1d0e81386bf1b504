/*
 * Holds the callbacks for the won popup's two buttons; null ones are skipped.
 */
using System;

namespace MarbleSolitaireGame
{
    public class GameWonPopupDTO : Templates.Games.BasePopupDTO
    {
        public Action OnDonePlayingClicked;
        public Action OnPlayAgainClicked;
    }
}
