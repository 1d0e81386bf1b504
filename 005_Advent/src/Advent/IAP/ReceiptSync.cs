/*
 * Posts a finished store purchase to the Janus service in two chained web requests from one
 * coroutine. PostPurchase checks for an OAuth token in PlayerPrefs. The coroutine then waits,
 * builds a form from the product's price, currency and parsed receipt, and posts it to the user's
 * purchases endpoint. On success the Location response header gives a line item id, which goes
 * with the transaction id to the gift-activations endpoint. For Google Play,
 * ParseProductForReceipt stores the signature in a field that the request body reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

namespace Advent.IAP
{
    public class ReceiptSync : MonoBehaviour
    {
        private JanusClient janusClient;
        /// <summary>
        /// Format strings whose {0} is replaced with the URL-escaped JANUSUserID from PlayerPrefs.
        /// </summary>
        public static string purchaseRequest = "/user/{0}/purchases";
        public static string giftActivationsRequest = "/user/{0}/gift-activations";
        private string clientId;
        private string AndroidOrderID;
        private string Appstore_signature;
        
        void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            janusClient = new JanusClient();
        }

        public void PostPurchase(Product product, string productNumber, string playfabItemId, bool isRestore = false)
        {
            // Without a token nothing is posted and nothing is queued; the purchase is only
            // logged.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("OauthToken")))
            {
                Debug.Log("[IAP] No OAUTH. Purchase not posted to Janus.");
                return;
            }
            Debug.Log("[IAP] Post purchase to Janus.");

            StartCoroutine(postPurchase(product, productNumber, playfabItemId, isRestore));
        }

        private IEnumerator postPurchase(Product product, string productNumber, string playfabItemId, bool isRestore = false)
        {
            // Wait 3 seconds to ensure the user's calendar is created and available for purchase calls.
            yield return new WaitForSeconds(3f);
            
            // ParseProductForReceipt runs while this dictionary is built and sets
            // Appstore_signature as a side effect, so the signature check must come after it. A
            // restore posts a price of "0.00".
            var getBody = new Dictionary<string, string>
            {
                {"oauth_token", PlayerPrefs.GetString("OauthToken") },
                {"price", isRestore ? "0.00" : product.metadata.localizedPrice.ToString()},
                {"currency", product.metadata.isoCurrencyCode},
                {"product_number", productNumber},
                {"appstore_receipt", ParseProductForReceipt(product)},
            };
            
            if (!string.IsNullOrEmpty(Appstore_signature))
            {
                Debug.Log("Appstore Signature found: " + Appstore_signature);
                getBody.Add("appstore_signature", Appstore_signature);
            }
            
            var url = string.Format(purchaseRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")));

            foreach (KeyValuePair<string, string> val in getBody)
            {
                Debug.Log(val.Key + " : " + (val.Key == "oauth_token" ? "[hidden]" : val.Value) + "\n");
            }
            
            var www = janusClient.makePost(url, getBody);
            Debug.LogWarning("Purchase Request: " +  www.url);
            yield return www.SendWebRequest();

            // A failed purchase post is only logged, and the gift activation request is not sent.
            if (www.isNetworkError || www.isHttpError)
            {
                onPostPurchaseError(www);
            }
            else
            {
                var transactionId = ParseProductForTransactionId(product);
                var lineItemId = ParseLocationForLineItemId(www.GetResponseHeader("location"));

                // Yielding the nested enumerator runs the gift activation inside this coroutine,
                // so it starts only after the purchase post succeeded.
                yield return postGiftActivations(lineItemId, transactionId, playfabItemId);
            }
        }

        private string ParseProductForTransactionId(Product product)
        {
            return product.transactionID;
        }

        private string ParseProductForReceipt(Product product)
        {
            Debug.Log("[Receipt Sync] Product Receipt:\n" + product.receipt);
            
            var receipt = JsonUtility.FromJson<Receipt>(product.receipt);
            if (receipt != null && !String.IsNullOrEmpty(receipt.Payload))
            {
                // Apple and unknown stores send the payload unchanged. For Google Play the payload
                // is itself JSON: its signature is kept for the request body, the inner orderId is
                // stored, and only the inner json string is returned.
                if (receipt.Store == "AppleAppStore")
                {
                    return receipt.Payload;
                }
                else if (receipt.Store == "GooglePlay")
                {
                    GooglePayload gPayload = JsonUtility.FromJson<GooglePayload>(receipt.Payload);
                    Appstore_signature = gPayload.signature;
                    GoogleReceipt gReceipt = JsonUtility.FromJson<GoogleReceipt>(gPayload.json);
                    AndroidOrderID = gReceipt.orderId;
                    return gPayload.json;
                }
                else
                {
                    return receipt.Payload;
                }
            }
            // Reached when the receipt parses to null or has an empty Payload; the request then
            // carries an empty receipt.
            Debug.LogWarning("Could not find payload in receipt.");
            return string.Empty;
        }

        private string ParseLocationForLineItemId(string url)
        {
            // Takes the text after the first '?', e.g. "/p?line_item_id=42&x=1" gives
            // "line_item_id=42&x=1" and then "42". With no '?', IndexOf gives -1, so the whole
            // string is read as the query; a null header gives an empty query.
            var query = url?.Substring(url.IndexOf('?') + 1) ?? string.Empty;
            // Pairs without '=' are dropped, the value is only the text between the first and
            // second '=', and a repeated key makes ToDictionary throw.
            var m_dictionary = query.Split('&').Select(q => q.Split('=')).Where(p => p.Length > 1).ToDictionary(k => k[0], v => v[1]);

            if (m_dictionary.ContainsKey("line_item_id"))
            {
                return m_dictionary["line_item_id"];
            }

            Debug.LogWarning("Could not find line_item_id");
            return string.Empty;
        }

        private void onPostPurchaseError(UnityWebRequest www)
        {
            Debug.LogError("onPostPurchaseError | " + www.error);
        }

        private IEnumerator postGiftActivations(string lineItemId, string transactionId, string playfabItemId)
        {
            // The token is checked again because it is read from PlayerPrefs seconds after
            // PostPurchase checked it.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("OauthToken")))
            {
                yield break;
            }
            
            var getBody = new Dictionary<string, string>
            {
                {"oauth_token", PlayerPrefs.GetString("OauthToken") },
                {"activation_key", transactionId},
                {"line_item_id", lineItemId},
                {"playfab_item_id", playfabItemId },
            };
            
            var url = string.Format(giftActivationsRequest, UnityWebRequest.EscapeURL(PlayerPrefs.GetString("JANUSUserID")));
            var www = janusClient.makePost(url, getBody);
            Debug.LogWarning("Gift Activations Request: " + www.url);
                
            foreach (KeyValuePair<string, string> val in getBody)
            {
                Debug.Log(val.Key + " : " + (val.Key == "oauth_token" ? "[hidden]" : val.Value) + "\n");
            }
                
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                onPostGiftActivationsError(www);
            }
            else
            {
                onPostGiftActivationsSuccess(www);
            }
        }

        private void onPostGiftActivationsSuccess(UnityWebRequest www)
        {
            Debug.Log($"[Receipt Sync] onPostGiftActivationsSuccess | {www.responseCode}");
        }
        
        private void onPostGiftActivationsError(UnityWebRequest www)
        {
            Debug.LogError($"[Receipt Sync] onPostGiftActivationsError | {www.responseCode} | {www.error}");
        }
    }
    
    /// <summary>
    /// JsonUtility matches field names to JSON keys exactly, so these fields must keep the casing
    /// of the receipt JSON.
    /// </summary>
    [Serializable]
    public class Receipt
    {
        public string Payload;
        public string Store;
        public string TransactionID;
    }
    
    [Serializable]
    public class GooglePayload
    {
        public string json;
        public string signature;
    }
    
    [Serializable]
    public class GoogleReceipt
    {
        public string orderId;
    }
}
