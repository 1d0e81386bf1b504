using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Advent.Core
{
    public class SplashScreenManager : MonoBehaviour
    {
        public float displayTime = 2f;

        private IEnumerator Start()
        {
            // WaitForSeconds uses scaled time, so a zero time scale holds the splash indefinitely.
            yield return new WaitForSeconds(displayTime);
            goToNextScene();
        }
        
        /// <summary>
        /// Desktop loads the update scene and handheld loads the mobile one. Any other device type
        /// stays on the splash.
        /// </summary>
        private void goToNextScene()
        {
            if (SystemInfo.deviceType == DeviceType.Desktop)
            {
                SceneManager.LoadScene("UpdateScene");
            }
            else if (SystemInfo.deviceType == DeviceType.Handheld)
            {
                SceneManager.LoadScene("Update_Mobile");
            }
        }
    }
}
