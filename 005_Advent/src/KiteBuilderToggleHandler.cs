/*
 * Puts kite parts on screen. AddToggle turns a category and an item name into a sprite object
 * under the toggles parent, using one of three sources: a color-tinted base sprite from an atlas,
 * an empty sprite for item 0, or a numbered sprite from a per-kite sheet kept in static caches.
 * The kite type comes from the digits in the builder's JSON filename and picks both atlas keys and
 * sheet paths. A black default crossbar is created lazily and shown whenever no crossbar color is
 * chosen, including when KiteBuilderManager removes one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.U2D;

public class KiteBuilderToggleHandler : BuilderToggleHandler
{
    /// <summary>
    /// Values run from 0 to 4 because filename digits 1 to 5 are reduced by one. For example,
    /// digits "3" give 2, which is Kite.
    /// </summary>
    public enum KiteType
    {
        Butterfly = 0,
        House = 1,
        Kite = 2,
        Snoopy = 3,
        Tree = 4,
    }

    /// <summary>
    /// Indexed directly by item number for top, bottom and crossbar, so it needs an entry for each
    /// index used, including 0.
    /// </summary>
    public List<Color> colorTable;
    public KiteType kiteType;
    /// <summary>
    /// Created on the first AddOrRemoveDefaultCrossbar call and reused after that.
    /// </summary>
    private GameObject defaultCrossbar;
    private SpriteAtlas colorBaseAtlas;
    private string emptySpritePath = "Images/Builders/Kite/Toggles/empty";

    /// <summary>
    /// Both collections are static, so sprites and loaded sheet paths are shared by all instances.
    /// When names collide, the first sprite loaded under a name is kept.
    /// </summary>
    public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    public static HashSet<string> loadedSheets = new HashSet<string>();

    public override void Awake()
    {
        base.Awake();
        colorBaseAtlas = Resources.Load<SpriteAtlas>("Images/Builders/Kite/Toggles/ColorBaseAtlas");
    }

    private void OnDestroy()
    {
        Resources.UnloadAsset(colorBaseAtlas);
    }

    public override GameObject AddToggle(string category, string item)
    {
        // the kite number comes from the digits of the loaded json file name
        string kiteNumber = Regex.Replace(builderManager.JsonFilename, "[^0-9]", "");
        // Every digit in the filename is joined before parsing, and a filename with no digits
        // makes int.Parse throw.
        kiteType = (KiteType)(int.Parse(kiteNumber) - 1);
        LoadSpritesFromSheetToCache("Images/Builders/Kite/Toggles/" + kiteType.ToString());

        category = category.ToLower();
        string itemIndex = Regex.Replace(item, "[^0-9]", "");
        string itemBaseName = GetItemBaseNameFromCategory(category);
        string spriteKey = "";

        // Picks the first toggle prefab whose name contains the lowercased category. The Contains
        // test is case-sensitive, so prefab names must use lowercase for these parts.
        GameObject toggle = Instantiate(builderManager.TogglesOptions.FirstOrDefault(x => x.name.Contains(category)),
            builderManager.TogglesParent.transform, false);
        SpriteRenderer spriteRenderer = toggle.GetComponent<SpriteRenderer>();

        // The tint check comes before the item-0 check, so item 0 of top, bottom or crossbar still
        // shows the atlas sprite tinted with colorTable[0].
        if (ItemBaseIsTintable(itemBaseName))
        {
            // Atlas keys are lowercased, so Kite plus "_top" looks up "kite_top".
            spriteKey = kiteType.ToString() + "_" + itemBaseName;
            spriteRenderer.sprite = colorBaseAtlas.GetSprite(spriteKey.ToLower());
            TintBasedOnIndex(spriteRenderer, int.Parse(itemIndex));
        }
        else if (itemIndex == "0")
        {
            spriteKey = emptySpritePath;
            spriteRenderer.sprite = Resources.Load<Sprite>(spriteKey);
        }
        else
        {
            // For example, Kite, "sticker" and "12" give "kite_sticker12". A name missing from the
            // cache leaves the sprite null. An unknown category has an empty base name and gives
            // "kite_12".
            spriteKey = GetSpriteKey(itemBaseName, itemIndex);
            spriteRenderer.sprite = LoadSprite(spriteKey);
        }

        // Called for every toggle, but only the crossbar base name changes the default crossbar.
        AddOrRemoveDefaultCrossbar(itemBaseName, int.Parse(itemIndex), false);
        Debug.Log("Added toggle [" + category + "]  " + spriteKey);
        AdjustSpriteRenderer(spriteRenderer);
        // The toggle is named after the item because KiteBuilderManager compares an active
        // toggle's name with the item to detect reselection.
        toggle.name = item;
        return toggle;
    }

    public void AddOrRemoveDefaultCrossbar(string itemBaseName, int itemIndex, bool clearCrossbar = false)
    {
        if (defaultCrossbar == null)
        {
            GameObject crossbar = Instantiate(builderManager.TogglesOptions.FirstOrDefault(x => x.name.Contains("crossbar")),
                builderManager.TogglesParent.transform, false);
            SpriteRenderer crossbarRenderer = crossbar.GetComponent<SpriteRenderer>();
            // One sorting step below the prefab's own order, so a chosen crossbar toggle from the
            // same prefab draws over it.
            crossbarRenderer.sortingOrder -= 1;
            string crossbarKey = kiteType.ToString() + "_crossbar";
            crossbarRenderer.sprite = colorBaseAtlas.GetSprite(crossbarKey.ToLower());
            crossbarRenderer.color = Color.black;
            AdjustSpriteRenderer(crossbarRenderer);
            defaultCrossbar = crossbar;
        }

        if (itemBaseName == "crossbar")
        {
            // Index 0 or a forced clear shows the default crossbar, and any other crossbar color
            // hides it.
            if (itemIndex == 0 || clearCrossbar)
            {
                defaultCrossbar.SetActive(true);
                return;
            }
            defaultCrossbar.SetActive(false);
        }
    }

    private bool ItemBaseIsTintable(string itemBaseName)
    {
        if (itemBaseName == "top" || itemBaseName == "bottom" || itemBaseName == "crossbar")
        {
            return true;
        }
        return false;
    }

    private void TintBasedOnIndex(SpriteRenderer spriteRenderer, int colorIndex)
    {
        spriteRenderer.color = colorTable[colorIndex];
    }

    private void AdjustSpriteRenderer(SpriteRenderer renderer)
    {
    }

    /// <summary>
    /// Checks run in this order, and a category matching none returns an empty string, which is not
    /// tintable.
    /// </summary>
    private string GetItemBaseNameFromCategory(string category)
    {
        if (category.Contains("top_color"))
        {
            return "top";
        }
        if (category.Contains("bottom_color"))
        {
            return "bottom";
        }
        if (category.Contains("top_pattern"))
        {
            return "toppattern";
        }
        if (category.Contains("bottom_pattern"))
        {
            return "bottompattern";
        }
        if (category.Contains("crossbar_color"))
        {
            return "crossbar";
        }
        if (category.Contains("stickers"))
        {
            return "sticker";
        }
        if (category.Contains("bows"))
        {
            return "bow";
        }
        if (category.Contains("tails"))
        {
            return "tail";
        }
        return string.Empty;
    }

    public virtual void LoadSpritesFromSheetToCache(params string[] spriteSheetPaths)
    {
        foreach (string sheetPath in spriteSheetPaths)
        {
            // Because the set is static, a sheet loaded by any instance or earlier scene is
            // skipped here.
            if (loadedSheets.Contains(sheetPath))
            {
                continue;
            }

            Debug.Log("LoadSpritesFromSheetToCache " + sheetPath);
            foreach (Sprite sprite in Resources.LoadAll<Sprite>(sheetPath))
            {
                if (!spriteCache.ContainsKey(sprite.name))
                {
                    spriteCache.Add(sprite.name, sprite);
                }
            }
            loadedSheets.Add(sheetPath);
        }
    }

    public string GetSpriteKey(string category, string itemIndex)
    {
        return kiteType.ToString().ToLower() + "_" + category + itemIndex;
    }

    public Sprite LoadSprite(string name)
    {
        Sprite sprite;
        // Returns null for names not in the cache instead of loading them.
        if (spriteCache.TryGetValue(name, out sprite))
        {
            return sprite;
        }
        return null;
    }
}
