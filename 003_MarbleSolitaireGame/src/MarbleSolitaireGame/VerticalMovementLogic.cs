/*
 * Vertical jumps of two slots up or down along y, over the slot one step that way; every access
 * builds a new dictionary.
 */
using System.Collections.Generic;

namespace MarbleSolitaireGame
{
    public class VerticalMovementLogic : BaseMovementLogic
    {
        protected override Dictionary<BoardCoords, BoardCoords> AvailableMoves => new()
        {
             { new BoardCoords(0, -2), new BoardCoords (0, -1) },
             { new BoardCoords(0, 2), new BoardCoords (0, 1) }
        };
    }
}
