/*
 * Declares the game lost when the total number of legal jumps across all occupied slots does not
 * exceed a threshold. IsTrue stops summing and returns false as soon as the running count passes
 * it, so with LogicManager's threshold of 0 the first slot with any jump ends the search. A board
 * with no occupied slots counts as lost.
 */
using Templates.Games;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class GameLostCondition : BaseEndGameCondition<BoardStatus>
    {
        private int _availableMovesLeftOnBoard;
        private BaseLogicManager _logicManager;

        public GameLostCondition(int availableMovesLeftOnBoard, BaseLogicManager logicManager)
        {
            _availableMovesLeftOnBoard = availableMovesLeftOnBoard;
            _logicManager = logicManager;
        }

        public override bool IsTrue(BoardStatus boardStatus)
        {
            var busyBoardSlots = boardStatus.GetBusySlots;
            int availableMovesCount = 0;
            foreach (var slotCoord in busyBoardSlots) 
            {
                availableMovesCount += _logicManager.GetAvailableMovesCount(slotCoord);

                if (availableMovesCount > _availableMovesLeftOnBoard)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
