/*
 * Builds UnityWebRequests against LoginConfig.Domain, reading it and LoginConfig.clientID each
 * time a URL is made. makeGet and makePost send relative paths through makeFullUrl, which appends
 * client_id and any query string. makePost also packs its parameters into a WWWForm body.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Linq;
using System.Net;



public class JanusClient
{
    public JanusClient()
    {
    }

    private string domain
    {
        get
        {
            return LoginConfig.Domain;
        }
    }

    private string clientId
    {
        get
        {
            return LoginConfig.clientID;
        }
    }

    public UnityWebRequest makeGet(string uri, Dictionary<string, string> qsParams = null)
    {
        string fullUrl = makeFullUrl(uri, qsParams);
        return UnityWebRequest.Get(fullUrl);
    }

    public UnityWebRequest makePost(string uri, Dictionary<string, string> postParams, Dictionary<string, byte[]> fileParams = null)
    {
        string fullUrl = makeFullUrl(uri);
        WWWForm body = makePostBody(postParams, fileParams);
        return UnityWebRequest.Post(fullUrl, body);
    }

    public WWWForm makePostBody(Dictionary<string, string> requestParams, Dictionary<string, byte[]> fileParams = null)
    {
        WWWForm body = new WWWForm();
        // requestParams must not be null, since foreach over a null dictionary throws.
        foreach (KeyValuePair<string, string> param in requestParams)
        {
            body.AddField(param.Key, param.Value);
        }

        if (fileParams != null)
        {
            foreach (KeyValuePair<string, byte[]> fileParam in fileParams)
            {
                body.AddBinaryData(fileParam.Key, fileParam.Value);
            }
        }
        return body;
    }

    public string makeFullUrl(string uri, Dictionary<string, string> qsParams = null)
    {
        // Absolute and protocol-relative URLs are returned as they are, and any qsParams are
        // dropped for them.
        if (uri.StartsWith("http") || uri.StartsWith("//"))
        {
            return uri;
        }

        string queryString = makeQueryString(qsParams);

        // With no qsParams, "/digital-gift/activate" becomes domain +
        // "/digital-gift/activate?client_id=" + id + "&".
        return domain + uri + "?client_id=" + clientId + "&" + queryString;
    }

    public string makeQueryString(Dictionary<string, string> qsParams = null)
    {
        if (qsParams == null)
        {
            return "";
        }

        //urlencode each of the provided fields
        List<string> paramParts = new List<string>();
        foreach (KeyValuePair<string, string> param in qsParams)
        {
            // Only values are encoded: WebUtility.UrlEncode turns "a b" into "a+b", and keys pass
            // through unchanged.
            string encodedValue = WebUtility.UrlEncode(param.Value);
            paramParts.Add(param.Key + "=" + encodedValue);
        }

        return String.Join("&", paramParts);
    }

}
