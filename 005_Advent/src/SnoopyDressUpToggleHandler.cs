/*
 * Creates dress-up toggle objects from sprite atlases. A category's atlas is loaded once into a
 * static name-to-sprite cache, and the toggle template whose name contains the category is cloned.
 * The clone's sprite is looked up as a per-category base name plus the item's digits, and a
 * missing sprite falls back to an empty sprite from Resources. The cache and the loaded-sheet set
 * are static, so all instances share them and they outlive scene loads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class SnoopyDressUpToggleHandler : BuilderToggleHandler
{
    /// <summary>
    /// Keyed by sprite name with any (Clone) suffix removed; the first sprite seen for a name wins.
    /// </summary>
    public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    /// <summary>
    /// Atlas resource paths already copied into spriteCache, so each atlas is read only once.
    /// </summary>
    public static HashSet<string> loadedSheets = new HashSet<string>();

    string emptySpritePath = "Images/Builders/SnoopyDressUp/Toggles/empty";
    string basePath = "Images/Builders/SnoopyDressUp/";


    public override void Awake()
    {
        base.Awake();
    }

    public override GameObject AddToggle(string category, string item)
    {
        string jsonFilename = builderManager.JsonFilename;

        // The category is made plural before the atlas path is built. For example, Hat becomes
        // Hats, giving Images/Builders/SnoopyDressUp/Toggles/Hats, while props stays props.
        if (category.EndsWith("s") == false) { category = category + "s"; }
        string largeSpritePath = basePath + "Toggles/" + category; //OUR ASSETS ARE IN A DIFFERENT FOLDER THAN WHAT'S IN THE JSON :(

        LoadSpritesFromSheetToCache(largeSpritePath);

        // Lowercased only after the atlas path is built, so template matching and base names use
        // lowercase.
        category = category.ToLower();
        // Keeps only the digits, so hat12 gives 12, and with the base name hat the lookup key
        // becomes hat12.
        string item_number = Regex.Replace(item, "[^0-9]", "");
        string item_name_in_sheet = GetItemBaseNameFromCategory(category);

        string spritePath = "";

        // Clones the first template whose name contains the lowercase category, such as hats.
        GameObject toggleItemGo = Instantiate(builderManager.TogglesOptions.FirstOrDefault(x => x.name.Contains(category)), builderManager.TogglesParent.transform, false);
        SpriteRenderer toggleItemRenderer = toggleItemGo.GetComponent<SpriteRenderer>();
        spritePath = item_name_in_sheet + item_number;
        toggleItemRenderer.sprite = LoadSprite(spritePath);

        // Names with no cached sprite, including categories with no base name, end up here and
        // show the empty sprite.
        if (toggleItemRenderer.sprite == null) //fallback on clear sprite
        {
            spritePath = emptySpritePath;
            toggleItemRenderer.sprite = Resources.Load<Sprite>(spritePath);
        }

        toggleItemGo.name = item;

        return toggleItemGo;
    }

    public virtual void LoadSpritesFromSheetToCache(params string[] spriteSheetPaths)
    {
        foreach (string spriteSheetPath in spriteSheetPaths)
        {
            if (!loadedSheets.Contains(spriteSheetPath))
            {
                UnityEngine.U2D.SpriteAtlas atlas = Resources.Load<UnityEngine.U2D.SpriteAtlas>(spriteSheetPath);
                Sprite[] sprites = new Sprite[atlas.spriteCount];
                // GetSprites fills the array with clones, which is why (Clone) is stripped from
                // the names before caching.
                atlas.GetSprites(sprites);

                foreach (Sprite sprite in sprites)
                {
                    if (spriteCache.ContainsKey(sprite.name.Replace("(Clone)", "")) == false)
                    {
                        spriteCache.Add(sprite.name.Replace("(Clone)", ""), sprite);
                    }
                }
                // A sheet is marked as loaded only after all of its sprites are cached.
                loadedSheets.Add(spriteSheetPath);
            }
        }
    }

    /// <summary>
    /// Maps a lowercase category to the sprite name prefix used in the atlases. The first matching
    /// substring wins, and no match returns an empty string.
    /// </summary>
    private string GetItemBaseNameFromCategory(string category)
    {
        if (category.Contains("top"))
        {
            return "top";
        }
        else if (category.Contains("bottom"))
        {
            // Bottom sprites keep the plural prefix, as in bottoms3, unlike top.
            return "bottoms";
        }
        else if (category.Contains("hat"))
        {
            return "hat";
        }
        else if (category.Contains("scarves"))
        {
            return "scarf";
        }
        else if (category.Contains("footwear"))
        {
            return "footwear";
        }
        else if (category.Contains("face"))
        {
            return "face";
        }
        else if (category.Contains("glasses"))
        {
            return "glasses";
        }
        else if (category.Contains("mustache"))
        {
            return "mustache";
        }
        else if (category.Contains("props"))
        {
            return "prop";
        }
        else if (category.Contains("background"))
        {
            return "background";
        }
        else if (category.Contains("frame"))
        {
            return "frame";
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns null on a cache miss, and AddToggle turns that into the empty sprite.
    /// </summary>
    public Sprite LoadSprite(string name)
    {
        Sprite result;
        if (spriteCache.TryGetValue(name, out result))
        {
            return result;
        }
        return null;
    }
}
