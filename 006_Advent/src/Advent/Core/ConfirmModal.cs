using UnityEngine;
using System;

namespace Advent.Core
{	
	public class ConfirmModal : BasicModal
    {
        private Action confirm;
        private Action decline;

        /// <summary>
        /// Allows a view to pass the desired callbacks for modal buttons.
        /// </summary>
        /// <param name="onConfirm">Called when the user confirms a given scenario</param>
        /// <param name="onDecline">Called when the user declines a given scenario</param>
        public void SetupModal(Action onConfirm, Action onDecline)
        {
            // Each call replaces the earlier callbacks, so the last setup wins.
            this.confirm = onConfirm;
            this.decline = onDecline;
        }

        public void onConfirm()
        {
            // The callback runs before the modal hides. Both callbacks must be set before a button
            // is pressed.
            confirm();
            hideModal();
        }

        public void onDecline()
        {
            decline();
            hideModal();
        }
    }
}
