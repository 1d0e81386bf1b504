/*
 * Holds one current state, forwards Unity's per-frame Update to it, and switches states by exiting
 * the old one before entering the new one.
 */
using UnityEngine;

namespace Templates.Games
{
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
            // The new state must not be null.
            CurrentActiveState.Enter();
        }

        public virtual void Dispose()
        {
        }
    }
}
