/*
 * Gameplay state: Enter initializes the board with the DTO's scale unless the state is already
 * Running, and Exit disposes the board and drops the DTO.
 */
using Templates.Games;
using UnityEngine;

namespace TrainBuilder
{

    [System.Serializable]
    public class PlayableStateDTO : BaseStateDTO
    {
        public float Scale;
        /// <summary>
        /// Marked NonSerialized, so only Scale is kept by Unity serialization; the board is filled
        /// in at runtime.
        /// </summary>
        [System.NonSerialized]
        public BoardManager BoardManager;
    }

    public class PlayableState : BaseGameState<PlayableStateDTO>
    {
        public PlayableState(PlayableStateDTO dto) : base(dto) { }

        public override void Enter()
        {
            if (this.IsCurrentStatus(StateStatus.Running)) { return; }

            var boardDTO = new BoardManagerDTO
            {
                Scale = this._dto.Scale,
            };
            
            this._dto.BoardManager.Initialize(boardDTO);
            
            base.Enter();
        }

        public override void Exit()
        {
            this._dto.BoardManager.Dispose();
            this._dto = null;
            base.Exit();
        }
    }
}
