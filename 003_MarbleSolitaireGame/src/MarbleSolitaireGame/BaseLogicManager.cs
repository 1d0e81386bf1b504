/*
 * Shared rules engine for a peg-jumping board: a subclass supplies movement patterns and end
 * conditions, and this class routes board slot presses to the subclass's abstract callback and
 * decides whether a jump between two slots is legal. A jump is legal when some movement pattern
 * contains the offset between the two slots and the jumped-over slot exists and holds a marble.
 * The target slot is checked separately with CanMoveToSlot. After a move the subclass calls
 * CheckGameStatus, which raises OnGameEnded. Dispose must run while the DTO is still set.
 */
using System;
using System.Collections.Generic;
using Advent.Core;
using Templates.Games;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public abstract class BaseLogicManager : BaseManager
    {
        public event Action<bool> OnGameEnded;

        protected BaseLogicManagerDTO _dto;

        protected BoardSlotController DraggingSlot;

        protected abstract BaseEndGameCondition<BoardStatus> WinCondition { get; }
        protected abstract BaseEndGameCondition<BoardStatus> LoseCondition { get; }
        protected abstract List<BaseMovementLogic> AvailableMoves { get; }

        /// <summary>
        /// Initialize is virtual and runs inside this constructor, so a subclass override executes
        /// before the subclass constructor body. In LogicManager this means its field initializers
        /// are already set but its end conditions are not yet built.
        /// </summary>
        public BaseLogicManager(BaseLogicManagerDTO dto)
        {
            _dto = dto;
            Initialize();
        }

        public override void Initialize()
        {
            _dto.BoardManager.OnBoardSlotPressed += OnBoardSlotPressedCallback;
        }

        /// <summary>
        /// Counts legal jumps that start at slotCoords. For each pattern offset d, the target is
        /// slotCoords - d, and IsMoveAvailable computes from - to, which gives back d. Example,
        /// reading subtraction per component: from (4,3) with d (2,0), the target is (2,3), and the
        /// jumped offset (1,0) places the taken slot at (3,3). The jump counts only if (2,3)
        /// accepts a marble and (3,3) is occupied.
        /// </summary>
        public int GetAvailableMovesCount(BoardCoords slotCoords)
        {
            int availableMoves = 0;
            foreach(var move in AvailableMoves) 
            {
                foreach(var checkingDirection in move.GetValidMoves) 
                {
                    if(_dto.BoardManager.TryGetBoardSlot(slotCoords - checkingDirection, out var toBoardSlot) && CanMoveToSlot(toBoardSlot))
                    {
                        if(IsMoveAvailable(move, slotCoords, toBoardSlot.GetSlotPosition, out var takenBoardSlot)) 
                        {
                            availableMoves++;
                        }
                    }
                }
            }

            return availableMoves;
        }

        protected abstract void OnBoardSlotPressedCallback(BoardSlotController targetSlot);

        public virtual bool CanMoveToSlot(BoardSlotController targetSlot)
        {
            return targetSlot != null && targetSlot.CanAssignMarble;
        }

        public virtual bool CanDragFromSlot(BoardSlotController targetSlot)
        {
            return !targetSlot.IsFree;
        }

        /// <summary>
        /// Tries each pattern in list order and returns the first match. takenBoardSlot is the
        /// jumped-over slot of that match, or null when no pattern matches.
        /// </summary>
        public bool HasAnyMovesAvailable(BoardCoords from, BoardCoords to, out BoardSlotController takenBoardSlot)
        {
            takenBoardSlot = null;
            foreach (var move in AvailableMoves)
            {
                if(IsMoveAvailable(move, from, to, out takenBoardSlot)) 
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsMoveAvailable(BaseMovementLogic move, BoardCoords from, BoardCoords to, out BoardSlotController takenBoardSlot)
        {
            takenBoardSlot = null;

            // The pattern dictionaries are keyed by from minus to, and their values are subtracted
            // from from to locate the jumped slot.
            var direction = from - to;
            if (!move.IsMoveAvailable(direction, out var takenSlotCoords))
            {
                return false;
            }

            takenSlotCoords = from - takenSlotCoords;
            return IsMoveValid(takenSlotCoords, out takenBoardSlot);
        }

        private bool IsMoveValid(BoardCoords takenSlotCoords, out BoardSlotController takenBoardSlot)
        {
            takenBoardSlot = null;
            if (!_dto.BoardManager.TryGetBoardSlot(takenSlotCoords, out var takenSlot))
            {
                return false;
            }

            if (takenSlot.IsFree)
            {
                return false;
            }

            takenBoardSlot = takenSlot;
            return true;
        }

        /// <summary>
        /// Win is tested first, so a board that meets both conditions is reported as a win. At most
        /// one of GameWon or GameLost runs per call.
        /// </summary>
        protected void CheckGameStatus()
        {
            //current boardStatus
            var boardStatus = _dto.BoardManager.GetBoardStatus;

            //if IsWin -> GameWon()
            if (WinCondition.IsTrue(boardStatus))
            {
                GameWon();
                return;
            }

            //else if IsLose -> GameLost()
            if (LoseCondition.IsTrue(boardStatus))
            {
                GameLost();
                return;
            } 
        }

        protected virtual void GameWon()
        {
            OnGameEnded?.Invoke(true);
        }

        protected virtual void GameLost()
        {
            OnGameEnded?.Invoke(false);
        }

        /// <summary>
        /// Unsubscribing must come before _dto is cleared, because it reaches the board manager
        /// through _dto. Clearing AvailableMoves empties the subclass's list, so later move checks
        /// find no patterns.
        /// </summary>
        public override void Dispose()
        {
            _dto.BoardManager.OnBoardSlotPressed -= OnBoardSlotPressedCallback;
            _dto = null;
            OnGameEnded = null;
            AvailableMoves.Clear();

            DraggingSlot = null;
        }
    }

    public class BaseLogicManagerDTO
    {
        public BaseBoardManager BoardManager;
        public UndoManager UndoManager;
    }
}
