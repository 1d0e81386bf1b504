/*
 * Runtime references for LogicManager, mainly the board whose drag events it observes.
 */
namespace Templates.Whimsy.Games.Puzzle
{
    using Advent.Core;
    public class LogicManagerDTO
    {
        [System.NonSerialized] public BoardManager BoardManager;
        [System.NonSerialized] public GameTypeAssetsDTO GameTypeSelected;
    }
}
