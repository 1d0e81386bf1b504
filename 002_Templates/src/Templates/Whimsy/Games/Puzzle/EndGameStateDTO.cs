/*
 * Data for EndGameState; its EventManager is set at runtime and not serialized.
 */
namespace Templates.Whimsy.Games.Puzzle
{
    using Advent.Core;
    [System.Serializable]
    public class EndGameStateDTO : BaseStateDTO
    {
        [System.NonSerialized] public EventManager EventManager;
    }
}
