/*
 * Stocking decorator builder manager that chooses a save file, rebuilds the stocking from it and
 * writes it back as JSON under Application.persistentDataPath. Cuff Color and Cuff Design are
 * handled as one unit. Selecting either clears both, and they are left out of the saved toggle
 * list. On load they are restored from the custom stocking string instead. Start fixes the setup
 * order so the builder index and frame are known before defaults and saved items are applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StockingDecoratorBuilderManager : BuilderManager
{
    public int displayIndex = 1;
    public override void Start()
    {
        // The file is chosen by priority: ForceOpenThisFile if set, else the display or edit
        // PlayerPrefs key for the current mode, else builderInfo.builderFilename.
        jsonFilename = builderInfo.builderFilename;
        if (!string.IsNullOrWhiteSpace(ForceOpenThisFile))
        {
            jsonFilename = ForceOpenThisFile;
        }
        else if (DisplayMode)
        {
            if (PlayerPrefs.HasKey(builderInfo.builderDisplayKey))
            {
                jsonFilename = PlayerPrefs.GetString(builderInfo.builderDisplayKey);
            }
        }
        else
        {
            if (PlayerPrefs.HasKey(builderInfo.builderEditKey))
            {
                jsonFilename = PlayerPrefs.GetString(builderInfo.builderEditKey);
            }
        }

        // Defaults are applied before BuildFromFile so that toggles read from the file are applied
        // after them.
        ExtractBuilderIndexFromFileName(jsonFilename);
        LoadSpecificFrameFromFileName(jsonFilename);
        AddDefaultToggles();
        ChangeBuilderBackgroundImage();
        BuildFromFile();
        SetupModals();
    }

    private void AddDefaultToggles()
    {
        if (builderInfo.defaultToggles != null && builderInfo.defaultToggles.Length > 0)
        {
            Debug.Log("Adding default toggles");
            foreach (var info in builderInfo.defaultToggles)
            {
                // Each default uses SelectOn or ToggleOn according to its type; defaults of any
                // other type are skipped.
                if (info.type == BuilderTrayHandler.ItemType.Select)
                {
                    SelectOn(info.category, info.item);
                }
                else if (info.type == BuilderTrayHandler.ItemType.Toggle)
                {
                    ToggleOn(info.category, info.item);
                }
            }
        }
    }

    private void ExtractBuilderIndexFromFileName(string jsonName)
    {
        // Only the name's last character is read, so "StockingData2" and "StockingData12" both
        // give index 2. A name ending in a non-digit leaves builderIndex unchanged, and the name
        // must not be empty.
        if (builderInfo.extractBuilderIndexFromFileName)
        {
            var onlyLastChar = jsonName[jsonName.Length - 1];
            var maybeIndex = 0;
            var validIndex = int.TryParse(onlyLastChar.ToString(), out maybeIndex);
            if (validIndex)
            {
                builderIndex = maybeIndex;
            }
        }
    }
    public override void SaveToFile()
    {
        BuilderDataObject data = new BuilderDataObject();
        data.placeables = new BuilderPlaceable[CurrentActivePlaceables.Count];

        // The first pass counts the non-cuff toggles, so the array size matches what the second
        // pass writes.
        var toggleLength = 0;
        foreach (var toggle in CurrentActiveToggles)
        {
            if (toggle.Key == "Cuff Color" || toggle.Key == "Cuff Design")
            {
                continue;
            }
            toggleLength++;
        }
        data.toggles = new BuilderToggle[toggleLength];

        for (int i = 0; i < CurrentActivePlaceables.Count; i++)
        {
            BuilderPlaceable completePlaceable = new BuilderPlaceable();
            completePlaceable.PrefabName = CurrentActivePlaceables[i].name;
            completePlaceable.XPosition = CurrentActivePlaceables[i].transform.localPosition.x;
            completePlaceable.YPosition = CurrentActivePlaceables[i].transform.localPosition.y;
            // Only the z euler angle and the x component of local scale are stored.
            completePlaceable.Rotation = CurrentActivePlaceables[i].transform.eulerAngles.z;
            completePlaceable.Scale = CurrentActivePlaceables[i].transform.localScale.x;
            var spriteRend = CurrentActivePlaceables[i].GetComponent<SpriteRenderer>();
            // Saved without sortingNumberOffset, which AddPlaceable adds again on load.
            completePlaceable.SortingNumber = spriteRend.sortingOrder - sortingNumberOffset;
            completePlaceable.flipX = spriteRend.flipX;
            completePlaceable.flipY = spriteRend.flipY;
            data.placeables[i] = completePlaceable;
        }

        int togglesCounter = 0;
        // Cuff entries are skipped here because on load the cuff is restored from
        // CustomStockingString.
        foreach (KeyValuePair<string, GameObject> toggle in CurrentActiveToggles)
        {
            if (toggle.Key == "Cuff Color" || toggle.Key == "Cuff Design")
            {
                continue;
            }
            BuilderToggle completeToggle = new BuilderToggle();
            completeToggle.category = toggle.Key;
            completeToggle.item = toggle.Value.name;
            Debug.Log("Saving toggle " + toggle.Key + "  " + toggle.Value.name);
            data.toggles[togglesCounter] = completeToggle;
            togglesCounter++;
        }

        var stockingToggleHandler = TogglesHandler as StockingDecoratorToggleHandler;
        data.CustomStockingString = stockingToggleHandler.GetCustomStockingString();

        var dataString = JsonUtility.ToJson(data);
        // Saves to jsonFilename plus .json in the persistent data folder; for example,
        // StockingData2 becomes StockingData2.json. The file is overwritten on each save.
        File.WriteAllText(
            Application.persistentDataPath + "/" + jsonFilename + ".json",
            dataString);
    }



    public override bool ToggleOrSelectOn(string category, string item, bool selectMode)
    {
        // other names the cuff part paired with the category. For any other category it equals the
        // category, and the paired removal below is skipped.
        var other = category;
        if (category == "Cuff Color")
        {
            other = "Cuff Design";
        }
        else if (category == "Cuff Design")
        {
            other = "Cuff Color";
        }

        GameObject objectBeingChanged;
        string fixedKey;
        // Any existing entry is found regardless of case and removed by its stored key, so the Add
        // below does not clash with it.
        if (CurrentActiveTogglesContainsKey_CaseInsensitive(category, out objectBeingChanged, out fixedKey))
        {
            UnityEngine.Object.Destroy(objectBeingChanged);
            CurrentActiveToggles.Remove(fixedKey);
        }

        // also clear the cuff parts together
        if (category == "Cuff Color" || category == "Cuff Design")
        {
            if (CurrentActiveTogglesContainsKey_CaseInsensitive(other, out objectBeingChanged, out fixedKey))
            {
                UnityEngine.Object.Destroy(objectBeingChanged);
                CurrentActiveToggles.Remove(fixedKey);
            }
        }

        var gameObject = TogglesHandler.AddToggle(category, item);

        // A null from AddToggle leaves the category empty, yet the method still returns true.
        if (gameObject != null)
        {
            Debug.Log("Adding to current active toggles " + category + "  " + item);
            CurrentActiveToggles.Add(category, gameObject);
        }


        return true;
    }

    /// <summary>
    /// Maps the stored edit-key value StockingData1, 2 or 3 to a lowercase sprite prefix. It falls
    /// back to stocking1_ when the key is missing or holds any other value.
    /// </summary>
    public string GetStockingPrefix()
    {
        var editKey = builderInfo.builderEditKey;

        var stockingData = "Stocking1_";
        if (PlayerPrefs.HasKey(editKey))
        {
            stockingData = PlayerPrefs.GetString(editKey);
        }
        else
        {
            return "stocking1_";
        }

        switch(stockingData)
        {
            case "StockingData1":
                return "stocking1_";
            case "StockingData2":
                return "stocking2_";
            case "StockingData3":
                return "stocking3_";
            default:
                return "stocking1_";
        }


    }

    public override void BuildFromFile()
    {

        // A missing or blank file leaves only the defaults in place.
        if (!File.Exists(Application.persistentDataPath + "/" + jsonFilename + ".json"))
        {
            return;
        }
        string jsonData = File.ReadAllText(Application.persistentDataPath + "/" + jsonFilename + ".json");
        if (string.IsNullOrWhiteSpace(jsonData))
        {
            return;
        }
        Debug.Log("Building from file " + jsonFilename + " with data:\n" + jsonData);

        BuilderDataObject json = JsonUtility.FromJson<BuilderDataObject>(jsonData);
        for (int i = 0; i < json.placeables.Length; i++)
        {
            AddPlaceable(json.placeables[i].PrefabName,
                json.placeables[i].XPosition,
                json.placeables[i].YPosition,
                json.placeables[i].Rotation,
                json.placeables[i].Scale,
                json.placeables[i].SortingNumber,
                json.placeables[i].flipX,
                json.placeables[i].flipY
                );
        }

        // Saved toggles are all restored with SelectOn, whatever type they were first applied
        // with.
        for (int i = 0; i < json.toggles.Length; i++)
        {
            SelectOn(json.toggles[i].category, json.toggles[i].item);
        }

        var customStockingString = json.CustomStockingString;
        if (!string.IsNullOrEmpty(customStockingString))
        {
            Debug.Log("Custom stocking string found: " + customStockingString);
            // The string is split on underscores, and parts 1 and 2 become the design and colour
            // items, so it needs at least three parts. For a_b_c, b is the design and c the
            // colour.
            var split = customStockingString.Split('_');
            SelectOn("Cuff Design", split[1]);
            SelectOn("Cuff Color", split[2]);
        }

    }
}
