/*
 * Waits displayTime seconds after start, then loads the next scene. On desktop it loads
 * UpdateScene unless a deep-link token is stored in PlayerPrefs, in which case it loads
 * LoginScreen. Every other device type goes to LoginScreen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenManager : MonoBehaviour
{
    public float displayTime = 2;
    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return new WaitForSeconds(displayTime);
        goToNextScene();
    }

    private void goToNextScene()
    {
        if(UnityEngine.Device.SystemInfo.deviceType == DeviceType.Desktop)
        {
            // BootstrapDeepLinkHandler writes this key after it parses an incoming link.
            if (!PlayerPrefs.HasKey(BootstrapDeepLinkHandler.DeepLinkTokenKey))
            {
                SceneManager.LoadScene("UpdateScene");
            }
            else
            {
                SceneManager.LoadScene("LoginScreen");
            }
        }
        else
        {
            SceneManager.LoadScene("LoginScreen");
        }
       
    }
}
