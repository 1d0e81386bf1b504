/*
 * Ends the puzzle game once the board reports every piece on its final position.
 */
namespace Templates.Games.Puzzle
{
    public class GameEndCondition : BaseEndGameCondition<BoardManager>
    {
        public override bool IsTrue(BoardManager boardManager)
        {
            return boardManager.AreAllPuzzlePiecesPlaced();
        }
    }
}
