/*
 * Popup window that stores a DTO on Initialize and clears it in OnDisable, so every reshow after a
 * hide needs a fresh Initialize.
 */
namespace Templates.Whimsy.Games
{
    using UnityEngine;

    public abstract class BasePopup<X> : BaseWindow where X : BasePopupDTO
    {
        protected X _dto;
        public virtual void Initialize(X dto)
        {
            _dto = dto;
        }

        protected virtual void OnDisable()
        {
            _dto = default(X);
        }
    }
}
