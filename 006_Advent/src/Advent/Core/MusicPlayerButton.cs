/*
 * Passes a UI click to the shared music player, which toggles its interface.
 */
using UnityEngine; 
using UnityEngine.UI; 

namespace Advent.Core
{
    public class MusicPlayerButton : MonoBehaviour
    {
        public void onClick()
        {
            MusicPlayer.instance.ToggleMusicPlayerUI();
        }
    }
}
