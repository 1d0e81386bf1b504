using Templates.Whimsy.Games.Puzzle;
using UnityEngine;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// Controls puzzles slots logic.
    /// </summary>
    public class PuzzleSlotController : Templates.Whimsy.Games.Puzzle.BoardSlotController
    {

    }
}
