/*
 * Component manager with a data object: Initialize(dto) must be called from outside to store it,
 * and OnDestroy calls Dispose.
 */
namespace Templates.Whimsy.Games
{
    using UnityEngine;

    public abstract class BaseMonoBehaviorManager<T> : MonoBehaviour, IManager<T>
    {
        protected  T _dto;

        public virtual void Initialize(T dto)
        {
            this._dto = dto;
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
