/*
 * Creates snowman toggle objects whose sprites come from a sprite sheet cached in static tables.
 * AddToggle first makes sure the Snowman toggles sheet is cached and picks a toggle prefab by
 * category. It then turns the item's digits into a sprite key such as snowman_hat12 and looks that
 * key up in the cache, with item number 0 mapped to an empty sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using alverio.advent.lib;
using UnityEngine;

public class SnowmanBuilderToggleHandler : BuilderToggleHandler
{
    /// <summary>
    /// Static, so the sprite cache and the set of loaded sheets are shared by every handler
    /// instance.
    /// </summary>
    public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    public static HashSet<string> loadedSheets = new HashSet<string>();
    private GameObject defaultCrossbar;
    private string emptySpritePath = "Images/Builders/Kite/Toggles/empty";

    public override void Awake()
    {
        base.Awake();
    }
    public override GameObject AddToggle(string category, string item)
    {
        var jsonFilename = builderManager.JsonFilename;
        LoadSpritesFromSheetToCache("Images/Builders/Snowman/Toggles");

        category = category.ToLower();
        // Keeps only the digits of the item name: "Hat_12" gives "12", and a name without digits
        // gives an empty string.
        var n = Regex.Replace(item, "[^0-9]", "");
        var spritePath = "";
        // Uses the first toggle option whose name contains the lowercased category.
        var toggle = GameObject.Instantiate(builderManager.TogglesOptions.FirstOrDefault(x => x.name.Contains(category)), builderManager.TogglesParent.transform);
        var imageRenderer = toggle.GetComponent<SpriteRenderer>();
        // Only the exact string "0" selects the empty sprite; "00" goes through the sheet lookup
        // instead.
        if(n == "0")
        {
            spritePath = emptySpritePath;
            imageRenderer.sprite = Resources.Load<Sprite>(spritePath);
        }
        else
        {
            // For category hats and n = 12 the key is snowman_hat12. An unknown category yields
            // just the digits, and a key missing from the cache gives a null sprite.
            spritePath = GetSpriteKey(category, n) + n;
            imageRenderer.sprite = LoadSprite(spritePath);
        }

        Debug.Log("Added toggle [" + category + "]  " + spritePath);

        // Naming the instance after the item lets the item be read back from the object.
        toggle.name = item;
        return toggle;
    }

    public virtual void LoadSpritesFromSheetToCache(params string[] spriteSheetPaths)
    {
        foreach(var path in spriteSheetPaths)
        {
            // Each sheet path is loaded only once. Where two sprites share a name, the first one
            // cached is kept.
            if (!loadedSheets.Contains(path))
            {
                Debug.Log("LoadSpritesFromSheetToCache " + path);
                Sprite[] spritesInSheet = Resources.LoadAll<Sprite>(path);
                foreach (var sprite in spritesInSheet)
                {
                    if (!spriteCache.ContainsKey(sprite.name))
                    {
                        spriteCache.Add(sprite.name, sprite);
                    }
                }
                loadedSheets.Add(path);
            }
        }

    }

    public string GetSpriteKey(string category, string itemIndex)
    {
        switch (category)
        {
            case "buttons":
                return "snowman_button";
            case "hats":
                return "snowman_hat";
            case "glasses":
                return "snowman_glasses";
            case "scarves":
                return "snowman_scarf";
            case "tops":
                return "snowman_shirt";
            case "props":
                return "snowman_prop";
            default:
                return String.Empty;
        }
    }

    public Sprite LoadSprite(string name)
    {
        Sprite spr;

        if (spriteCache.TryGetValue(name, out spr))
        {
            return spr;
        }

        return null;

    }
}
