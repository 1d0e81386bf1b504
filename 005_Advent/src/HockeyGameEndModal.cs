/*
 * Fills in and shows the end-of-game panel for either mode. It reads goals from the game
 * controller and, for time trial, the stored high score from PlayerPrefs. Both show methods also
 * dispatch VictoryAnimationTriggered before filling the text.
 */
using Advent.Core;
using TMPro;
using UnityEngine;
using static Advent.Core.EventManager;

public class HockeyGameEndModal : MonoBehaviour
{
    [SerializeField] HockeyShootoutGameController gameController;

    public GameObject modal;

    public TMP_Text titleText;
    public TMP_Text tryAgainText;
    public TMP_Text gameSummaryText;
    public TMP_Text scoreText;

    /// <summary>
    /// ContextMenu exposes this method in the component's inspector menu.
    /// </summary>
    [ContextMenu("Show Arcade Game End Modal")]
    public void ShowArcadeGameEndModal()
    {
        modal.SetActive(true);
        titleText.SetText("Great shooting!");
        EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationArgs());

        int goalsMade = gameController.goalsMade;

        // Zero goals replaces the default title with Nice try!
        if(goalsMade == 0)
        {
            titleText.SetText("Nice try!");
        }

        gameSummaryText.SetText($"You scored {goalsMade} out of {gameController.arcadeMaxShots}!");
        tryAgainText.gameObject.SetActive(true);
        scoreText.gameObject.SetActive(false);
    }

    [ContextMenu("Show Time Trial Game End Modal")]
    public void ShowTimeTrialGameEndModal()
    {
        modal.SetActive(true);
        titleText.SetText("Nice job!");
        EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationArgs());

        int goalsMade = gameController.goalsMade;
        // When reached through the controller's OnGameFinished, a new best has already been saved,
        // so this value includes the game just played.
        int highScore = PlayerPrefs.GetInt(HockeyShootoutGameController.HockeyTimeTrialHighscoreKey, 0);

        if (goalsMade == 0)
        {
            titleText.SetText("Nice try!");
        }

        gameSummaryText.SetText($"You scored {goalsMade} goals in 30 seconds!");
        tryAgainText.gameObject.SetActive(false);
        scoreText.gameObject.SetActive(true);

        scoreText.SetText($"Score: {goalsMade} \nHigh Score: {highScore}");
    }

    public void CloseModal()
    {
        modal.SetActive(false);
    }
}
