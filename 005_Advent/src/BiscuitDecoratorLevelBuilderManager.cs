/*
 * Level-authoring tool that works on the same biscuit builder. A dropdown lists the level assets
 * in order, and loading one sets the builder to that level's biscuit and rebuilds its design.
 * SaveLevel writes the current design as a one-based Level JSON file under pathToLevels. It then
 * renders the design and saves a PNG with the same number under pathToImages.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class BiscuitDecoratorLevelBuilderManager : MonoBehaviour
{
    public BiscuitDecoratorBuilderManager builderManager;
    public BiscuitDecoratorUIManager uiManager;
    public BiscuitDecoratorBuildShare builderCapture;

    public BiscuitDecoratorGameInfo gameInfoToEdit;
    public TMPro.TMP_Dropdown levelSelector;

    public int defaultBiscuit = 1;
    public string pathToLevels = "Assets/Resources/Games/BiscuitDecorator/Levels";
    public string pathToImages = "Assets/Resources/Images/Games/BiscuitDecorator/LevelImages";


    private int currentLevelToEdit;

    // Start is called before the first frame update
    void Start()
    {
        // Sets up with the default biscuit first; LoadLevel then resets the builder to level 0's
        // own biscuit version.
        builderManager.SetupBiscuitBuilder(defaultBiscuit, currentLevelToEdit);
        LoadLevel(currentLevelToEdit);
        uiManager.ViewBuilderUI(true);
        LoadLevelsForDropdown();
    }
    
    public void ChangeBiscuit(int num)
    {
        // Clearing first means that switching biscuits discards the current design.
        builderManager.ClearDesign(false);
        builderManager.SetupBiscuitBuilder(num, currentLevelToEdit);
        uiManager.UpdateBuilderTrays();
    }

    public void SaveLevel()
    {
        string filename = "Level" + (currentLevelToEdit + 1).ToString() + ".json";
        string path = Path.Combine(pathToLevels ,filename);
        // SaveToFile returns the saved data, which is rendered so that the image matches the file.
        BiscuitDecoratorDataObject currentLevel = builderManager.SaveToFile(path);
        builderCapture.GenerateImageFromBuilderData(currentLevel, SaveImage);
    }
    
    public void SaveImage(Texture2D image)
    {
        string filename = "Level" + (currentLevelToEdit + 1).ToString() + ".png";
        string path = Path.Combine(pathToImages ,filename);
        builderCapture.SaveImageToDisk(image, path);
    }

    public void LoadLevel(int level)
    {
        currentLevelToEdit = level;
        BiscuitDecoratorDataObject targetBiscuitData = GetTargetBiscuitDataObject(gameInfoToEdit.gameLevels[level]);
        builderManager.SetupBiscuitBuilder(targetBiscuitData.biscuitVersion, currentLevelToEdit);
        uiManager.UpdateBuilderTrays();
        builderManager.BuildFromDataObject(targetBiscuitData);
    }

    public void onDropdownValueChanged()
    {
        LoadLevel(levelSelector.value);
    }

    public void LoadLevelsForDropdown()
    {
        List<string> levelNames = new List<string>();
        for (int i = 0; i < gameInfoToEdit.gameLevels.Length; i++)
        {
            levelNames.Add(gameInfoToEdit.gameLevels[i].name);
        }
        // Options are appended in gameLevels order, so a dropdown value is used directly as the
        // level index.
        levelSelector.AddOptions(levelNames);
    }
    
    /// <summary>
    /// Loads the same way as the game manager does: null for a missing asset, otherwise the parsed
    /// design.
    /// </summary>
    public BiscuitDecoratorDataObject GetTargetBiscuitDataObject(TextAsset jsonFile)
    {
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
}
