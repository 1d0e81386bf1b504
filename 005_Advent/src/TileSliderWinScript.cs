/*
 * Fills the win screen with this game's moves and time and with the best records for the current
 * row count, saving any new record to PlayerPrefs under keys suffixed by that count.
 */
using TMPro;
using UnityEngine;

public class TileSliderWinScript : MonoBehaviour 
{
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI bestMovesText;
    public TextMeshProUGUI bestTimeText;
    public TextMeshProUGUI newMovesText;
    public TextMeshProUGUI newTimeText;

    public void SetWinScreen(int newMoves, float newTime)
    {
        int piecesPerRow = Controller.numberOfRows;

        // load time and moves to see if it's a record time
        float bestTime = PlayerPrefs.GetFloat("TileBestTime" + piecesPerRow);
        int bestMoves = PlayerPrefs.GetInt("TileBestMoves" + piecesPerRow);

        //Update records if needed
        if (newMoves < bestMoves || bestMoves == 0)
        {
            bestMoves = newMoves;
            PlayerPrefs.SetInt("TileBestMoves" + piecesPerRow, bestMoves);
        }
        if (newTime < bestTime || bestTime == 0)
        {
            bestTime = newTime;
            PlayerPrefs.SetFloat("TileBestTime" + piecesPerRow, bestTime);
        }

        bestMovesText.text = "Best Moves: " + bestMoves;
        newMovesText.text = "Moves: " + newMoves;

        int minutes = Mathf.FloorToInt(bestTime / 60F);
        // Example: 125.7 seconds gives minutes 2 and seconds 5, shown as 2:05.
        int seconds = Mathf.FloorToInt(bestTime % 60F);

        bestTimeText.text = string.Format("Best Time: {0:0}:{1:00}", minutes, seconds);

        minutes = Mathf.FloorToInt(newTime / 60F);
        seconds = Mathf.FloorToInt(newTime % 60F);

        newTimeText.text = string.Format("Time: {0:0}:{1:00}", minutes, seconds);
    }
}
