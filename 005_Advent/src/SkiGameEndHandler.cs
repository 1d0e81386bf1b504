/*
 * Shows the end-of-game result: it compares the controller's score with the stored best, saves and
 * displays both, opens the result popup, dispatches the victory event, plays an optional sound and
 * changes the level scroll speed over a set duration.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using Advent.Core;
using UnityEngine.Events;

public class SkiGameEndHandler : MonoBehaviour
{
    // if the game end is not supported by the default Advent implementations, it should be done here

    public GameObject gameResultPopup;
    public TMP_Text scoreText;
    public TMP_Text highScoreText;

    public string highScoreKey = "HELICOPTER_HIGHSCORE_KEY";

    public AudioClip victorySound;

    public float exitGameScrollSpeed;
    public float stopScrollingDuration = 5;

    public void EndGame()
    {
        int score = SkiGameController.instance.gameState.score;
        // With no stored value the default is -1, so even a first score of 0 is saved as the new
        // best.
        int highScore = PlayerPrefs.GetInt(highScoreKey, -1);

        if (score > highScore)
        {
            PlayerPrefs.SetInt(highScoreKey, score);
            highScore = score;
        }

        scoreText.text = string.Format("Score: {0}", score);
        highScoreText.text = string.Format("High Score: {0}", highScore);

        gameResultPopup.SetActive(true);

        EventManager.instance.DispatchEvent("VictoryAnimationTriggered", new VictoryAnimationArgs());

        if(victorySound)
        {
            SFXPlayer.instance.PlayOneShot(victorySound);
        }

        SkiGameController.instance.ChangeScrollSpeedMultiplier(exitGameScrollSpeed, stopScrollingDuration);
    }

}
