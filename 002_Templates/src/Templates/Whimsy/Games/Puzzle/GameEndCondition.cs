/*
 * End condition for the puzzle: true once every piece on the board reports its final position.
 */
namespace Templates.Whimsy.Games.Puzzle
{
    public class GameEndCondition : BaseEndGameCondition<BoardManager>
    {
        public override bool IsTrue(BoardManager boardManager)
        {
            return boardManager.AreAllPuzzlePiecesPlaced();
        }
    }
}
