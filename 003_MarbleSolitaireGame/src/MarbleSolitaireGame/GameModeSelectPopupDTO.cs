/*
 * CurrentBoardType marks a toggle; OnBoardTypeSelected receives the player's chosen board.
 */
using System;

namespace MarbleSolitaireGame
{
    public class GameModeSelectPopupDTO : Templates.Games.BasePopupDTO
    {
        public BoardType CurrentBoardType;
        public Action<BoardType> OnBoardTypeSelected;
    }
}
