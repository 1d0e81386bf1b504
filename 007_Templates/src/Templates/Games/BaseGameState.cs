/*
 * Game state base that holds a typed DTO, ignores Enter while already running and drops the DTO on
 * Exit.
 */
namespace Templates.Games
{
    public class BaseGameState<T> : BaseState where T : BaseStateDTO
    {
        protected T _dto;

        public BaseGameState(T dto)
        {
            _dto = dto;
        }

        public override void Enter()
        {
            if (IsCurrentStatus(StateStatus.Running))
                return;

            base.Enter();
        }

        public override void Exit()
        {
            // After Exit the state no longer holds its DTO, and GameStateMachine builds a new
            // state object for each change.
            _dto = null;
            base.Exit();
        }
    }
}
