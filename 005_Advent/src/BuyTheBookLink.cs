/*
 * Opens the configured URL through Application.OpenURL when OpenLink is called.
 */
using UnityEngine;

public class BuyTheBookLink : MonoBehaviour
{
    public string URL;

    public void OpenLink()
    {
        Application.OpenURL(URL);
    }
}
