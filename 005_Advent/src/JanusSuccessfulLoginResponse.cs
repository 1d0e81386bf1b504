/*
 * Serializable holder for the fields of a successful login response, shaped for Unity JSON
 * deserialization.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

[System.Serializable]
public class JanusSuccessfulLoginResponse
{
	public string status;
	public string access_token;
	public string custom_id;
	public string playfab_id;
}
