/*
 * Connects the level editor's UI to HelicopterEditorDataManager. A menu dropdown drives file
 * actions, buttons drive actions on the current level set, and two ProbabilityWindows edit
 * frequencies. File actions go through the shared modal. Actions that need a file first offer a
 * dropdown of file names with a placeholder at index 0, then open a second modal one frame later.
 * Update refreshes the set controls each frame and handles Shift-key zoom, counter-scaling
 * editorBounds to match.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System.Collections;
using Advent.Core;

public class HelicopterEditorUIManager : MonoBehaviour
{
    /// <summary>
    /// The numeric values match indexes in menuOptions, so a dropdown index casts straight to an
    /// action. Index 0, "Menu", has no action.
    /// </summary>
    public enum MenuActions
    {
        NewFile = 1,
        SaveFile = 2,
        LoadFile = 3,
        RenameFile = 4,
        StageEdit = 5,
        DeleteFile = 6,
        Exit = 7
    }

    public HelicopterEditorDataManager dataManager;
    public HelicopterEditorDataManager interactionManager;

    public HelicopterEditorModal modal;

    [Header("Menu Dropdown")]
    public TMP_Dropdown menuDropdown;
    /// <summary>
    /// The order must match the MenuActions values. Inserting an entry shifts every action after
    /// it.
    /// </summary>
    public List<string> menuOptions = new List<string> {
        "Menu",
        "New",
        "Save",
        "Load",
        "Rename",
        "Stage Edit",
        "Delete File",
        "Exit Editor" };

    [Header("Level Set Controls")]
    public LevelSetControls levelSetControls;
    public ProbabilityWindow setProbabilityWindow;

    [Header("Object Controls")]
    public ProbabilityWindow objectProbabilityWindow;

    [Header("Editor Stuff")]
    public RectTransform editorBounds;
    /// <summary>
    /// x is the smallest orthographic size, which is also the reset value, and y is the largest
    /// that zooming out reaches.
    /// </summary>
    public Vector2 baseCameraOrthographicSize = new Vector2(5f, 8f);
    public float baseCameraOrthographicSizeZoomStep = 0.5f;

    // Start is called before the first frame update
    public void Start()
    {
        // Each listener list is cleared before a handler is added, so every handler is bound once
        // even if Start runs again.
        menuDropdown.ClearOptions();
        menuDropdown.AddOptions(menuOptions);
        menuDropdown.onValueChanged.RemoveAllListeners();
        menuDropdown.onValueChanged.AddListener(ProcessMenuAction);

        levelSetControls.clearSetButton.onClick.RemoveAllListeners();
        levelSetControls.saveSetButton.onClick.RemoveAllListeners();
        levelSetControls.deleteSetButton.onClick.RemoveAllListeners();
        levelSetControls.createSetButton.onClick.RemoveAllListeners();
        levelSetControls.stageOnlyButton.onClick.RemoveAllListeners();
        levelSetControls.prevButton.onClick.RemoveAllListeners();
        levelSetControls.nextButton.onClick.RemoveAllListeners();

        levelSetControls.createSetButton.onClick.AddListener(CreateSet);
        levelSetControls.saveSetButton.onClick.AddListener(SaveSet);
        levelSetControls.clearSetButton.onClick.AddListener(ClearSet);
        levelSetControls.deleteSetButton.onClick.AddListener(DeleteSet);
        levelSetControls.stageOnlyButton.onClick.AddListener(ToggleSetIsStageOnly);
        levelSetControls.prevButton.onClick.AddListener(PrevSet);
        levelSetControls.nextButton.onClick.AddListener(NextSet);
        levelSetControls.LevelSetName.onValueChanged.RemoveAllListeners();
        levelSetControls.LevelSetName.onValueChanged.AddListener(UpdateSetName);
        levelSetControls.probabilityButton.onClick.RemoveAllListeners();
        levelSetControls.probabilityButton.onClick.AddListener(ShowSetProbabilityWindow);

        // Both windows share the data manager, so slider edits in either can call LevelSetModified
        // on it.
        setProbabilityWindow.dataManager = objectProbabilityWindow.dataManager = dataManager;
    }

    // Update is called once per frame
    public void Update()
    {
        // Set controls, the probability summary and the dirty flag are refreshed every frame, so
        // data changes show without explicit calls.
        levelSetControls.UpdateLevelSetControls(dataManager);
        levelSetControls.probabilityButtonText.text = GetSetProbabilityText();
        levelSetControls.dirtyIndicator.enabled = dataManager.IsDirty;

        if (editorBounds)
        {
            // Scale is base size divided by the current size, keeping the bounds a constant size
            // on screen. For example, an orthographic size of 7.5 with a base of 5 gives a scale
            // of 0.667.
            editorBounds.localScale = Vector3.one * 1f / (Camera.main.orthographicSize / baseCameraOrthographicSize.x);
        
            if(Input.GetKey(KeyCode.LeftShift))
            {
                if (Input.GetKeyDown(KeyCode.Minus))
                {
                    // Shift+Minus zooms out by one step, capped at y. For example, 7.8 + 0.5
                    // becomes 8, not 8.3.
                    Camera.main.orthographicSize = Mathf.Min(baseCameraOrthographicSize.y, Camera.main.orthographicSize + baseCameraOrthographicSizeZoomStep);
                }
                else if (Input.GetKeyDown(KeyCode.Equals))
                {
                    // Shift+Equals zooms in by one step, floored at x. Shift+R below returns
                    // straight to x.
                    Camera.main.orthographicSize = Mathf.Max(baseCameraOrthographicSize.x, Camera.main.orthographicSize - baseCameraOrthographicSizeZoomStep);
                }
                else if (Input.GetKeyDown(KeyCode.R))
                {
                    Camera.main.orthographicSize = baseCameraOrthographicSize.x;
                }
            }
        }
    }

    public void ProcessMenuAction(int value)
    {
        switch((MenuActions)value)
        {
            case MenuActions.NewFile: { CreateNewFile(); }
            break;
            case MenuActions.SaveFile: { SaveFile(); }
            break;
            case MenuActions.LoadFile: { LoadFile(); }
            break;
            case MenuActions.RenameFile: { RenameFile(); }
            break;
            case MenuActions.DeleteFile: { DeleteFile(); }
            break;
            case MenuActions.Exit: { ExitEditor(); }
            break;
        }

        // Resets the dropdown to "Menu" without firing onValueChanged, so picking the same action
        // again still counts as a change.
        menuDropdown.SetValueWithoutNotify(0);
    }

    public void CreateNewFile()
    {
        // The file is loaded only when CreateNewFile reports success. The lambda reads the input
        // field before HideModal runs.
        modal.SetupModal("Create a new level file", "Give the file a name...", () => {
            if (dataManager.CreateNewFile(modal.inputField.text))
            {
                dataManager.LoadFile(modal.inputField.text);
            }
        }, null, true, "Create File", "Nevermind");
        modal.ShowModal();
    }

    /// <summary>
    /// Returns false, after showing an error modal, when the data manager cannot save. The rename
    /// flow uses this as a gate.
    /// </summary>
    public bool SaveFile()
    {
        bool saveResult = true;

        if (!dataManager.SaveCurrentFile())
        {
            modal.SetupModal("The file failed to save.", "Check the console for errors.", null, null, false, "Yes", "Understood");
            modal.ShowModal();
            saveResult = false;
        }

        return saveResult;
    }

    public void LoadFile()
    {
        modal.SetupModal("Select a file to load", "", () => {

            // Index 0 is the inserted placeholder. Returning early still hides the modal, because
            // HideModal is a separate listener.
            if(modal.dropDownField.value == 0)
            {
                Debug.LogWarning("No file selected.");
                return;
            }

            // The option text is the file name itself.
            dataManager.LoadFile(modal.dropDownField.options[modal.dropDownField.value].text);
            levelSetControls.DisplayCurrentLevelSetName(dataManager);
        }, null, false, "Load File", "Nevermind");

        // The placeholder is inserted at 0, so real file names start at index 1.
        List<string> options = dataManager.GetLevelFileNames();
        options.Insert(0, "Select a file...");
        modal.SetupDropDownField(options);
        modal.ShowModal();
    }

    public void DeleteFile()
    {
        modal.SetupModal("Select a file to delete.", "", () => {

            if (modal.dropDownField.value == 0)
            {
                Debug.LogWarning("No file selected.");
                return;
            }

            string fn = modal.dropDownField.options[modal.dropDownField.value].text;
            // HideModal runs after this action on the same click, so a modal shown here right away
            // would be hidden at once. Waiting for the end of the frame opens the confirm modal
            // after that.
            StartCoroutine(ShowFollowupModal(() => ShowDeleteConfirmModal(fn)));
        }, null, false, "Delete File", "Keep it");

        List<string> options = dataManager.GetLevelFileNames();
        options.Insert(0, "Select a file...");
        modal.SetupDropDownField(options);
        modal.ShowModal();
    }

    public IEnumerator ShowFollowupModal(System.Action action)
    {
        // Defers the action until the current frame's UI events and their listeners have finished.
        yield return new WaitForEndOfFrame();

        action?.Invoke();
    }

    public void ShowDeleteConfirmModal(string fileName)
    {
        // The file name is captured by the lambda, so the confirm deletes the file chosen in the
        // previous modal.
        modal.SetupModal("Are you sure you want to delete \"" + fileName + "\"?", "This file and every level set in it will be deleted!", () => {
            dataManager.DeleteFile(fileName);
        }, null, false, "Yes", "No");
        
        modal.ShowModal();
    }

    public void ShowRenameConfirmModal(string fileName)
    {
        // Renaming the open file needs extra steps: a save first and a reload afterwards.
        bool renamingCurrentFile = dataManager.currentFileName == fileName;

        modal.SetupModal(renamingCurrentFile ? "Rename the <b>current level file</b>" : "Rename \"" + fileName + "\" to something else", "Give the file a new name...", () => {

            // Surrounding whitespace in the typed name is dropped before renaming.
            string fn = modal.inputField.text.Trim();
            bool saveGate = true;
            if(renamingCurrentFile)
            {
                // If saving the current file fails, the rename is skipped.
                saveGate = SaveFile();
            }

            if (saveGate && dataManager.RenameFile(fileName, fn))
            {
                if(renamingCurrentFile)
                {
                    // The renamed file is reloaded under its new name, so the editor's current
                    // file name follows the rename.
                    dataManager.LoadFile(fn);
                }
            }
        }, null, true, "Rename", "Nevermind");
        modal.ShowModal();
    }

    public void RenameFile()
    {
        modal.SetupModal("Select a file to rename.", "", () => {

            if (modal.dropDownField.value == 0)
            {
                Debug.LogWarning("No file selected.");
                return;
            }

            string fn = modal.dropDownField.options[modal.dropDownField.value].text;
            StartCoroutine(ShowFollowupModal(() => ShowRenameConfirmModal(fn)));
        }, null, false, "Rename File", "Nevermind");

        List<string> options = dataManager.GetLevelFileNames();
        options.Insert(0, "Select a file...");
        modal.SetupDropDownField(options);
        modal.ShowModal();
    }

    public void ExitEditor()
    {
        // Exiting does nothing unless a SceneNavigationComponent sits on this same GameObject.
        var sceneNavigation = GetComponent<SceneNavigationComponent>();
        if(sceneNavigation)
        {
            sceneNavigation.GoToScene();
        }
    }

    public void PrevSet()
    {
        // Update refreshes the controls but not the name field, so the name of the newly selected
        // set is written here.
        dataManager.PrevSet();
        levelSetControls.UpdateLevelSetControls(dataManager);
        levelSetControls.DisplayCurrentLevelSetName(dataManager);
    }

    public void NextSet()
    {
        dataManager.NextSet();
        levelSetControls.UpdateLevelSetControls(dataManager);
        levelSetControls.DisplayCurrentLevelSetName(dataManager);
    }

    public void CreateSet()
    {
        // The controls and name are refreshed at once, so the new set's index and name show
        // without waiting.
        dataManager.CreateNewSet();
        levelSetControls.UpdateLevelSetControls(dataManager);
        levelSetControls.DisplayCurrentLevelSetName(dataManager);
    }

    public void SaveSet()
    {
    }

    public void ClearSet()
    {
        // The modal text uses the current set's name. Clearing happens only on confirm.
        modal.SetupModal("Are you sure you want to clear \"" + dataManager.GetCurrentLevelSet().name + "\"?", "All placed objects will removed.", () => {
            dataManager.ClearCurrentSet();
        }, null, false, "Yes", "No");
        modal.ShowModal();
    }

    public void DeleteSet()
    {
        modal.SetupModal("Are you sure you want to delete \"" + dataManager.GetCurrentLevelSet().name + "\"?", "This set and all of its objects and settings will be removed.", () => {
            // The controls are refreshed after deletion so the index and name move to whichever
            // set is now current.
            dataManager.DeleteCurrentSet();
            levelSetControls.UpdateLevelSetControls(dataManager);
            levelSetControls.DisplayCurrentLevelSetName(dataManager);
        }, null, false, "Yes", "No");
        modal.ShowModal();
    }

    public void ToggleSetIsStageOnly()
    {
        dataManager.ToggleCurrentSetAsStageOnly();
        levelSetControls.UpdateLevelSetControls(dataManager);
    }

    public void UpdateSetName(string value)
    {
        // Runs on every edit to the name field. DisplayCurrentLevelSetName writes that field
        // without notify, so loading a name does not come back here as a rename.
        dataManager.RenameCurrentLevelSet(value);
    }

    public void ShowSetProbabilityWindow()
    {
        // Pointing the window at the set also clears any object target.
        setProbabilityWindow.SetValueToUpdate(dataManager.GetCurrentLevelSet());
        setProbabilityWindow.ShowWindow();
    }

    public void ShowObjectProbabilityWindow(LevelDataManager.LevelObjectNotation lon)
    {
        objectProbabilityWindow.SetValueToUpdate(lon);
        objectProbabilityWindow.ShowWindow();
    }

    public void HideObjectProbabilityWindow()
    {
        objectProbabilityWindow.HideWindow();
    }

    public bool IsObjectProbabilityWindowActive()
    {
        // Whether the window counts as open depends on its window object's own active flag.
        return objectProbabilityWindow.window.gameObject.activeSelf;
    }

    public string GetSetProbabilityText()
    {
        LevelDataManager.LevelSet levelSet = dataManager.GetCurrentLevelSet();

        if(levelSet == null)
        {
            // An empty label is shown when no set is current.
            return "";
        }

        // Each 0..1 frequency becomes a whole percent. Mathf.Lerp clamps its input, and the cast
        // truncates: 0.257 gives 25.
        int e = (int)Mathf.Lerp(0, 100, levelSet.frequencyEasy);
        int m = (int)Mathf.Lerp(0, 100, levelSet.frequencyMedium);
        int h = (int)Mathf.Lerp(0, 100, levelSet.frequencyHard);
        return string.Format("Probabilities\n{0}% | {1}% | {2}%", e, m, h);
    }

    public void OpenObjectProbabilityWindow(LevelDataManager.LevelObjectNotation lon, Vector2 anchoredPosition)
    {
        // Same as ShowObjectProbabilityWindow, but first moves the window to the given anchored
        // position.
        objectProbabilityWindow.SetValueToUpdate(lon);
        objectProbabilityWindow.window.anchoredPosition = anchoredPosition;
        objectProbabilityWindow.ShowWindow();
    }
}
