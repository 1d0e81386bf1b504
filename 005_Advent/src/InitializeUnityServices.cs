/*
 * Initializes Unity Services on Start using the inspector-set environment name, which defaults to
 * production; any exception is caught and logged as a generic message.
 */
using UnityEngine;

using Unity.Services.Core;
using Unity.Services.Core.Environments;


public class InitializeUnityServices : MonoBehaviour
{   
    public string environment = "production";

    async void Start()
    {
        try
        {
            Debug.Log("Initialize Unity Services");

            var options = new InitializationOptions()
            .SetEnvironmentName(environment);

            await UnityServices.InitializeAsync(options);

        }
        catch (System.Exception)
        {
            Debug.Log("An error occurred during services initialization.");
        }
    }
}
