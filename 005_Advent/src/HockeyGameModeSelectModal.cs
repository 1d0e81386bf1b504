/*
 * Remembers which mode toggle was picked, arcade by default, and starts that mode on the
 * controller when Play is pressed.
 */
using UnityEngine;

public class HockeyGameModeSelectModal : MonoBehaviour
{
    [SerializeField] HockeyShootoutGameController gameController;
    public bool playArcade = true;

    public void OnShootoutToggleSelected()
    {
        playArcade = true;
    }

    public void OnTimeTrialToggleSelected()
    {
        playArcade = false;
    }

    public void OnPlayGameClicked()
    {
        if (playArcade)
        {
            gameController.StartArcadeGame();
        }
        else
        {
            gameController.StartTimeTrialGame();
        }
    }
}
