using UnityEngine;

namespace Advent.Core
{
	public class BasicModal : MonoBehaviour
    {

        /// <summary>
        /// Called to display the instance of the Modal.
        /// </summary>
        public virtual void showModal()
        {
            // The modal is shown and hidden by switching its whole object on and off.
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Called to hide the instance of the Modal.
        /// </summary>
        public virtual void hideModal()
        {
            this.gameObject.SetActive(false);
        }
    }
}
