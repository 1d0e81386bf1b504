/*
 * Popup base that holds a DTO from Initialize until the object is disabled, so after hiding it has
 * to be initialized again before it is reused.
 */
using UnityEngine;

namespace Templates.Games
{
    public abstract class BasePopup<X> : BaseWindow where X : BasePopupDTO
    {
        protected X _dto;

        public virtual void Initialize(X dto)
        {
            _dto = dto;
        }

        protected virtual void OnDisable()
        {
            _dto = null;
        }
    }

    public class BasePopupDTO
    {
    }
}
