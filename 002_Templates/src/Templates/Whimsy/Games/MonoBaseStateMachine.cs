/*
 * Component that holds one active state and forwards each frame's Update to it. On ChangeState it
 * exits the old state before entering the new one.
 */
namespace Templates.Whimsy.Games
{
    using UnityEngine;

    public abstract class MonoBaseStateMachine : MonoBehaviour
    {
        protected BaseState CurrentActiveState { get; private set; }

        public virtual void Initialize()
        {

        }

        public virtual void Update()
        {
            CurrentActiveState?.Update();
        }

        protected virtual void ChangeState(BaseState state)
        {
            CurrentActiveState?.Exit();
            CurrentActiveState = state;
            // The new state must be non-null; the old state has already been exited by this point.
            CurrentActiveState.Enter();
        }

        public virtual void Dispose()
        {

        }

    }
}
