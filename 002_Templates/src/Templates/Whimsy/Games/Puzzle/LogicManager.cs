/*
 * Decides piece placement. After Initialize it listens for BoardManager's drag-end event and snaps
 * a piece into its closest paired slot when that slot is within range and free. Once every piece
 * is placed it raises OnGameEnded. Dispose unsubscribes before clearing the DTO.
 */
using System;

namespace Templates.Whimsy.Games.Puzzle
{
    public class LogicManager : BaseManager
    {
        public LogicManager(LogicManagerDTO dto)
        {
            this._dto = dto;
        }

        public event Action OnGameEnded;

        protected LogicManagerDTO _dto;
        protected BaseEndGameCondition<BoardManager> _endGameCondition;
        /// <summary>
        /// Placement range in world units, compared with Vector3.Distance between the piece and
        /// slot positions; a distance of 79.5 snaps and 80.5 does not.
        /// </summary>
        protected float _minDistance = 80;

        public override void Initialize()
        {
            _dto.BoardManager.OnPuzzlePieceDragEnded += OnPuzzlePieceDragEnded;
            _endGameCondition = new GameEndCondition();
        }

        protected virtual void OnPuzzlePieceDragEnded(PuzzlePieceController puzzlePiece)
        {
            if (!CanPlacePuzzleToSlot(puzzlePiece, out var boardSlot))
            {
                return;
            }

            // The piece flag and the slot assignment are both set before the end check, because
            // that check reads the piece flags.
            puzzlePiece.SetOnFinalPosition(boardSlot);
            boardSlot.AssignPuzzlePiece(puzzlePiece);
            if (_endGameCondition.IsTrue(_dto.BoardManager))
            {
                GameEnded();
            }
        }

        protected virtual void GameEnded()
        {
            // Pieces move to their first paired slots before listeners are told the game ended.
            _dto.BoardManager.ResetBoardToStartPosition();
            OnGameEnded?.Invoke();
        }

        protected virtual bool CanPlacePuzzleToSlot(PuzzlePieceController puzzlePiece, out BoardSlotController boardSlot)
        {
            boardSlot = _dto.BoardManager.GetClosestBoardSlot(puzzlePiece, out var distance);
            // Checked first: with no paired slots the distance is infinite, so this returns false
            // before the null slot is ever examined.
            if (!IsBoardSlotCloseEnough(boardSlot, distance))
            {
                return false;
            }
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
            return boardSlot != null && boardSlot.IsFree;
        }

        public override void Dispose()
        {
            _dto.BoardManager.OnPuzzlePieceDragEnded -= OnPuzzlePieceDragEnded;
            _dto = null;
            _endGameCondition = null;

            base.Dispose();
        }
    }
}
