/*
 * Holds the three callbacks the lost popup runs; a callback left null is skipped.
 */
using System;

namespace MarbleSolitaireGame
{
    public class GameLostPopupDTO : Templates.Games.BasePopupDTO
    {
        public Action OnKeepPlayingClicked;
        public Action OnForfeitClicked;
        public Action OnPlayAgainClicked;
    }
}
