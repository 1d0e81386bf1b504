/*
 * Slot that records which piece, if any, occupies it. LogicManager places a piece only when
 * IsFree, and AssignPuzzlePiece overwrites any earlier record without checking.
 */
namespace Templates.Whimsy.Games.Puzzle
{
    using UnityEngine;

    public class BoardSlotController : MonoBehaviour
    {
        protected PuzzlePieceController _assignedPuzzlePiece;

        public bool IsFree => _assignedPuzzlePiece == null;
        public PuzzlePieceController GetAssignedPuzzlePiece => _assignedPuzzlePiece;

        public virtual void AssignPuzzlePiece(PuzzlePieceController puzzlePiece)
        {
            _assignedPuzzlePiece = puzzlePiece;
        }

        public virtual void RemovePuzzlePiece()
        {
            _assignedPuzzlePiece = null;
        }
        
    }
}
