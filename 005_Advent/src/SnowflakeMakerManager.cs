/*
 * Holds the snowflake design as parallel sets of ornament instances, one set under each entry of
 * PlaceablesParents, and stores it as JSON in Application.persistentDataPath. Awake picks the file
 * name and rebuilds the design from it. The name comes from the inspector override, then from a
 * PlayerPrefs key that depends on DisplayMode, and otherwise from a default. AddPlaceable creates
 * each ornament in every parent at once, so the nth child of each parent is a copy of the same
 * piece. Removing, moving and tinting find an object's sibling index and apply to that index in
 * every parent, which depends on all parents keeping their children in the same order. SaveToFile
 * reads only the first parent.
 */
using Advent.Core;
using System.Collections.Generic;
using UnityEngine;

public class SnowflakeMakerManager : MonoBehaviour
{    
    /// <summary>
    /// Copies gathered by the last UpdateAllRelatedShapes call, which moveAllShapes then updates.
    /// </summary>
    private List<GameObject> TwinList = new List<GameObject>();

    //Lists/etc of each ornament
    public List<GameObject> PlaceablesOptions; // All placeable options in the Prefabs folder
    public List<GameObject> TogglesOptions;

    //Parent GameObjects (not organized by hierarchy)
    public List<GameObject> PlaceablesParents; // parent gameobject to place new placeables under
    public GameObject TogglesParent; // parent gameobject to place new placeables under
    
    //Collider Disable Stuff
    public List<PolygonCollider2D> WedgeColliders;

    //Active things in scene organized by hierarchy
    private Dictionary<string, GameObject> CurrentActiveToggles = new Dictionary<string, GameObject>(); //Category - Toggle
    /// <summary>
    /// Indexed by sorting order minus sortingStartNumber, as LayerModify and
    /// SwapPositionsinPlaceableList expect.
    /// </summary>
    private List<GameObject> CurrentActivePlaceables = new List<GameObject>();
    /// <summary>
    /// Next sorting order for new pieces. It starts at sortingStartNumber and is raised past any
    /// loaded value, so new placements draw on top.
    /// </summary>
    private int currentSortingNumber = 5;

    private const int sortingStartNumber = 5;

    //load from file
    [SerializeField] private string ForceOpenThisFile;
    /// <summary>
    /// Base file name, without folder or the .json extension.
    /// </summary>
    private string jsonFilename;

    /// <summary>
    /// View-only mode: colliders on wedges and ornaments are destroyed so nothing can be hit by
    /// clicks.
    /// </summary>
    [SerializeField] private bool DisplayMode;

    private void Awake()
    {
        jsonFilename = "SnowflakeMakerDataX";

        // An inspector value takes priority over both PlayerPrefs keys.
        if(ForceOpenThisFile != null && ForceOpenThisFile != "")
        {
            jsonFilename = ForceOpenThisFile;
        }
        else if (DisplayMode == true)
        {
            if (PlayerPrefs.HasKey("SnowflakeOnDisplay"))
            {
                jsonFilename = PlayerPrefs.GetString("SnowflakeOnDisplay");
            }
        }
        else
        {
            if (PlayerPrefs.HasKey("SnowflakeToEdit"))
            {
                jsonFilename = PlayerPrefs.GetString("SnowflakeToEdit");
            }
        }
        // The design is built in Awake, so it already exists when other components run their
        // Start.
        BuildFromFile();
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    public void BuildFromFile()
    {   
        // Disable wedge collider on load if display mode only
        if(DisplayMode == true)
        {
            // Without wedge colliders, the interaction raycast never finds a wedge, so no
            // placement can happen.
            foreach (PolygonCollider2D poly in WedgeColliders)
            {
                Destroy(poly);
            }
        }

        //Grabbing json
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + jsonFilename + ".json"))
        {
            // A missing file leaves an empty design. Nothing is written until a save or clear.
            string NewGame = System.IO.File.ReadAllText(Application.persistentDataPath + "/" + jsonFilename + ".json");

            // A blank file also yields an empty design instead of being passed to the JSON parser.
            if (string.IsNullOrWhiteSpace(NewGame)) return;

            BuilderDataObject loadedmap = JsonUtility.FromJson<BuilderDataObject>(NewGame);

            for (int AmountOfPlaceables = 0; AmountOfPlaceables < loadedmap.placeables.Length; AmountOfPlaceables++)
            {
                // The saved SortingNumber is passed in, so loaded pieces keep their stacking, and
                // currentSortingNumber ends above the largest loaded value.
                AddPlaceable(loadedmap.placeables[AmountOfPlaceables].PrefabName,
                    loadedmap.placeables[AmountOfPlaceables].XPosition,
                    loadedmap.placeables[AmountOfPlaceables].YPosition,
                    loadedmap.placeables[AmountOfPlaceables].Rotation,
                    loadedmap.placeables[AmountOfPlaceables].Scale,
                    loadedmap.placeables[AmountOfPlaceables].SortingNumber,
                    loadedmap.placeables[AmountOfPlaceables].flipX,
                    loadedmap.placeables[AmountOfPlaceables].flipY);
            }
        }
    }

    public void SaveToFile()
    {
        BuilderDataObject dataContainer = new BuilderDataObject();
        // Only the first parent is read, since the other parents hold copies with the same
        // transform and flips.
        List<GameObject> PlaceableChildren = HelperChildren.GetChildren(PlaceablesParents[0]);
        dataContainer.placeables = new BuilderPlaceable[HelperChildren.GetChildren(PlaceablesParents[0]).Count];
        dataContainer.toggles = new BuilderToggle[CurrentActiveToggles.Count];
        //Building Placeables
        for (int i = 0; i < HelperChildren.GetChildren(PlaceablesParents[0]).Count; i++)
        {
            BuilderPlaceable dataPlaceable = new BuilderPlaceable();
            // AddPlaceable renames each instance to its prefab name, so this name is what
            // BuildFromFile looks up again.
            dataPlaceable.PrefabName = PlaceableChildren[i].name;

            // The local position is stored, matching what AddPlaceable sets under the parent.
            dataPlaceable.XPosition = PlaceableChildren[i].transform.localPosition.x;
            dataPlaceable.YPosition = PlaceableChildren[i].transform.localPosition.y;
            // The world z angle is stored and later added back with Rotate on the fresh instance.
            dataPlaceable.Rotation = PlaceableChildren[i].transform.eulerAngles.z;
            dataPlaceable.Scale = PlaceableChildren[i].transform.localScale.x;

            SpriteRenderer spriteRenderer = PlaceableChildren[i].GetComponent<SpriteRenderer>();

            // Taken from the first parent's copy, which AddPlaceable gives a mask offset of zero,
            // so the value round-trips without offsets.
            dataPlaceable.SortingNumber = spriteRenderer.sortingOrder;
            dataPlaceable.flipX = spriteRenderer.flipX;
            dataPlaceable.flipY = spriteRenderer.flipY;
            dataContainer.placeables[i] = dataPlaceable;
        }
        //Building Toggles
        int TogglesCounter = 0;
        foreach (KeyValuePair<string, GameObject> entry in CurrentActiveToggles)
        {
            BuilderToggle dataToggle = new BuilderToggle();
            dataToggle.category = entry.Key;
            dataToggle.item = entry.Value.name;
            dataContainer.toggles[TogglesCounter] = dataToggle;
            TogglesCounter += 1;
        }

        // File writing
        string file = JsonUtility.ToJson(dataContainer);
        // Any earlier file with the same name is overwritten.
        System.IO.File.WriteAllText(Application.persistentDataPath + "/" + jsonFilename + ".json", file);
    }

    //Each ornament save and editing the json file name
    public void ChangeJSONFilename(string changeToName)
    {
        // Later saves and clears use the new name. The current design is not reloaded.
        jsonFilename = changeToName;
    }

    //TONS of Placement Organization
    public List<string> GetToggleNamesForUI()
    {
        // Lists toggle object names in dictionary enumeration order.
        List<string> togglenames = new List<string>();
        foreach ( KeyValuePair <string, GameObject> entry in CurrentActiveToggles)
        {
            togglenames.Add(entry.Value.name);
        }

        return togglenames;
    }
    //clears everything to brand new
    public void ClearDesign(bool savefile = true)
    {
        //clear placeables
        for (int i = 0 ; i < PlaceablesParents.Count ; i++)
        {
            // Children of every parent are destroyed. Destroy takes effect at the end of the
            // frame.
            foreach (GameObject g in HelperChildren.GetChildren(PlaceablesParents[i]))
            {
                Destroy(g);
            }
        }

        // Variable Reset
        currentSortingNumber = sortingStartNumber;

        //save file
        if (savefile)
        {
            // An empty design is written so a later load shows a blank snowflake.
            BuilderDataObject dataContainer = new BuilderDataObject();
            dataContainer.placeables = new BuilderPlaceable[0];
            dataContainer.toggles = new BuilderToggle[0];
            string file = JsonUtility.ToJson(dataContainer);
            System.IO.File.WriteAllText(Application.persistentDataPath + "/" + jsonFilename + ".json", file);
        }
    }

    /// <summary>
    /// Added once per successive parent: with 1000 and order 6, three parents get 6, 1006 and 2006,
    /// so each parent's set sorts in its own band.
    /// </summary>
    public int maskSortingOffsetIncrement = 1000;

    //WARNING: A ZERO scale will make the renderer invisible and kill your object.
    public void AddPlaceable(string prefabName, float xPos, float yPos, float rotation, float scale = 0.5f, int sortingNumber = -1, bool flipX = false, bool flipY = false)
    {
        int maskSortingOffset = 0;
        // -1 marks a new placement: the counter is incremented first, for example from 5 to 6, and
        // that value is used.
        if (sortingNumber == -1) 
        {
            currentSortingNumber++;
        }
        else if (currentSortingNumber <= sortingNumber) 
        { 
            // A loaded value at or above the counter pushes it past that value: loading 9 with the
            // counter at 5 sets it to 10.
            currentSortingNumber = sortingNumber + 1; 
        }
        
        foreach (GameObject g in PlaceablesParents)
        {
            // Find returns null when no prefab has that name, and Instantiate then throws. Passing
            // false keeps the prefab's local values relative to the parent.
            GameObject newGo = Instantiate(PlaceablesOptions.Find(x => x.name == (prefabName)), g.transform, false);
            // Replaces the instance's default name so SaveToFile records the plain prefab name.
            newGo.name = prefabName;
            newGo.transform.localPosition = new Vector3(xPos, yPos, 0);
            // Rotate adds to the prefab's own rotation rather than replacing it.
            newGo.transform.Rotate(0f, 0f, rotation);
            newGo.transform.localScale = new Vector3(scale, scale, 1f);
            newGo.gameObject.GetComponent<SpriteRenderer>().flipX = flipX;
            newGo.gameObject.GetComponent<SpriteRenderer>().flipY = flipY;
            newGo.gameObject.GetComponent<SpriteRenderer>().sortingOrder = ((sortingNumber == -1) ? currentSortingNumber : sortingNumber) + maskSortingOffset;
            maskSortingOffset += maskSortingOffsetIncrement;

            if (DisplayMode)
            {
                // In display mode, new pieces lose their colliders so clicks cannot hit them.
                Destroy(newGo.GetComponent<PolygonCollider2D>());
                Destroy(newGo.GetComponent<CircleCollider2D>());
                Destroy(newGo.GetComponent<BoxCollider2D>());
            }
        }
    }

    public void RemovePlaceable(GameObject objectToRemove)
    {
        // The index is taken within the object's own parent, so any copy can be passed. The same
        // index is then destroyed in every parent, including the one passed in.
        int childIndexPosition = HelperChildren.GetChildren(objectToRemove.transform.parent.gameObject).IndexOf(objectToRemove);
        TwinList.Clear();
        foreach (GameObject g in PlaceablesParents)
        {
            Destroy(g.transform.GetChild(childIndexPosition).gameObject);
        }
    }

    #region Layering
    public void LayerModify(bool increase, GameObject editedObject)
    {
        // The sorting order is mapped to a list index: order 7 gives index 2, and an increase
        // targets index 3. Targets outside the list leave everything unchanged.
        int editObjCurrSort = editedObject.GetComponent<SpriteRenderer>().sortingOrder - sortingStartNumber;
        int desiredPosition = (increase == true) ? editObjCurrSort + 1 : editObjCurrSort - 1;
        
        if(desiredPosition < 0 || desiredPosition >= CurrentActivePlaceables.Count)
        {
            return;
        }
        
        SwapPositionsinPlaceableList(editObjCurrSort, desiredPosition);
    }

    private void SwapPositionsinPlaceableList(int currentSortingOrder, int desiredSortingOrder)
    {
        // Both the list slots and the renderers' sortingOrder are swapped, so the list index and
        // sorting order stay in step for the next LayerModify.
        GameObject helpHandGameObj = CurrentActivePlaceables[currentSortingOrder];
        CurrentActivePlaceables[currentSortingOrder] = CurrentActivePlaceables[desiredSortingOrder];
        CurrentActivePlaceables[desiredSortingOrder] = helpHandGameObj;
        //Changing the SortingOrder of the renderers so things don't get out of order
        CurrentActivePlaceables[currentSortingOrder].GetComponent<SpriteRenderer>().sortingOrder = currentSortingOrder + sortingStartNumber;
        CurrentActivePlaceables[desiredSortingOrder].GetComponent<SpriteRenderer>().sortingOrder = desiredSortingOrder + sortingStartNumber;
    }
    #endregion

    #region Moving Shapes with the first on to the rest
    public void UpdateAllRelatedShapes(GameObject selectedObject, bool applyColor = true)
    {
        // The copies at the same sibling index in every parent are collected for moveAllShapes.
        // When applyColor is true they are also tinted red as the selection mark.
        int childIndexPosition = HelperChildren.GetChildren(selectedObject.transform.parent.gameObject).IndexOf(selectedObject);
        TwinList.Clear();
        foreach (GameObject g in PlaceablesParents)
        {
            GameObject TwinObject = g.transform.GetChild(childIndexPosition).gameObject;
            TwinList.Add(TwinObject);

            //Set Color
            if (applyColor)
            {
                TwinObject.GetComponent<SpriteRenderer>().color = Color.red;
            }
        }
        moveAllShapes(selectedObject);
    }

    public void DeselectAllRelatedShapes(GameObject selectedObject)
    {
        // Every copy at the same index is set back to white.
        int childIndexPosition = HelperChildren.GetChildren(selectedObject.transform.parent.gameObject).IndexOf(selectedObject);
        TwinList.Clear();
        foreach (GameObject g in PlaceablesParents)
        {
            GameObject TwinObject = g.transform.GetChild(childIndexPosition).gameObject;

            //Set Color
            TwinObject.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }

    private void moveAllShapes(GameObject selectedObject)
    {
        foreach (GameObject g in TwinList)
        {
            // Position, rotation, scale and flips are copied into each collected copy. The
            // selected object is itself one of them, so copying onto it changes nothing.
            g.transform.localPosition = new Vector3(selectedObject.transform.localPosition.x, selectedObject.transform.localPosition.y, selectedObject.transform.localPosition.z);
            g.transform.localRotation = new Quaternion(selectedObject.transform.localRotation.x, selectedObject.transform.localRotation.y, selectedObject.transform.localRotation.z, selectedObject.transform.localRotation.w);
            g.transform.localScale = new Vector3(selectedObject.transform.localScale.x, selectedObject.transform.localScale.y, selectedObject.transform.localScale.z);
            g.GetComponent<SpriteRenderer>().flipX = selectedObject.GetComponent<SpriteRenderer>().flipX;
            g.GetComponent<SpriteRenderer>().flipY = selectedObject.GetComponent<SpriteRenderer>().flipY;
        }
    }
    #endregion
}
