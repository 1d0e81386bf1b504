/*
 * Login page whose overridden submit handler has an empty body, so submitting triggers nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

public class HavingTroublePage : LoginPage {

    protected override void OnSubmitClicked() 
    {
        
    }
}
