/*
 * Holds a track list entry's button, title text and background image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Advent.Core
{
    public class MusicPlayerUITrackButton : MonoBehaviour
    {
        public Button button;
        public TextMeshProUGUI title;
        public Image background;
    }
}
