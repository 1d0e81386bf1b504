/*
 * Maps a jump offset to the offset of the jumped-over slot; IsMoveAvailable takes an offset, not a
 * board position, and GetValidMoves lists the offsets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public abstract class BaseMovementLogic
    {
        protected abstract Dictionary<BoardCoords, BoardCoords> AvailableMoves { get; }

        public bool IsMoveAvailable(BoardCoords to, out BoardCoords takenPosition)
        {
            return AvailableMoves.TryGetValue(to, out takenPosition);
        }

        public IEnumerable<BoardCoords> GetValidMoves => AvailableMoves.Keys;
    }
}
