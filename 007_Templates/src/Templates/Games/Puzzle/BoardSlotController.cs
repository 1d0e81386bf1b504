/*
 * Tracks which puzzle piece, if any, occupies a board slot. LogicManager only snaps a piece into a
 * slot that reports IsFree.
 */
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class BoardSlotController : MonoBehaviour
    {
        protected PuzzlePieceController _assignedPuzzlePiece;

        /// <summary>
        /// Unity's overloaded null check also treats a destroyed piece as free.
        /// </summary>
        public bool IsFree => _assignedPuzzlePiece == null;
        public PuzzlePieceController GetAssignedPuzzlePiece => _assignedPuzzlePiece;

        /// <summary>
        /// Overwrites any earlier assignment, and passing null frees the slot.
        /// </summary>
        public virtual void AssignPuzzlePiece(PuzzlePieceController puzzlePiece)
        {
            _assignedPuzzlePiece = puzzlePiece;
        }
    }
}
