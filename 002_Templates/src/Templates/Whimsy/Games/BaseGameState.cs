namespace Templates.Whimsy.Games
{
    /// <summary>
    /// This class serves as a generic state with complex DTOs. Child state classes inherit from this base class in
    /// order to reduce duplicate code.
    /// </summary>
    public class BaseGameState<T> : BaseState where T : BaseStateDTO
    {
        protected T _dto;

        public BaseGameState(T dto)
        {
            _dto = dto;
        }

        public override void Enter()
        {
            // Entering a state that is already running does nothing.
            if (IsCurrentStatus(StateStatus.Running))
                return;

            base.Enter();
        }

        public override void Exit()
        {
            // The DTO is cleared on exit, so a state cannot be used again after Exit.
            _dto = default;

            base.Exit();
        }
    }

}
