/*
 * Serializable shapes for error responses: a login error nested as error, and a flat activation
 * error carrying a status, a numeric code and descriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

[System.Serializable]
public class LoginErrorWrapper
{
	public LoginErrorData error;
}
[System.Serializable]
public class ActivateErrorWrapper
{
	public string status;
	public int code;
	public string error;
	public string error_desc;
}
