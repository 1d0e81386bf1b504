/*
 * Settings for the end state; GameStateMachine fills in EventManager at runtime.
 */
using System;
using Advent.Core;

namespace Templates.Games.Puzzle
{
    [Serializable]
    public class EndGameStateDTO : BaseStateDTO
    {
        [NonSerialized] public EventManager EventManager;
    }
}
