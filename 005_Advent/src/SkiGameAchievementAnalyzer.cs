/*
 * Derives achievement states from persisted save data. Each predicate compares one field of
 * SkiGameSaveDataController.saveData against a fixed threshold, and GetNumberOfAchievements counts
 * how many of the seven are true. Nothing is cached, so every call reflects the current save data.
 */
using UnityEngine;

public static class SkiGameAchievementAnalyzer
{
    public static bool ScoreOver10000()
    {
        return SkiGameSaveDataController.saveData.highScore >= 10000;
    }

    public static bool CollectedSantaHat()
    {
        return SkiGameSaveDataController.saveData.collectedSantaHat;
    }

    public static bool PlayedThreeTimes()
    {
        return SkiGameSaveDataController.saveData.timesPlayed >= 3;
    }

    public static bool GotFivePresents()
    {
        return SkiGameSaveDataController.saveData.GetNumberOfUniquePresentsCollected() >= 5;
    }

    public static bool GotThreeHearts()
    {
        return SkiGameSaveDataController.saveData.totalHeartsCollected >= 3;
    }

    public static bool ScoreOver20000()
    {
        return SkiGameSaveDataController.saveData.highScore >= 20000;
    }

    public static bool GotAllPresents()
    {
        return SkiGameSaveDataController.saveData.GetNumberOfUniquePresentsCollected() >= 10;
    }

    /// <summary>
    /// Example: a high score of 15000, three plays, no hat, 2 presents and 0 hearts give 2. The
    /// 20000 score implies the 10000 one and all presents implies five, so the result ranges from 0
    /// to 7.
    /// </summary>
    public static int GetNumberOfAchievements()
    {
        int numberOfAchievements = 0;

        if (ScoreOver10000())
        {
            numberOfAchievements++;
        }

        if (CollectedSantaHat())
        {
            numberOfAchievements++;
        }

        if (PlayedThreeTimes())
        {
            numberOfAchievements++;
        }

        if (GotFivePresents())
        {
            numberOfAchievements++;
        }

        if (GotThreeHearts())
        {
            numberOfAchievements++;
        }

        if (ScoreOver20000())
        {
            numberOfAchievements++;
        }

        if (GotAllPresents())
        {
            numberOfAchievements++;
        }

        return numberOfAchievements;
    }
}
