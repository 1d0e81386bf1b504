/*
 * Applies the drop rule for puzzle pieces and detects the end of the game. Initialize subscribes
 * to the BoardManager's drag-ended event. On each drop, the closest slot paired with the piece is
 * accepted only if it lies within _minDistance and is free, and then the piece is snapped and the
 * slot marked as taken. GameEndCondition is checked after each placement, and OnGameEnded fires
 * once every piece is placed.
 */
using System;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class LogicManager : BaseManager
    {
        public event Action OnGameEnded;

        protected LogicManagerDTO _dto;
        protected BaseEndGameCondition<BoardManager> _endGameCondition;
        /// <summary>
        /// Largest world-space distance from a dropped piece to a paired slot that still counts as
        /// a hit.
        /// </summary>
        protected float _minDistance = 80;

        public LogicManager(LogicManagerDTO dto)
        {
            _dto = dto;
        }

        public override void Initialize()
        {
            _dto.BoardManager.OnPuzzlePieceDragEnded += OnPuzzlePieceDragEnded;
            _endGameCondition = new GameEndCondition();
        }

        protected virtual void OnPuzzlePieceDragEnded(PuzzlePieceController puzzlePiece)
        {
            if (!CanPlacePuzzleToSlot(puzzlePiece, out BoardSlotController boardSlot))
            {
                return;
            }

            // Marking the piece as placed before the end check lets AreAllPuzzlePiecesPlaced count
            // this piece.
            puzzlePiece.SetOnFinalPosition(boardSlot);
            boardSlot.AssignPuzzlePiece(puzzlePiece);

            if (_endGameCondition.IsTrue(_dto.BoardManager))
            {
                GameEnded();
            }
        }

        protected virtual void GameEnded()
        {
            OnGameEnded?.Invoke();
        }

        /// <summary>
        /// With _minDistance at 80, a drop 60 units from a free paired slot succeeds and one 95
        /// units away fails. A piece with no pairs gets infinity and fails at the distance check.
        /// </summary>
        protected virtual bool CanPlacePuzzleToSlot(PuzzlePieceController puzzlePiece, out BoardSlotController boardSlot)
        {
            boardSlot = _dto.BoardManager.GetClosestBoardSlot(puzzlePiece, out float minDistance);

            //Check if the distance is valid
            if (!IsBoardSlotCloseEnough(boardSlot, minDistance))
            {
                return false;
            }

            //Check if the slot is free
            if (!IsBoardSlotFree(boardSlot))
            {
                return false;
            }

            return true;
        }

        protected virtual bool IsBoardSlotCloseEnough(BoardSlotController boardSlot, float distance)
        {
            return distance <= _minDistance;
        }

        protected virtual bool IsBoardSlotFree(BoardSlotController boardSlot)
        {
            // Also rejects a null slot.
            return boardSlot != null && boardSlot.IsFree;
        }

        public override void Dispose()
        {
            _dto = null;
            _endGameCondition = null;

            base.Dispose();
        }
    }

    /// <summary>
    /// Runtime links filled in by PlayableState before Initialize.
    /// </summary>
    public class LogicManagerDTO
    {
        [NonSerialized] public BoardManager BoardManager;
        [NonSerialized] public GameTypeAssetsDTO GameTypeSelected;
    }
}
