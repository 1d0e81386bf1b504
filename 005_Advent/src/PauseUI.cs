using UnityEngine;
using TMPro;

/// <summary>
/// Shows the pause indicator while the game is paused.
/// </summary>
public class PauseUI : MonoBehaviour
{
    #region Variables
    public GameObject pauseIndicator;
    SkiGameController gameController;
    /// <summary>
    /// Fetched but not used here.
    /// </summary>
    TMP_Text text;
    #endregion

    #region Unity Lifecycle Methods
    // Awake is called on object instantiation
    void Awake()
    {
        gameController = FindObjectOfType<SkiGameController>();
        text = GetComponent<TMP_Text>();
    }

    // Update is called every frame
    void Update()
    {
        // Update the pause indicator
        pauseIndicator.SetActive(gameController.isPaused);
    }
    #endregion
}
