using System.IO;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using DG.Tweening;
using UnityEngine.SceneManagement;

//This base class controls the logic of all the various "Builders"
//  - Tree
//  - Snowman
//  - Sampler (this one is a working title until we settle on a final product)

public class BuilderManager : MonoBehaviour
{
    #region Public Variables

    //List of GameObject Prefabs that are linked to buttons in the Tray System
    public List<GameObject> PlaceablesOptions;

    //List of GameObject Prefabs that are linked to toggles in the Tray System
    public List<GameObject> TogglesOptions;

    //List of Sprites that can be assigned to this builder
    public List<Sprite> BackgroundOptions;

    //Parent object that all placeables will generate underneath.
    public GameObject PlaceablesParent;

    //Parent object that all toggles will generate underneath.
    public GameObject TogglesParent;

    //The background sprite option that will be displayed
    public SpriteRenderer Background;

    //Scriptable object containing info about this builder
    public BuilderSpecificInfo builderInfo;

    //Reference to placeable generation and spawning script.
    public BuilderPlaceableHandler PlaceablesHandler;

    //Reference to toggles generation and spawning script.
    public BuilderToggleHandler TogglesHandler;

    /// <summary>
    /// Keyed by category name as passed in; lookups go through the case-insensitive helper, but Add
    /// uses the raw category, so two spellings differing only in case can never coexist.
    /// </summary>
    public Dictionary<string, GameObject> CurrentActiveToggles = new Dictionary<string, GameObject>();

    /// <summary>
    /// Index in this list equals sortingOrder minus sortingStartNumber; the layering methods rely
    /// on that mapping staying in step.
    /// </summary>
    private List<GameObject> currentActivePlaceables = new List<GameObject>();

    /// <summary>
    /// Next sortingOrder handed to a new placeable; starts at sortingStartNumber and moves up by
    /// one per placeable added.
    /// </summary>
    public int currentSortingNumber = 5;

    public string BuilderSortingLayerName = "Background"; //This value may be overridden in inspector, but this is a good default

    private const int sortingStartNumber = 5;

    // Needed to move categories like hollyHolder over ribbon
    // This offsets sorting number in editor, but not on final saved objects
    public int sortingNumberOffset = 0;
    #endregion

    #region Protected Variable

    protected string jsonFilename;

    #endregion

    #region Public Properties

    public List<GameObject> CurrentActivePlaceables { get => currentActivePlaceables; set => currentActivePlaceables = value; }

    public int SortingStartNumber { get => sortingStartNumber; }
    public string JsonFilename { get => jsonFilename; }

    #endregion

    [HideInInspector]
    public int builderIndex = -1;

    private void Awake()
    {
        // Runs before Start so builderIndex is set from the default or edit file name even before
        // the chosen file is known.
        ExtractBuilderIndexFromFileName(builderInfo.GetJSONFileName());
    }
    //Upon loading the scene we will build the tree from the JSON file.
    public virtual void Start()
    {
        // If we're in this script, set variables that are constant between different uses of the builders
        jsonFilename = builderInfo.builderFilename;
        // Priority for the file to open: inspector override first, then the display or edit
        // PlayerPrefs key, else the builderFilename default.
        if (!string.IsNullOrWhiteSpace(ForceOpenThisFile))
        {
            jsonFilename = ForceOpenThisFile;
        } else if (DisplayMode) {
            // If we are displaying something in a non-editing location, we pull from a separate PlayerPrefs key
            if(PlayerPrefs.HasKey(builderInfo.builderDisplayKey)) {
                jsonFilename = PlayerPrefs.GetString(builderInfo.builderDisplayKey);
            }
        } else {
            if (PlayerPrefs.HasKey(builderInfo.builderEditKey))
            {
                jsonFilename = PlayerPrefs.GetString(builderInfo.builderEditKey);
            }
        }

        // Load Backgrounds
        ExtractBuilderIndexFromFileName(jsonFilename);
        // Frame, default toggles and background must be set before BuildFromFile, so toggles saved
        // in the file replace the defaults per category.
        LoadSpecificFrameFromFileName(jsonFilename);
        AddDefaultToggles();
        ChangeBuilderBackgroundImage();

        // Build our gifts
        BuildFromFile();

        SetupModals();
    }

    public virtual void SetupModals()
    {
    }

    public bool ToggleOn(string category, string item)
    {
        return ToggleOrSelectOn(category, item, false);
    }
    public bool SelectOn(string category, string item)
    {
        return ToggleOrSelectOn(category, item, true);
    }

    private void AddDefaultToggles()
    {
        if(builderInfo.defaultToggles == null || builderInfo.defaultToggles.Length == 0)
        {
            return;
        }

        foreach (BuilderSpecificInfo.DefaultToggle toggleInfo in builderInfo.defaultToggles)
        {
            if (toggleInfo.type == BuilderTrayHandler.ItemType.Select)
            {
                SelectOn(toggleInfo.category, toggleInfo.item);
            }
            else if (toggleInfo.type == BuilderTrayHandler.ItemType.Toggle)
            {
                ToggleOn(toggleInfo.category, toggleInfo.item);
            }
        }
    }

    /// <summary>
    /// Toggle mode turns an item off when it is already on, and swaps it when another item holds
    /// the category. Select mode leaves a matching item on and returns true.
    /// </summary>
    public virtual bool ToggleOrSelectOn(string category, string item, bool selectMode) //Sets the state of the spawned toggle item based on the category
    {
        //Default handling for instantiating a toggle prefab
        //CHILD CLASSES SHOULD CALL `base.ToggleOrSelectOn` AFTER THEIR CUSTOM TOGGLE LOGIC FOR A CATEGORY

        //First we need to determine if the category being passed in has a toggle on. If so, we need to remove it. (Toggle the item OFF)

        if (CurrentActiveTogglesContainsKey_CaseInsensitive(category, out GameObject toggleObject, out string dictKey))
        {
            // Compares against the spawned object's name, which must equal the item string for a
            // repeat press to count as the same item.
            bool itemWasAlreadyOn = toggleObject.name == item;
            if (!selectMode)
            {
                Destroy(toggleObject); //Delete the currently spawned object
                CurrentActiveToggles.Remove(dictKey); //Remove the key connection

                if (itemWasAlreadyOn)
                {
                    // Return failure because we didn't toggle anything on here
                    return false;
                }
            }
            else
            {
                // If this is not the same object, delete the old one
                if (!itemWasAlreadyOn)
                {
                    Destroy(toggleObject); //Delete the currently spawned object
                    CurrentActiveToggles.Remove(dictKey); //Remove the key connection
                }

                // If this is the same object, return success because it's still on
                if (itemWasAlreadyOn)
                {
                    return true;
                }
            }
        }

        // AddToggle may return null; the method still returns true in that case, and the old
        // toggle has already been removed.
        GameObject toggleForButton = TogglesHandler.AddToggle(category, item);

        // If we successfully added a toggle
        if(toggleForButton != null)
        {
            // Uses the raw category as the key; the earlier removal ensures no case variant of it
            // is still present, so Add does not throw.
            CurrentActiveToggles.Add(category, toggleForButton); //Add the Category-GameObject association to our dictionary

            // Set toggle object sprite renderer and children's sorting order for the toggle
            if (toggleForButton.GetComponent<SpriteRenderer>())
            {
                toggleForButton.GetComponent<SpriteRenderer>().sortingLayerName = this.BuilderSortingLayerName;
                SpriteRenderer toggleForButtonSpriteRenderer = toggleForButton.GetComponent<SpriteRenderer>();
                // The offset is added to the prefab's own order, so it shifts only what is shown
                // and is not part of saved data (toggles save only category and item).
                toggleForButtonSpriteRenderer.sortingOrder += sortingNumberOffset;
            }

            foreach (GameObject currentChild in toggleForButton.GetChildren())
            {
                if (currentChild.gameObject.GetComponent<SpriteRenderer>())
                {
                    currentChild.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = this.BuilderSortingLayerName;
                    SpriteRenderer currentSpriteRenderer = currentChild.gameObject.GetComponent<SpriteRenderer>();
                    currentSpriteRenderer.sortingOrder += sortingNumberOffset;
                }
            }
        }

        return true;
    }

    public bool CurrentActiveTogglesContainsKey_CaseInsensitive(string category, out GameObject activeObject, out string dictKey)
    {
        // ToUpper uses the current culture; both sides go through the same call, so the comparison
        // is consistent within one run.
        string UpperCategory = category.ToUpper();

        foreach (string activeToggleKey in CurrentActiveToggles.Keys)
        {
            if (activeToggleKey.ToUpper() == UpperCategory)
            {
                activeObject = CurrentActiveToggles[activeToggleKey];
                dictKey = activeToggleKey;
                return true;
            }
        }

        activeObject = null;
        dictKey = null;
        return false;
    }

    [SerializeField]
    public string ForceOpenThisFile;

    //Set in inspector by child classes. Simply toggles between just building from a file, and setting up the build mode.
    [SerializeField]
    public bool DisplayMode;

    [SerializeField]
    public SamplerBuilderFrameLoader frameLoader;

    // Baked in frame toggles
    public virtual void LoadSpecificFrameFromFileName(string jsonName)
    {
        if(frameLoader == null) {
            return;
        }

        // Determine Frame
        int lastDigit;
        // Only the final character is read, so "Sampler12" gives frame 2. An empty name would
        // throw on the index.
        if(int.TryParse(jsonName[jsonName.Length -1].ToString(), out lastDigit))
        {
            frameLoader.LoadFrameWithIndex(lastDigit);
        }
    }

    void ExtractBuilderIndexFromFileName(string jsonName)
    {
        if (builderInfo.extractBuilderIndexFromFileName)
        {
            // Determine builder index
            int lastDigit;
            // Same last-character rule as the frame loader: "TreeBuilderData3" gives builderIndex
            // 3, and a non-digit ending leaves the previous value.
            if (int.TryParse(jsonName[jsonName.Length - 1].ToString(), out lastDigit))
            {
                builderIndex = lastDigit;
            }
        }
    }

    // Baked in Background
    public virtual void ChangeBuilderBackgroundImage()
    {
        // Cancel if no index
        if (builderIndex == -1) { 
            return;
        }

        if (Background == null || BackgroundOptions.Count == 0)
        {
            return;
        }

        // Determine Background
        Background.sprite = BackgroundOptions[builderIndex - 1];
    }

    #region Build Methods

    //Build the screen from a JSON File.
    public virtual void BuildFromFile()
    {
        if (File.Exists(Application.persistentDataPath + "/" + this.jsonFilename + ".json"))
        {
            string existingJson = File.ReadAllText(Application.persistentDataPath + "/" + this.jsonFilename + ".json");

            if (!string.IsNullOrWhiteSpace(existingJson))
            {
                BuilderDataObject TheObject = JsonUtility.FromJson<BuilderDataObject>(existingJson);

                // Placeables are re-added with their saved SortingNumber, so the list order and
                // currentSortingNumber are rebuilt from the file, not from the load order.
                for (int i = 0; i < TheObject.placeables.Length; i++)
                {
                    AddPlaceable(TheObject.placeables[i].PrefabName, TheObject.placeables[i].XPosition, TheObject.placeables[i].YPosition, TheObject.placeables[i].Rotation, TheObject.placeables[i].Scale, TheObject.placeables[i].SortingNumber, TheObject.placeables[i].flipX, TheObject.placeables[i].flipY);
                }

                for (int c = 0; c < TheObject.toggles.Length; c++)
                {
                    // Saved toggles go through SelectOn, so an item already on as a default stays
                    // on rather than being toggled off.
                    SelectOn(TheObject.toggles[c].category, TheObject.toggles[c].item);
                }
            }
        }
    }

    //Save to the JSON file
    public virtual void SaveToFile()
    {
        BuilderDataObject designBeingSaved = new BuilderDataObject
        {
            placeables = new BuilderPlaceable[CurrentActivePlaceables.Count],
            toggles = new BuilderToggle[CurrentActiveToggles.Count]
        };


        for (int i = 0; i < CurrentActivePlaceables.Count; i++)
        {
            BuilderPlaceable tempPlaceable = new BuilderPlaceable();
            tempPlaceable.PrefabName = CurrentActivePlaceables[i].name;
            tempPlaceable.XPosition = CurrentActivePlaceables[i].transform.localPosition.x;
            tempPlaceable.YPosition = CurrentActivePlaceables[i].transform.localPosition.y;
            // Rotation is read back in world space, while position is saved in local space; this
            // matches only while the parent is unrotated.
            tempPlaceable.Rotation = CurrentActivePlaceables[i].transform.eulerAngles.z;
            // Only X scale is stored, and loading applies it to both X and Y.
            tempPlaceable.Scale = CurrentActivePlaceables[i].transform.localScale.x;
            SpriteRenderer currentSpriteRenderer = CurrentActivePlaceables[i].GetComponent<SpriteRenderer>();
            // Stored with sortingNumberOffset removed; loading adds the offset again, so the
            // order stays the same across a save and reload.
            tempPlaceable.SortingNumber = currentSpriteRenderer.sortingOrder - sortingNumberOffset;
            tempPlaceable.flipX = currentSpriteRenderer.flipX;
            tempPlaceable.flipY = currentSpriteRenderer.flipY;

            designBeingSaved.placeables[i] = tempPlaceable;
        }

        int tempToggleCounter = 0; //Used to track index in list, as there's no I for a foreach loop
        foreach (var toggleItem in CurrentActiveToggles)
        {
            BuilderToggle tempToggle = new BuilderToggle();
            tempToggle.category = toggleItem.Key;
            tempToggle.item = toggleItem.Value.name;

            designBeingSaved.toggles[tempToggleCounter] = tempToggle;

            ++tempToggleCounter;
        }
        //Convert the object into a JSON file.
        string newJson = JsonUtility.ToJson(designBeingSaved);
        File.WriteAllText(Application.persistentDataPath + "/" + this.jsonFilename + ".json", newJson);
    }

    #endregion

    #region Save File Methods

    public void ChangeJSONFilename(string changeToName)
    {
        this.jsonFilename = changeToName;
    }
    
    #endregion

    #region Save Methods

    //returns the key (prefab name string) of all the toggle objects as a list of strings
    public List<string> GetToggleNamesForUI()
    {
        List<string> onToggles = new List<string>();

        foreach (var item in CurrentActiveToggles)
        {
            onToggles.Add(item.Value.name);
        }

        return onToggles;
    }
    #endregion

    #region Modification/Building Logic Methods

    //Clears the scene of all placeables, plastic, and toggles.
    public virtual void ClearDesign(bool savefile=true) {
        for (int i = 0; i < CurrentActivePlaceables.Count; i++) {
            Destroy(CurrentActivePlaceables[i]);
        }
        // Reset before AddDefaultToggles, so placeables added later start again at
        // sortingStartNumber.
        currentSortingNumber = sortingStartNumber;

        foreach (var item in CurrentActiveToggles) {
            Destroy(item.Value);
        }
        CurrentActiveToggles.Clear();
        CurrentActivePlaceables.Clear();

        AddDefaultToggles();
        if (savefile)
        {
            SaveToFile();
        }
    }

    public void DropPlaceable(string prefabName, float xPos, float yPos)
    {
        // No scale or sort number is passed, so the prefab's scale is kept and the item goes on
        // top of the stack.
        AddPlaceable(prefabName, xPos, yPos, 0);
    }

    public virtual void AddPlaceable(string prefabName, float xPos, float yPos, float rotation, float scale = -1, int sortingNumber = -1, bool flipX = false, bool flipY = false)
    {

        GameObject newPlaceable = PlaceablesHandler.CreatePlaceableObject(prefabName);
        newPlaceable.name = prefabName;
        newPlaceable.transform.localPosition = new Vector3(xPos, yPos, 0);
        newPlaceable.transform.Rotate(0, 0, rotation);

        if (scale != -1)
        {
            newPlaceable.transform.localScale = new Vector3(scale, scale, 1);
        }

        newPlaceable.gameObject.GetComponent<SpriteRenderer>().flipX = flipX;
        newPlaceable.gameObject.GetComponent<SpriteRenderer>().flipY = flipY;

        newPlaceable.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = this.BuilderSortingLayerName;

        int editorIndex = 0;

        if (sortingNumber == -1)//new placeable
        {
            // A new placeable goes at the end of the list: with start 5 and current 8, editorIndex
            // is 3 and the order is 8 plus the offset.
            editorIndex = currentSortingNumber - sortingStartNumber;
            newPlaceable.gameObject.GetComponent<SpriteRenderer>().sortingOrder = currentSortingNumber + sortingNumberOffset;
            ++currentSortingNumber;
        }
        else//loading in from file
        {

            editorIndex = sortingNumber - sortingStartNumber;
            newPlaceable.gameObject.GetComponent<SpriteRenderer>().sortingOrder = sortingNumber + sortingNumberOffset;
            // Keeps currentSortingNumber above every loaded order. Loading orders 5, 9 leaves it
            // at 10.
            if (currentSortingNumber <= sortingNumber)
                currentSortingNumber = sortingNumber + 1;
        }

        //Add a BoxCollider2D to the Plastics
        newPlaceable.AddComponent<BoxCollider2D>();
        // Assumes the prefab has a child with a SpriteRenderer, sized to twice the parent sprite's
        // world bounds.
        newPlaceable.GetChildren()[0].GetComponent<SpriteRenderer>().size = newPlaceable.GetComponent<SpriteRenderer>().bounds.size * 2;

        // Insert rather than Add lets file loads that arrive out of order land at their saved
        // index. The index must not exceed Count at that moment.
        CurrentActivePlaceables.Insert(editorIndex, newPlaceable);
    }

    public virtual void RemovePlaceable(GameObject objectToRemove)
    {

        // Bubbles the object to the end with swaps, which renumbers the sortingOrder of each item
        // above it one step down before removal.
        for (int i = CurrentActivePlaceables.IndexOf(objectToRemove); ((i + 1) < CurrentActivePlaceables.Count); i++)
        {
            SwapPositionsinPlaceableList(i, i + 1);
        }

        CurrentActivePlaceables.Remove(objectToRemove);

        Destroy(objectToRemove);

        CurrentActivePlaceables.TrimExcess();

        // One fewer placeable, so the next new one takes the order just freed at the top.
        --currentSortingNumber;
    }

    public virtual void LayerModify(bool increase, GameObject editedObject)
    {
        // Recovers the list index from sortingOrder, removing the offset applied when the item
        // was added.
        int tempCurrentOrder = (editedObject.gameObject.GetComponent<SpriteRenderer>().sortingOrder - sortingNumberOffset - sortingStartNumber);
        int tempDesiredOrder;
        if (increase)
            tempDesiredOrder = tempCurrentOrder + 1;
        else
            tempDesiredOrder = tempCurrentOrder - 1;

        // Moving past the top or bottom of the stack is ignored.
        if (tempDesiredOrder >= CurrentActivePlaceables.Count || tempDesiredOrder < 0)
            return;

        SwapPositionsinPlaceableList(tempCurrentOrder, tempDesiredOrder);
    }

    public virtual void BringPlaceableToTopLayer(GameObject editedObject)
    {
        // A single swap with the top item, so the old top drops into the edited item's slot
        // instead of everything shifting down.
        int tempCurrentOrder = (editedObject.gameObject.GetComponent<SpriteRenderer>().sortingOrder - sortingNumberOffset - sortingStartNumber);
        int tempDesiredOrder = CurrentActivePlaceables.Count - 1;

        if (tempDesiredOrder >= CurrentActivePlaceables.Count || tempDesiredOrder < 0)
            return;

        SwapPositionsinPlaceableList(tempCurrentOrder, tempDesiredOrder);
    }

    //This method swaps two positions in the placeable list and the gameObjects 
    private void SwapPositionsinPlaceableList(int currentSortingOrder, int desiredSortingOrder)
    {
        //save this gameObject before we move it around
        GameObject tempGameObject = CurrentActivePlaceables[currentSortingOrder];

        //move the object in the List
        CurrentActivePlaceables[currentSortingOrder] = CurrentActivePlaceables[desiredSortingOrder];
        CurrentActivePlaceables[desiredSortingOrder] = tempGameObject;

        //update the unity save order with the new positions
        CurrentActivePlaceables[currentSortingOrder].GetComponent<SpriteRenderer>().sortingOrder = currentSortingOrder + sortingStartNumber + sortingNumberOffset;
        // Rewrites both orders from list positions with sortingNumberOffset, so swapped items
        // keep the offset.
        CurrentActivePlaceables[desiredSortingOrder].GetComponent<SpriteRenderer>().sortingOrder = desiredSortingOrder + sortingStartNumber + sortingNumberOffset;
    }
    #endregion

}
