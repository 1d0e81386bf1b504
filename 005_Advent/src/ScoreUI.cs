using UnityEngine;
using TMPro;

/// <summary>
/// Shows the current score every frame.
/// </summary>
public class ScoreUI : MonoBehaviour
{
    #region Variables
    SkiGameController gameController;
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
        // Display the current score
        text.text = gameController.gameState.score.ToString();
    }
    #endregion
}
