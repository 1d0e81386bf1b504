/*
 * Fetches a JSON document from a configured URL and parses it into ExternalDataObject. A
 * maxResetYear other than -1 is passed to DateModel.UpdateCurrentAdventYear. On every path,
 * including an empty URL, a failed request or unparsable text, it dispatches EXTERNAL_DATA_LOADED
 * with an ExternalDataLoadedEvent and then calls LoaderManager.onUpdateComplete(isAsync).
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Advent.Core
{
    [Serializable]
    public class ExternalDataObject
    {
        /// <summary>
        /// -1 means no reset year; JsonUtility keeps this value when the field is absent from the
        /// JSON.
        /// </summary>
        public int maxResetYear = -1;
    }

    public class ExternalDataLoader : MonoBehaviour
    {

        [SerializeField]
        public string externalProductDataURL = "";

        /// <summary>
        /// Shared result of the last parse. A failed request does not assign it, so the event then
        /// carries whatever it held before, with succeeded false.
        /// </summary>
        public static ExternalDataObject ExternalData;

        public const string EXTERNAL_DATA_LOADED = "ExternalDataLoaded";

        public void GetExternalData(bool isAsync = false)
        {
            StartCoroutine(GetExternalDataJSON(isAsync));
        }

        IEnumerator GetExternalDataJSON(bool isAsync = false)
        {
			if (string.IsNullOrEmpty(externalProductDataURL))
			{
                EventManager.instance.DispatchEvent(ExternalDataLoader.EXTERNAL_DATA_LOADED,
                        new ExternalDataLoadedEvent(false, null));
                LoaderManager.instance.onUpdateComplete(isAsync);
            }
			else
			{
                bool success = false;

                using (UnityWebRequest request = UnityWebRequest.Get(externalProductDataURL))
                {
                    yield return request.SendWebRequest();

                    // Only a successful request reaches the JSON parse.
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        try
                        {
                            ExternalData = JsonUtility.FromJson<ExternalDataObject>(request.downloadHandler.text);
                        }
                        catch (ArgumentException)
                        {
                            // A parse error clears the data, so success stays false and no year is
                            // applied.
                            ExternalData = null;
                        }
                        if (ExternalData != null)
                        {
                            success = true;

                            if (ExternalData.maxResetYear != -1)
                            {
                                DateModel.instance.UpdateCurrentAdventYear(ExternalData.maxResetYear);
                            }
                        }
                    }
                    
                    EventManager.instance.DispatchEvent(ExternalDataLoader.EXTERNAL_DATA_LOADED,
                        new ExternalDataLoadedEvent(success, ExternalData));
                    LoaderManager.instance.onUpdateComplete(isAsync);
                }
			}            
        }

    }
    public class ExternalDataLoadedEvent
    {
        public bool succeeded;
        public ExternalDataObject externalData;

        public ExternalDataLoadedEvent(bool succeeded, ExternalDataObject externalData)
        {
            this.succeeded = succeeded;
            this.externalData = externalData;
        }
    }
}
