/*
 * Minimal state base that tracks a running flag. Enter marks it Running, Exit marks it NotRunning,
 * and Update is an empty per-frame hook driven by the state machine.
 */
namespace Templates.Games
{
    public abstract class BaseState
    {
        protected StateStatus StateStatus;

        protected bool IsCurrentStatus(StateStatus status)
        {
            return StateStatus == status;
        }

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

    public class BaseStateDTO
    {
    }
}
