/*
 * Spawns tree placeables by cloning the "PlaceableBase" option and giving it a sprite found by
 * name in a static cache. The cache and the loaded-sheet set are shared by all instances, so each
 * sheet loads once per run.
 */
using System.Linq;
using DTT.MiniGame;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.U2D;

public class TreeBuilderPlaceableHandler : BuilderPlaceableHandler
{
    #region Object Reference Caching
    public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    public static HashSet<string> loadedSheets = new HashSet<string>();

    public override void Awake()
    {
        base.Awake();
        LoadSpritesFromSheetToCache("Images/Builders/Tree/placeables_sheet");
    }
    #endregion

    public override GameObject CreatePlaceableObject(string prefabName)
    {
        GameObject newItem = Object.Instantiate(
            builderManager.PlaceablesOptions.Find(x => x.name == "PlaceableBase"), 
            builderManager.PlaceablesParent.transform, false);


        // LoadSprite returns null for an unknown name, so the clone is left with no sprite.
        newItem.gameObject.GetComponent<SpriteRenderer>().sprite = LoadSprite(prefabName);

        return newItem;
    }

    #region Optimization Methods
    public virtual void LoadSpritesFromSheetToCache(params string[] spriteSheetPaths){
        foreach(string path in spriteSheetPaths){
            if(loadedSheets.Contains(path)) continue; // loaded
            // If two sprites share a name, the first one cached is kept.
            Sprite[] sheet = Resources.LoadAll<Sprite>(path);
            foreach(Sprite sprite in sheet)
                if(!spriteCache.ContainsKey(sprite.name))
                    spriteCache.Add(sprite.name, sprite);
            loadedSheets.Add(path);
        }
    }
    #endregion
    
    #region Cache Accessor Methods
    public Sprite LoadSprite(string name){
        if(spriteCache.TryGetValue(name, out var sprite))
            return sprite;
        return null;
    }
    #endregion
}
