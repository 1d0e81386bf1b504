/*
 * Opens the configured card URL, adding the stored login token as a base64 query parameter when
 * one exists.
 */
using Advent.Core;
using UnityEngine;


public class OpenCAC :  MonoBehaviour, IAdventClickable, InteractiveObject
{
    public void Interact()
    {
        string CAC_URL = LoginConfig.CreateACardURL;
        string OauthToken = PlayerPrefs.GetString("OauthToken", "");
        
        if (!string.IsNullOrEmpty(OauthToken))
        {            
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString("OauthToken"));
            string encoded = System.Convert.ToBase64String(bytes);
            // Swapping + and / for - and _ keeps the encoded token from clashing with URL syntax.
            encoded = encoded.Replace('+', '-');
            encoded = encoded.Replace('/', '_');
            CAC_URL += "?r=" + encoded;
        }        
        Application.OpenURL(CAC_URL);
    }
}
