/*
 * Holds the claims of a decoded JSON Web Token (issuer, subject, audience, expiry and issue times,
 * nonce and email) as serializable fields.
 */
using System;
using UnityEngine;
using AppleAuth;
using Newtonsoft.Json;
using UnityEngine.Networking;

[Serializable]
public class AppleIdTokenPayload
{
	public string iss;
	public string sub;             
	public string aud;             
	public long exp;               
	public long iat;               
	public string nonce;           
	public string email;      
	public bool email_verified; 
}
