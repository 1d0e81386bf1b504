/*
 * Sets up a biscuit-decorating builder: it picks a biscuit base by number, loading its sprite from
 * Resources and switching the matching collider, and saves or restores the decorated design as
 * JSON under the persistent data folder. SetupBiscuitBuilder builds a level-specific filename,
 * selects the biscuit, clears the design and sets up modals. SaveToFile records the placed items,
 * the toggle choices and builderIndex, and BuildFromFile with BuildFromDataObject rebuilds a
 * design from that data. Adding and removing placeables dispatch game and sound events before
 * passing on to the base builder.
 */
using Advent.Core;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BiscuitDecoratorBuilderManager : BuilderManager
{
    [Header("Biscuit Decorator Data")]
    [SerializeField]
    private SpriteRenderer biscuitBaseImage;
    [SerializeField]
    private string biscuitBaseImageLocation;

    [SerializeField]
    BiscuitDecoratorColliderSelector colliderSelector;
    
    [HideInInspector]
    public string userBiscuitsPath;

    void Awake()
    {
        builderIndex = 1;       //Fallback if something goes wrong
    }

    private void Start()
    {
        jsonFilename = builderInfo.builderFilename;
    }

    public void SetupBiscuitBuilder(int version, int level)
    {
        // The level is appended to the base filename, so a base name "biscuit" at level 3 saves to
        // "biscuit3"; Start sets the name without a level.
        jsonFilename = builderInfo.builderFilename + level.ToString();
        SetBiscuit(version);
        // Passes false for savefile, as BuildFromDataObject does.
        ClearDesign(false);
        SetupModals();
    }

    public void SetBiscuit(int biscuitNum)
    {
        builderIndex = biscuitNum;
        Debug.Log("Set biscuit: " + biscuitBaseImageLocation + biscuitNum);

        // The sprite path is the location with the number appended, so location "Biscuits/Base"
        // and number 2 loads "Biscuits/Base2".
        biscuitBaseImage.sprite = Resources.Load<Sprite>(biscuitBaseImageLocation + biscuitNum);

        // The collider selector is optional and is only switched when one is assigned.
        if(colliderSelector)
        {
            colliderSelector.SelectCollider(biscuitNum);
        }
    }

    public string GetCurrentBuilderJsonFilename()
    {
        return Application.persistentDataPath + "/" + userBiscuitsPath + "/" + jsonFilename + ".json";
    }

    public override void SaveToFile()
    {
        // The folder is created before writing because File.WriteAllText fails when the directory
        // does not exist; CreateDirectory does nothing if it already exists.
        Directory.CreateDirectory(Application.persistentDataPath + "/" + userBiscuitsPath + "/");
        SaveToFile(GetCurrentBuilderJsonFilename());
    }

    public BiscuitDecoratorDataObject SaveToFile(string savePath)
    {
        BiscuitDecoratorDataObject bddo = new BiscuitDecoratorDataObject();
        
        bddo.placeables = new BuilderPlaceable[CurrentActivePlaceables.Count];
        bddo.toggles = new BuilderToggle[CurrentActiveToggles.Count];

        for (int i = 0; i < CurrentActivePlaceables.Count; i++)
        {
            BuilderPlaceable bp = new BuilderPlaceable();
            bp.PrefabName = CurrentActivePlaceables[i].name;
            bp.XPosition = CurrentActivePlaceables[i].transform.localPosition.x;
            bp.YPosition = CurrentActivePlaceables[i].transform.localPosition.y;
            // Rotation is read from the world euler z while position and scale are local, and only
            // the x component of scale is kept.
            bp.Rotation = CurrentActivePlaceables[i].transform.eulerAngles.z;
            bp.Scale = CurrentActivePlaceables[i].transform.localScale.x;
            SpriteRenderer sr = CurrentActivePlaceables[i].GetComponent<SpriteRenderer>();
            // The list index is stored as the sorting number, recording stacking order; loading
            // passes -1 instead and re-adds items in array order.
            bp.SortingNumber = i;
            bp.flipX = sr.flipX;
            bp.flipY = sr.flipY;
            bddo.placeables[i] = bp;
        }

        // The dictionary has no index, so j tracks the array slot for each toggle.
        int j = 0;
       
        foreach (KeyValuePair<string, GameObject> item in CurrentActiveToggles)
        {
            BuilderToggle bt = new BuilderToggle();
            bt.category = item.Key;
            bt.item = item.Value.name;
            bddo.toggles[j] = bt;
            j++;
        }

        // The biscuit version is saved so loading can restore builderIndex.
        bddo.biscuitVersion = builderIndex;

        string jsonPlayerData = JsonUtility.ToJson(bddo);

        File.WriteAllText(savePath, jsonPlayerData);
        return bddo;
    }

    public void BuildFromFile(string filename)
    {
        string path = Application.persistentDataPath + "/" + userBiscuitsPath + "/" + filename + ".json";
        // A missing file or blank content returns before ClearDesign, leaving the current design
        // in place.
        if (!File.Exists(path))
        {
            return;
        }

        string data = File.ReadAllText(path);
        if(string.IsNullOrWhiteSpace(data))
        {
            return;
        }

        BiscuitDecoratorDataObject bddo = JsonUtility.FromJson<BiscuitDecoratorDataObject>(data);

        BuildFromDataObject(bddo);
    }

    public void BuildFromDataObject(BiscuitDecoratorDataObject bdo)
    {
        // Clearing first makes the loaded items replace the current design rather than add to it.
        ClearDesign(false);

        for (int i = 0; i < bdo.placeables.Length; i++)
        {
            AddPlaceable(bdo.placeables[i].PrefabName, bdo.placeables[i].XPosition,
                bdo.placeables[i].YPosition, bdo.placeables[i].Rotation, bdo.placeables[i].Scale, sortingNumber:-1,
                flipX:bdo.placeables[i].flipX, flipY:bdo.placeables[i].flipY);
        }

        // builderIndex is set before the toggles are rebuilt, so toggle sprites are looked up
        // with the loaded biscuit's index.
        builderIndex = bdo.biscuitVersion;

        for (int i = 0; i < bdo.toggles.Length; i++)
        {
            SelectOn(bdo.toggles[i].category, bdo.toggles[i].item);
        }
    }

    public override void ClearDesign(bool savefile = true)
    {
        base.ClearDesign(savefile);
        // The clear event is dispatched after the base clear and before the child objects are
        // destroyed.
        EventManager.instance.DispatchEvent("ClearBuilderDesign", new BuilderEventData());
        HelperChildren.DestroyAllChildren(PlaceablesParent.transform);
        HelperChildren.DestroyAllChildren(TogglesParent.transform);
    }

    public override void AddPlaceable(string prefabName, float xPos, float yPos, float rotation, float scale = -1, int sortingNumber = -1, bool flipX = false, bool flipY = false )
    {
        // Every added placeable, including those rebuilt from a file, dispatches the move-made and
        // drop-sound events.
        EventManager.instance.DispatchEvent(BiscuitDecoratorGameManager.MOVE_MADE_EVENT, null);
        EventManager.instance.DispatchEvent(BiscuitDecoratorSFXManager.PLACEABLE_DROPPED_SFX, null);
        base.AddPlaceable(prefabName, xPos, yPos, rotation, scale, sortingNumber, flipX, flipY);
    }

    public override void RemovePlaceable(GameObject objectToRemove)
    {
        EventManager.instance.DispatchEvent(BiscuitDecoratorSFXManager.REMOVED_ITEM_SFX, null);
        base.RemovePlaceable(objectToRemove);
    }
}
