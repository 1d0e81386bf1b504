/*
 * Shows the saved high score and the award checkmarks each time the object is enabled. It reads
 * both from SkiGameSaveDataController.saveData and SkiGameAchievementAnalyzer. The modal can be
 * opened plainly or through showModalFromWinModal. That second path sets a flag so the back button
 * reopens the win modal before this one hides. hideModal clears the flag, so a later plain open
 * does not lead back to the win modal.
 */
using Advent.Core;
using TMPro;
using UnityEngine;

/// <summary>
/// Displays achieved awards when the user exits a SkiGame session.
/// </summary>
public class AwardModal : BasicModal
{
    public TMP_Text highScoreLine;

    /// <summary>
    /// The award checkmarks to toggle on/off. There must be at least seven checks, one per award in a fixed order.
    /// </summary>
    public GameObject[] awardChecks;

    private bool wasOpenedFromWinModal = false;

    public void showModalFromWinModal()
    {
        base.showModal();
        wasOpenedFromWinModal = true;
    }

    public override void hideModal()
    {
        base.hideModal();

        wasOpenedFromWinModal = false;
    }

    public void backButtonClicked()
    {
        if (wasOpenedFromWinModal)
        {
            // Passing true includes inactive objects, so the win modal is found even while it is
            // hidden.
            SkiGameWinModal winModal = FindObjectOfType<SkiGameWinModal>(true);

            if (winModal)
                winModal.showModalImmediate();
        }

        // Runs after the win modal is reopened; hideModal also resets wasOpenedFromWinModal.
        hideModal();
    }

    public void OnEnable()
    {
        GameAchievementData data = SkiGameSaveDataController.saveData;

        this.highScoreLine.text = string.Format("High Score: {0}", data.highScore);

        // Every check is cleared first, so with fewer than seven entries all checks stay hidden
        // instead of the fixed indices below going out of range.
        foreach (var obj in awardChecks)
        {
            obj.SetActive(false);
        }

        if (this.awardChecks.Length < 7)
            return;

        this.awardChecks[0].SetActive(SkiGameAchievementAnalyzer.ScoreOver10000());
        this.awardChecks[1].SetActive(SkiGameAchievementAnalyzer.CollectedSantaHat());
        this.awardChecks[2].SetActive(SkiGameAchievementAnalyzer.PlayedThreeTimes());
        this.awardChecks[3].SetActive(SkiGameAchievementAnalyzer.GotFivePresents());
        this.awardChecks[4].SetActive(SkiGameAchievementAnalyzer.GotThreeHearts());
        this.awardChecks[5].SetActive(SkiGameAchievementAnalyzer.ScoreOver20000());
        this.awardChecks[6].SetActive(SkiGameAchievementAnalyzer.GotAllPresents());
    }
}
