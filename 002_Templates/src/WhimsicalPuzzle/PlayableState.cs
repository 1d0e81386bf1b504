using Advent.Core;
using Templates.Whimsy.Games.Puzzle;
using UnityEngine;
using UnityEngine.UI;

namespace WhimsicalPuzzle
{
    /// <summary>
    /// This is a child state of the top-level GameStateMachine, and handles the main game's gameplay functionality.
    /// Sets up the board manager and logic manager and handles user input and interactions.
    /// </summary>
    public class PlayableState : Templates.Whimsy.Games.Puzzle.PlayableState
    {
        public PlayableState(PlayableStateDTO dto) : base(dto)
        {
        }

        protected override void InitializeLogicManager()
        {
            // The logic manager gets the board manager, so the board must be created before this
            // runs.
            LogicManagerDTO dto = new LogicManagerDTO();
            dto.BoardManager = this._boardManager;
            dto.GameTypeSelected = _dto.GameTypeSelected;

            _logicManager = new LogicManager(dto);
            _logicManager.OnGameEnded += OnGameEndedCallback;
            _logicManager.Initialize();
        }
    }

}
