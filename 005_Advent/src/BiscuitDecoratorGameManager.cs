/*
 * Runs the biscuit decorating levels and grades the results. StartGame loads a level's target
 * biscuit from its JSON asset, prepares the builder and UI, and resets the timer. FinishGame saves
 * the player's biscuit to a file and asks the share component for an image, passing
 * CompleteGameOver as the callback. That callback reads the saved biscuit back, grades it against
 * the target, plays a sound, shows the completion modal and keeps the best grade per level in
 * PlayerPrefs. The stored grades also drive level unlocking and the star baker check, which needs
 * a blue ribbon on every level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

public class BiscuitDecoratorGameManager : MonoBehaviour
{
    [SerializeField] private BiscuitDecoratorBuilderManager builderManager;
    [SerializeField] private BiscuitDecoratorUIManager uiManager;
    public BiscuitDecoratorSFXManager sfxManager;
    public BiscuitDecoratorGameInfo gameInfo;
    public BiscuitDecoratorBuildShare builderShare;
    public BiscuitDecoratorTimer timer;
    public string BISCUIT_GRADE_KEY_PREFIX = "BiscuitDecoratorGrade_";
    public string LEVELS_UNLOCKED_KEY = "BiscuitDecorator_LevelsUnlocked";
    public static string MOVE_MADE_EVENT = "MoveMade";
    public string STAR_BAKER_SEEN_KEY = "StarBiscuitSeen";
    
    /// <summary>
    /// Number of playable levels, loaded in Start and raised by one the first time any level gets a
    /// stored grade.
    /// </summary>
    [HideInInspector] public int currentlyUnlockedLevels;
    
    private BiscuitDecoratorDataObject currentLevelTargetData;
    private int currentLevel;
    /// <summary>
    /// Set by Hint and cleared on each StartGame; any hint rules out the blue ribbon for that
    /// attempt.
    /// </summary>
    private bool usedHint;

    private void Start()
    {
        builderManager.userBiscuitsPath = gameInfo.userBiscuitsPath;
        // If no unlock count was ever saved, the default comes from
        // gameInfo.initiallyUnlockedLevels.
        currentlyUnlockedLevels = PlayerPrefs.GetInt(LEVELS_UNLOCKED_KEY, gameInfo.initiallyUnlockedLevels);
    }

    public void StartGame(int gameLevel)
    {
        // currentLevel is set before the null check, so a level with no readable target still
        // becomes current, though the builder and UI stay as they were.
        currentLevel = gameLevel;
        currentLevelTargetData = GetTargetBiscuitDataObject(gameInfo.gameLevels[gameLevel]);
        if (currentLevelTargetData == null)
        {
            return;
        }
        usedHint = false;

        builderManager.SetupBiscuitBuilder(currentLevelTargetData.biscuitVersion, gameLevel);
        uiManager.UpdateBuilderTrays();
        uiManager.ViewBuilderUI(true);
        uiManager.ViewLevelSelectScreen(false);
        timer.ResetTimer();
    }

    public void FinishGame()
    {
        // The timer is paused first so the time read during grading is the finishing time.
        timer.PauseTimer();
        builderManager.SaveToFile();
        // Grading happens only when the share component calls CompleteGameOver with the texture.
        builderShare.GenerateImageFromBuilderData(
            GetUserLevelBiscuitDataObject(), 
            CompleteGameOver);
        timer.Dispose();
    }

    private void LogWinAnalytics(int stars)
    {
    }
    
    private void CompleteGameOver(Texture2D texture)
    {
        BiscuitGradeReport result = GradeBiscuit(GetUserLevelBiscuitDataObject(), currentLevelTargetData);
        if (result.stars == 3)
        {
            sfxManager.PlayWinGameSFX();
        }
        else
        {
            sfxManager.PlayLoseGameSFX();
        }
        ShowGameCompletionModal(texture, result);
        UpdatePlayerGameData(result);
        LogWinAnalytics(result.stars);
    }

    private void UpdatePlayerGameData(BiscuitGradeReport gradeReport)
    {
        string key = BISCUIT_GRADE_KEY_PREFIX + currentLevel;
        string json = JsonUtility.ToJson(gradeReport);
        // An empty string means this level has never been graded.
        string currentPlayerData = PlayerPrefs.GetString(key, "");
        if (currentPlayerData == "")
        {
            // A first completion unlocks one more level, unless the count already equals the
            // number of levels.
            if (currentlyUnlockedLevels != gameInfo.gameLevels.Length)
            {
                currentlyUnlockedLevels++;
                PlayerPrefs.SetInt(LEVELS_UNLOCKED_KEY, currentlyUnlockedLevels);
            }
            PlayerPrefs.SetString(key, json);
        }
        else
        {
            // A new report replaces the stored one when it has more stars, or the same stars and
            // gains the ribbon, or the same stars and ribbon state with a lower time. Example:
            // stored 2 stars, no ribbon, time 40; a new 2 stars, no ribbon, time 35 replaces it.
            BiscuitGradeReport currentGradeReport = JsonUtility.FromJson<BiscuitGradeReport>(currentPlayerData);
            if (gradeReport.stars > currentGradeReport.stars)
            {
                PlayerPrefs.SetString(key, json);
            }
            else if (gradeReport.stars == currentGradeReport.stars)
            {
                if (gradeReport.blueRibbonAwarded && !currentGradeReport.blueRibbonAwarded)
                {
                    PlayerPrefs.SetString(key, json);
                }
                else if(gradeReport.blueRibbonAwarded == currentGradeReport.blueRibbonAwarded)
                {
                    if (gradeReport.time < currentGradeReport.time)
                    {
                        PlayerPrefs.SetString(key, json);
                    }
                }
            }
        }
    }
    
    private void ShowGameCompletionModal(Texture2D texture, BiscuitGradeReport gradeReport)
    {
        BiscuitDecoratorGameCompletionModal modal = 
            uiManager.ViewGameCompletionModal(currentLevel, gradeReport, texture, gameInfo.gameLevelImages[currentLevel]);
        // The modal's play-again event restarts the current level through PlayAgain.
        modal.onPlayAgain.AddListener(PlayAgain);
    }

    public void Hint()
    {
        usedHint = true;
        uiManager.ShowHint(gameInfo.gameLevelImages[currentLevel]);
    }
    
    public void PlayAgain()
    {
        StartGame(currentLevel);
    }

    public void NextLevel()
    {
        // The bound keeps currentLevel at or below the last index.
        if (currentLevel < gameInfo.gameLevels.Length - 1)
        {
            currentLevel++;
        }
        StartGame(currentLevel);
    }
    
    # region Grading

    public BiscuitGradeReport GradeBiscuit(BiscuitDecoratorDataObject userBiscuit, BiscuitDecoratorDataObject targetBiscuit)
    {
        float score = 0;
        // Maximum score: three toggles plus, for each target sprinkle, the points for being close
        // and for matching type. With pointsPerToggle 1, both sprinkle values 1 and four target
        // sprinkles, pointCount is 3 + 4 * 2 = 11.
        float pointCount = 3 * gameInfo.pointsPerToggle + 
                           (targetBiscuit.placeables.Length) * 
                           (gameInfo.pointsPerCloseSprinkle + gameInfo.pointsPerCorrectSprinkleType);
        
        BiscuitGradeReport report = new BiscuitGradeReport();
        if (CheckToggle(userBiscuit, targetBiscuit, "Frosting"))
        {
            report.chefSayings.Add(gameInfo.PERFECT_FROSTING);
            score += gameInfo.pointsPerToggle;
        }
        else
        {
            report.chefSayings.Add(gameInfo.INCORRECT_FROSTING);
        }
        if (CheckToggle(userBiscuit, targetBiscuit, "Icing"))
        {
            report.chefSayings.Add(gameInfo.PERFECT_ICING);
            score += gameInfo.pointsPerToggle;
        }
        else
        {
            report.chefSayings.Add(gameInfo.INCORRECT_ICING);
        }
        if (CheckToggle(userBiscuit, targetBiscuit, "IcingOutline"))
        {
            score += gameInfo.pointsPerToggle;
        }
        else
        {
            // The outline saying is only added when the player has no outline toggle at all, not
            // when it holds the wrong item.
            if (GetToggleFromDataObject(userBiscuit.toggles, "IcingOutline") == null)
            {
                report.chefSayings.Add(gameInfo.FORGOT_ICING_OUTLINE);
            }
        }

        // Sprinkles can only count as perfect when the counts are equal and nonzero; a type
        // mismatch below clears the flag. A user sprinkle near no target leaves it unchanged.
        bool isSprinklesPerfect = false;
        if (userBiscuit.placeables.Length > targetBiscuit.placeables.Length)
        {
            report.chefSayings.Add(gameInfo.MORE_SPRINKLES);
        }
        else if (userBiscuit.placeables.Length < targetBiscuit.placeables.Length)
        {
            if (userBiscuit.placeables.Length == 0)
            {
                report.chefSayings.Add(gameInfo.NO_SPRINKLES);
            }
            else
            {
                report.chefSayings.Add(gameInfo.LESS_SPRINKLES);
            }
        }
        else
        {
            if (targetBiscuit.placeables.Length != 0)
            {
                isSprinklesPerfect = true;
            }
        }
        // Uses the absolute count difference, so extra and missing sprinkles are weighted the same
        // way.
        score += Math.Abs(targetBiscuit.placeables.Length - userBiscuit.placeables.Length) 
                 * gameInfo.pointsPerMissingSprinkle;

        List<BuilderPlaceable> userPlaceables = userBiscuit.placeables.ToList();
        List<BuilderPlaceable> targetPlaceables = targetBiscuit.placeables.ToList();

        Vector2 userVector = Vector2.zero;
        Vector2 targetVector = Vector2.zero;
        
        for (int i = 0; i < userPlaceables.Count; i++)
        {
            userVector.x = userPlaceables[i].XPosition;
            userVector.y = userPlaceables[i].YPosition;
            // Matching is greedy in list order. Example: with minPlaceableDistance 1, a user
            // sprinkle at (0,0) and targets at (0.5,0) then (0.2,0) takes the first target, though
            // the second is nearer.
            for (int j = 0; j < targetPlaceables.Count; j++)
            {
                targetVector.x = targetPlaceables[j].XPosition;
                targetVector.y = targetPlaceables[j].YPosition;
                // Each target sprinkle is matched at most once, as it is removed, and each user
                // sprinkle matches only the first target within range.
                if (Vector2.Distance(userVector, targetVector) <= gameInfo.minPlaceableDistance)
                {
                    score += gameInfo.pointsPerCloseSprinkle;
                    if (userPlaceables[i].PrefabName == targetPlaceables[j].PrefabName)
                    {
                        score += gameInfo.pointsPerCorrectSprinkleType;
                    }
                    else
                    {
                        isSprinklesPerfect = false;
                    }
                    targetPlaceables.RemoveAt(j);
                    break;
                }
            }
        }

        if (isSprinklesPerfect)
        {
            report.chefSayings.Add(gameInfo.PERFECT_SPRINKLES);
        }

        if (!usedHint)
        {
            report.chefSayings.Add(gameInfo.NO_HINT_USED);
        }
        
        // Example: a score of 9 out of 11 gives about 0.82, which the gameInfo thresholds then map
        // to 0 to 3 stars.
        float percentCalculation = score / pointCount;

        if (percentCalculation < gameInfo.minPointForOneStar)
        {
            report.stars = 0;
        }
        else if (percentCalculation < gameInfo.minPointForTwoStar)
        {
            report.stars = 1;
        }
        else if (percentCalculation < gameInfo.minPointForThreeStar)
        {
            report.stars = 2;
        }
        else
        {
            report.stars = 3;
        }

        // A ribbon needs the full score exactly, three stars and no hint.
        if (report.stars == 3 && !usedHint && percentCalculation == 1)
        {
            report.blueRibbonAwarded = true;
        }

        // Clearing here leaves the time line as the only entry in the returned list, which is then
        // shuffled.
        report.chefSayings.Clear();
        report.time = timer.CurrentTime; 
        report.chefSayings.Add(gameInfo.TIME_SAYING + " " + timer.CurrentTimeText);
        HelperList.ShuffleList(report.chefSayings);
        
        return report;
    }

    private bool CheckToggle(
        BiscuitDecoratorDataObject userData, 
        BiscuitDecoratorDataObject targetData, 
        string category)
    {
        // Toggles are equal when both are absent from a category, or both are present and hold the
        // same item.
        bool isEqual = false;
        BuilderToggle userMatching = GetToggleFromDataObject(userData.toggles, category);
        BuilderToggle targetMatching = GetToggleFromDataObject(targetData.toggles, category);
        if (userMatching != null)
        {
            if (targetMatching == null || targetMatching.item != userMatching.item)
            {
                isEqual = false;
            }
            else
            {
                isEqual = true;
            }
        }
        else
        {
            if (targetMatching == null)
            {
                isEqual = true;
            }
            else
            {
                isEqual = false;
            }
        }

        return isEqual;
    }

    private BuilderToggle GetToggleFromDataObject(BuilderToggle[] toggles, string category)
    {
        // The category match ignores case, and the first matching toggle wins.
        return Array.Find(toggles, element =>
        {
            return element.category.ToUpper() == category.ToUpper();
        });
    }

    # endregion
    
    public bool CheckStarBakerStatus()
    {
        // Once the seen key exists, the status is never reported again.
        if (PlayerPrefs.HasKey(STAR_BAKER_SEEN_KEY))
        {
            return false;
        }
        // Checks levels from last to first and stops at the first one with no stored grade or no
        // ribbon.
        for (int i = gameInfo.gameLevels.Length - 1; i >= 0; i--)
        {
            string key = BISCUIT_GRADE_KEY_PREFIX + i;
            string currentPlayerData = PlayerPrefs.GetString(key, "");
            if (currentPlayerData == "")
            {
                return false;
            }
            else
            {
                BiscuitGradeReport currentGradeReport = JsonUtility.FromJson<BiscuitGradeReport>(currentPlayerData);
                if (!currentGradeReport.blueRibbonAwarded)
                {
                    return false;
                }
            }
        }
        return true;
    }
    
    private BiscuitDecoratorDataObject GetUserLevelBiscuitDataObject()
    {
        // Reads back the file the builder wrote in SaveToFile; returns null when it does not
        // exist.
        string jsonPath = builderManager.GetCurrentBuilderJsonFilename();
        if (!File.Exists(jsonPath))
        {
            return null;
        }
        
        string jsonContents = File.ReadAllText(jsonPath);
        if (jsonContents == null)
        {
            return null;
        }

        BiscuitDecoratorDataObject data = JsonUtility.FromJson<BiscuitDecoratorDataObject>(jsonContents);
        return data;
    }
    
    public BiscuitDecoratorDataObject GetTargetBiscuitDataObject(TextAsset jsonFile)
    {
        // Unity's bool conversion treats a missing or destroyed TextAsset as false.
        if (!jsonFile)
        {
            return null;
        }
        
        string jsonContents = jsonFile.text;
        if (jsonContents == null)
        {
            return null;
        }

        BiscuitDecoratorDataObject data = JsonUtility.FromJson<BiscuitDecoratorDataObject>(jsonContents);
        return data;
    }

    public BiscuitGradeReport GetLevelGradeReport(int level)
    {
        // Uses the same key scheme as UpdatePlayerGameData.
        string key = BISCUIT_GRADE_KEY_PREFIX + level;
        string levelData = PlayerPrefs.GetString(key, "");
        if (levelData == null)
        {
            return null;
        }

        BiscuitGradeReport report = JsonUtility.FromJson<BiscuitGradeReport>(levelData);
        return report;
    }
}

/// <summary>
/// Serializable so JsonUtility can write and read these fields in PlayerPrefs.
/// </summary>
[Serializable]
public class BiscuitGradeReport
{
    public int stars;
    /// <summary>
    /// Holds timer.CurrentTime from grading; lower is better when stars and ribbon tie.
    /// </summary>
    public int time;
    public bool blueRibbonAwarded;
    public List<string> chefSayings;
    public BiscuitGradeReport()
    {
        stars = 0;
        blueRibbonAwarded = false;
        chefSayings = new List<string>();
    }
}

/// <summary>
/// Carries the level number to start.
/// </summary>
public class StartGameEventData
{
    public int gameLevel;
    
    public StartGameEventData(int level)
    {
        gameLevel = level;
    }
}
