/*
 * Component bases that tie manager lifetimes to Unity callbacks. Both call Dispose from OnDestroy,
 * but only the parameterless one calls Initialize itself, from Awake.
 */
using UnityEngine;

namespace Templates.Games
{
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

    public abstract class BaseMonoBehaviorManager<T> : MonoBehaviour, IManager<T>
    {
        protected T _dto;

        /// <summary>
        /// The generic form has to be initialized explicitly with its DTO, as PlayableState does
        /// for BoardManager.
        /// </summary>
        public virtual void Initialize(T dto)
        {
            _dto = dto;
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
