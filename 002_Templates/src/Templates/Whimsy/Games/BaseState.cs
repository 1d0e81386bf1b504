/*
 * Base state: Enter marks the state running, Exit marks it not running, and subclasses use
 * IsCurrentStatus to guard against repeated calls.
 */
namespace Templates.Whimsy.Games
{
    public abstract class BaseState
    {
        protected StateStatus StateStatus;
        protected bool IsCurrentStatus(StateStatus status) => StateStatus == status;

        public virtual void Enter()
        {
            StateStatus = StateStatus.Running;
        }

        public virtual void Update()
        {

        }

        public virtual void Exit()
        {
            StateStatus = StateStatus.NotRunning;
        }
    }
}
