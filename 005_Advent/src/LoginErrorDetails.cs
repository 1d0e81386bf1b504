using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

/// <summary>
/// JSON details block under the error data.
/// </summary>
[System.Serializable]
public class LoginErrorDetails //Nests under LoginErrorData
{
    public string email; //This will say if email was incorrect
}
