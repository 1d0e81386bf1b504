/*
 * Runtime references handed to BoardManager.Initialize, kept out of Unity serialization.
 */
namespace Templates.Whimsy.Games.Puzzle
{
    using Advent.Core;
    public class BoardManagerDTO
    {
        [System.NonSerialized] public EventManager EventManager;
        [System.NonSerialized] public GameTypeAssetsDTO GameTypeSelected;
    }
}
