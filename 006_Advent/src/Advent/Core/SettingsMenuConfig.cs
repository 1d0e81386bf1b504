using UnityEngine;

namespace Advent.Core {
    /// <summary>
    /// A configurable object that can be used to store important data for the settings menu.
    /// </summary>
    [CreateAssetMenu(fileName = "SettingsMenuConfig", menuName = "ScriptableObjects/Settings Menu Config", order = 3)]
    public class SettingsMenuConfig : ScriptableObject {
        /// <summary>
        /// Addresses opened with Application.OpenURL by the settings menu buttons.
        /// </summary>
        public string HelpLink;
        public string WebsiteLink;
        public string SendAsGiftLink;
        public string TermLink;
        public string PrivatePolicyLink;
    }
}
