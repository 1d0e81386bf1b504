using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

/// <summary>
/// JSON error body for a failed sign-in.
/// </summary>
[System.Serializable]
public class LoginErrorData //Nests under LoginErrorWrapper
{
	public string message; //This will be the error message for incorrect username or password
	public string type; //This will say "invalid_credentials_error"
	public LoginErrorDetails details; //This will say whether incorrect username or password
}
