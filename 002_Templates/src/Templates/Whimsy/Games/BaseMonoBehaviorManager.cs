/*
 * Component manager that calls Initialize from Awake and Dispose from OnDestroy; a subclass that
 * overrides Awake must call base to keep initialization.
 */
namespace Templates.Whimsy.Games
{
    using UnityEngine;

    public abstract class BaseMonoBehaviorManager : MonoBehaviour, IManager
    {
        protected virtual void Awake()
        {
            Initialize();
        }

        public virtual void Initialize()
        {

        }

        public virtual void Dispose()
        {

        }

        protected void OnDestroy()
        {
            Dispose();
        }
    }
}
