using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

/// <summary>
/// Attach this script on a GameObject located in the main game scene.
/// This script tracks the game's SceneExit event.
/// This will also track application quit (termination).
/// </summary>
public class SceneAnalytics : MonoBehaviour
{
    private float timeSpentInScene = 0;
    private const float triggerSceneEndDuration = 3f;

    // Start is called before the first frame update
    void Start()
    {
        EventManager.instance.AddEventListener("onPrenavigation", OnSceneExit);
    }

    // Update is called once per frame
    void Update()
    {
        timeSpentInScene += Time.deltaTime;
    }

    /// <summary>
    /// Sends only after more than 3 s in the scene. The timer always resets, so short visits are
    /// dropped.
    /// </summary>
    private void OnSceneExit(object e = null)
    {
        if (timeSpentInScene > triggerSceneEndDuration)
        {
            var sceneName = SceneManager.GetActiveScene().name;

            var eventParams = new Dictionary<string, object>()
            {
                { "sceneName", sceneName},
                { "timeSpentInScene", timeSpentInScene }
            };

            EventManager.instance.DispatchEvent("SceneExit", eventParams);
        }

        timeSpentInScene = 0;
    }

    private void OnApplicationQuit()
    {
        // Quitting counts as leaving the scene, so the final stay is reported too.
        OnSceneExit();
    }

    [ContextMenu("Debug Send Scene Exit Event")]
    public void DebugSendSceneExitEvent()
    {
        OnSceneExit();
    }
}
