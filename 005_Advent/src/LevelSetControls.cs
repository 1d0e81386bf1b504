/*
 * Holds the level-set panel's widgets and refreshes them from a HelicopterEditorDataManager.
 * UpdateLevelSetControls picks one of three layouts. With no file loaded, the set controls and the
 * dirty indicator are hidden. With a file but no sets, only the upper box shows. With sets, the
 * index, the set buttons, the object count and the placeable section show. The name field is
 * written only by DisplayCurrentLevelSetName, so refreshes do not overwrite text being typed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LevelSetControls : MonoBehaviour
{
    [Header("Title")]
    public GameObject TitleBox;
    public TMP_Text TitleText;
    public Image dirtyIndicator;

    [Header("Level Set Upper Section")]
    public GameObject LevelSetGroupUpperBox;
    public GameObject SetIndexBox;

    public TMP_Text SetIndexText;

    public Button createSetButton;
    public Button saveSetButton;
    public Button clearSetButton;
    public Button deleteSetButton;
    public Button stageOnlyButton;
    public TMP_Text stageOnlyButtonText;

    [Header("Level Set Lower Section")]
    public GameObject LevelSetGroupLowerBox;

    public TMP_InputField LevelSetName;

    public Button prevButton;
    public Button nextButton;

    public Button probabilityButton;
    public TMP_Text probabilityButtonText;

    [Header("Other UI")]
    public ProbabilityWindow setProbabilityDisplay;
    public GameObject PlaceableObjectSection;
    public TMP_Text levelObjectCountText;

    public void DisplayCurrentLevelSetName(HelicopterEditorDataManager dataManager)
    {
        if(dataManager.GetCurrentLevelSet() != null)
        {
            // Writing without notify keeps the name field's onValueChanged listeners from firing
            // on a loaded name.
            LevelSetName.SetTextWithoutNotify(dataManager.GetCurrentLevelSet().name);
        }
    }

    public void UpdateLevelSetControls(HelicopterEditorDataManager dataManager)
    {
        LevelDataManager.LevelData collection = dataManager.fileLevelData;

        // A null or blank file name is treated as "no file loaded".
        if (!string.IsNullOrWhiteSpace(dataManager.currentFileName))
        {
            TitleText.text = "Level File: " + dataManager.currentFileName;
            // The dirty indicator is shown only while a file is open. Whether the image is enabled
            // is set elsewhere.
            dirtyIndicator.gameObject.SetActive(true);

            //Init and update Level Set controls

            
            if (dataManager.fileLevelData.sets.Count > 0)
            {
                LevelSetGroupUpperBox.SetActive(true);
                LevelSetGroupLowerBox.SetActive(true);
                SetIndexBox.SetActive(true);
                // CurrentLevelSet is zero-based and shown one-based. For example, index 0 of 3
                // sets reads "1/3".
                SetIndexText.text = $"{dataManager.CurrentLevelSet + 1}/{collection.sets.Count}";
                LevelDataManager.LevelSet ls = dataManager.GetCurrentLevelSet();

                deleteSetButton.gameObject.SetActive(true);
                clearSetButton.gameObject.SetActive(true);
                // Clear is shown but disabled when the set has no objects.
                clearSetButton.interactable = ls.levelObjectNotations.Count > 0;
                stageOnlyButton.gameObject.SetActive(true);
                // The button label reflects the set's stageOnly flag.
                stageOnlyButtonText.text = ls.stageOnly ? "Stages Only\nOn" : "Stages Only\nOff";

                levelObjectCountText.gameObject.SetActive(true);
                levelObjectCountText.text = $"Object Count: {ls.levelObjectNotations.Count}";

                PlaceableObjectSection.SetActive(true);
            }
            else
            {
                // A file with no sets keeps the upper box but hides everything that needs a
                // current set.
                LevelSetGroupUpperBox.SetActive(true);
                LevelSetGroupLowerBox.SetActive(false);
                stageOnlyButton.gameObject.SetActive(false);
                SetIndexBox.SetActive(false);
                deleteSetButton.gameObject.SetActive(false);
                clearSetButton.gameObject.SetActive(false);
                levelObjectCountText.gameObject.SetActive(false);
                PlaceableObjectSection.SetActive(false);
            }
        }
        else
        {
            // With no file, the upper and lower boxes and the object count are hidden, together
            // with the placeable section.
            TitleText.text = "Please create or load a file...";
            LevelSetGroupUpperBox.SetActive(false);
            LevelSetGroupLowerBox.SetActive(false);
            levelObjectCountText.gameObject.SetActive(false);
            PlaceableObjectSection.SetActive(false);
            dirtyIndicator.gameObject.SetActive(false);
        }
    }
}
