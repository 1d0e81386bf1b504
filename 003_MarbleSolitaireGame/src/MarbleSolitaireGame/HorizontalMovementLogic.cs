/*
 * Horizontal jumps of two slots left or right along x, taking the slot one step that way; every
 * property access builds a new dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MarbleSolitaireGame
{
    public class HorizontalMovementLogic : BaseMovementLogic
    {
        protected override Dictionary<BoardCoords, BoardCoords> AvailableMoves => new()
        {
             { new BoardCoords(-2, 0), new BoardCoords (-1, 0) },
             { new BoardCoords( 2, 0), new BoardCoords ( 1, 0) }
        };
    }
}
