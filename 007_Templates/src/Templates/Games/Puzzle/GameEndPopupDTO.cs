/*
 * Holds the end popup's three button callbacks and the time strings, which UIManager fills from
 * TimersView.
 */
using System;
using UnityEngine;

namespace Templates.Games.Puzzle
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
