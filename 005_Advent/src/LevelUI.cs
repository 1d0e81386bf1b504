using UnityEngine;
using TMPro;

/// <summary>
/// Shows the current slope name, optionally with progress through it.
/// </summary>
public class LevelUI : MonoBehaviour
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
        // Display the name of the current level the game is on
        SkiGameState gameState = gameController.gameState; // Current game state
        int level = gameState.difficultyLevel; // Current difficulty level
        // difficultyLevel must be a valid index into difficultyLevels.
        DifficultyLevel curLevel = gameController.difficultyLevels[level]; // Current difficulty level object

        if (curLevel.showProgressPercentage)
        {
            // InverseLerp clamps to 0..1; with start 1000, max 3000 and score 2000 this gives 0.5,
            // shown as 50%.
            float progress = Mathf.InverseLerp(curLevel.startingScore, curLevel.maxScore, gameState.score); // The percentage through the current level
            text.text = string.Format("{0} Slope ({1:00}%)", curLevel.name, progress * 100); // Show the current level AND the progress through the level
        }
        else
        {
            text.text = curLevel.name + " Slope"; // Only show the current level
        }
    }
    #endregion
}
