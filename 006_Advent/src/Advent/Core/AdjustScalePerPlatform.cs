using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core {
    /// <summary>
    /// Provides a simple script to adjust the scale of the selected game objects depending
    /// on the platform.
    /// </summary>
    public class AdjustScalePerPlatform : MonoBehaviour {

        public float mobileScale = 0.9f;

        public float desktopScale = 0.6f;

        /// <summary>
        /// A list of the GameObjects that can have their scale adjusted
        /// depending on the platform.
        /// </summary>
        public List<GameObject> goToAdjust;

        private void Awake () {
            // Applied once in Awake. The z scale stays 1 so only width and height change.
            if (DeviceUtils.isMobile()) {
                foreach (GameObject go in goToAdjust) {
                    go.transform.localScale = new Vector3(mobileScale, mobileScale, 1f);
                }
            } else {
                foreach (GameObject go in goToAdjust) {
                    go.transform.localScale = new Vector3(desktopScale, desktopScale, 1f);
                }
            }
        }

    }
}
