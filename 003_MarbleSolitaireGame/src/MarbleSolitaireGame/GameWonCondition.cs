/*
 * Reports a win once the board's occupied slot count is at or below the threshold; with
 * LogicManager's value of 1, one marble left wins, and zero would also win.
 */
using Templates.Games;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class GameWonCondition : BaseEndGameCondition<BoardStatus>
    {
        private int _marblesLeftOnBoard;

        public GameWonCondition(int marblesLeftOnBoard)
        {
            _marblesLeftOnBoard = marblesLeftOnBoard;
        }

        public override bool IsTrue(BoardStatus boardStatus)
        {
            return boardStatus.GetBusySlotsCount <= _marblesLeftOnBoard;
        }
    }
}
