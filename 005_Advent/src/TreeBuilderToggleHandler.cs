using System.Linq;
using DTT.MiniGame;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.U2D;

public class TreeBuilderToggleHandler : BuilderToggleHandler
{
    #region Object Reference Caching
    /// <summary>
    /// Shared by all instances, so the toggles sheet loads once per run.
    /// </summary>
    public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    public static HashSet<string> loadedSheets = new HashSet<string>();

    public override void Awake()
    {
        base.Awake();
        LoadSpritesFromSheetToCache("Images/Builders/Tree/toggles_sheet");
    }
    #endregion

    public override GameObject AddToggle(string category, string item)
    {
        // Upper case so the category matches the cases in GetSpriteKey.
        category = category.ToUpper();   // need this for GetSpriteKey matching
        GameObject spawnedItem = Object.Instantiate(
            builderManager.TogglesOptions.Find(x => x.name == "ToggleBase"), 
            builderManager.TogglesParent.transform, false);
        
        // NOTE: Children are enabled/disabled in the parent tray script.
        // The default for all trays is to have the first child present. This is the 'None' state for the controls array.
        // When the whole tray is displayed, it will display the whole tray's controls array, not just the item selected
        // If you enter the tray by tapping on its button, it will not display any controls until you choose an option

        spawnedItem.name = item;
        // An unknown key gives a null sprite, so the toggle is made but shows nothing.
        spawnedItem.gameObject.GetComponent<SpriteRenderer>().sprite 
            = LoadSprite(GetSpriteKey(category, item));

        return spawnedItem;
    }
    #region Optimization Methods
    public virtual void LoadSpritesFromSheetToCache(params string[] spriteSheetPaths){
        foreach(string path in spriteSheetPaths){
            if(loadedSheets.Contains(path)) continue; // loaded
            Sprite[] sheet = Resources.LoadAll<Sprite>(path);
            foreach(Sprite sprite in sheet)
                if(!spriteCache.ContainsKey(sprite.name))
                    spriteCache.Add(sprite.name, sprite);
            loadedSheets.Add(path);
        }
    }
    #endregion

    /// <summary>
    /// Key is category stem, builder index, dash, item, e.g. LIGHTS, index 2, item "3" gives
    /// "lights_tree2-3"; other categories have an empty stem.
    /// </summary>
    public string GetSpriteKey(string category, string item)
    {
        var categoryKey = "";
        category = category.ToUpper();
        switch (category)
        {
            case "GARLAND":
                categoryKey = "garland_tree";
                break;
            case "LIGHTS":
                categoryKey = "lights_tree";
                break;
        }
        return $"{categoryKey}{builderManager.builderIndex}-{item}";
    }

    #region Cache Accessor Methods
    public Sprite LoadSprite(string name){
        if(spriteCache.TryGetValue(name, out var sprite))
            return sprite;
        return null;
    }
    #endregion
}
