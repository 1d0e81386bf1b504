/*
 * Button click handler that toggles the shared settings menu.
 */
using UnityEngine;

namespace Advent.Core {

    public class SettingsButton : MonoBehaviour {

        public void onClick() {
            SettingsManager.instance.ToggleSettingsMenu();
        }
    }
}
