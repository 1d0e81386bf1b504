using DTT;
using DTT.MiniGame;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Advent.Core;
using UnityEngine;
using UnityEngine.U2D;

public partial class StockingDecoratorToggleHandler : BuilderToggleHandler
{
#region Object Reference Caching
    /// <summary>
    /// Sprite names map to sprites across every instance, so a sheet loaded by one handler serves
    /// all later ones; the first sprite seen with a name wins.
    /// </summary>
    public static Dictionary<string, Sprite> spriteCache = new Dictionary<string, Sprite>();
    /// <summary>
    /// Paths already read into spriteCache, so each atlas is loaded once per run no matter how
    /// often a category is added.
    /// </summary>
    public static HashSet<string> loadedSheets = new HashSet<string>();
#endregion

private string emptySpritePath = "Images/Builders/StockingDecorator/Toggles/empty";
private string basePath = "Images/Builders/StockingDecorator/";

/// <summary>
/// Current cuff and colour are kept separately because a cuff sprite name needs both; each add
/// method updates one and reads the other.
/// </summary>
public string CurrentCuff = "cuff1";
public string CurrentCuffColor = "color1";
/// <summary>
/// When non-empty this replaces the manager's stocking prefix in every sprite path built below.
/// </summary>
public string prefixOverride = ""; 

public override void Awake() {
    base.Awake();
}

    // Method to generate custom stocking string in the pattern sc#
    public string GetCustomStockingString()
    {
        // Reference to the builder manager to get the stocking prefix
        StockingDecoratorBuilderManager manager = builderManager as StockingDecoratorBuilderManager;
        
        // Get the stocking prefix from the manager
        string prefix = manager.GetStockingPrefix();
        
        // Construct the custom string using the prefix, current cuff, and current cuff color
        string customString = prefix + CurrentCuff + "_" + CurrentCuffColor;

        // Return the constructed string
        return customString;
    }

/// <summary>
/// Builds the cuff sprite for a chosen colour on the current cuff, e.g. prefix "sc1", cuff "cuff2",
/// item "Color 3" gives key "sc1cuff2_color3".
/// </summary>
public GameObject AddCuffColor(string category, string item) {

    Debug.Log("Stocking Add cuff color " + category + "  " + item);

    string jsonFilename = builderManager.JsonFilename;
    // Automatically appends an 's' to the category name so we don't have to in our calling convention.
    if (category.EndsWith("s") == false) category += "s";
    // The atlas is looked up by the current cuff's name, not the category, so the cuff must be set
    // before its colours can resolve.
    LoadSpritesFromSheetToCache(basePath + "Toggles/" + CurrentCuff);
    category = category.ToLower();

    // Gets the numbers out of our item strings because we hard code them with text for ease of use when setting and getting.
    string itemNumber = Regex.Replace(item, "[^0-9]", "");
    string itemBaseName = GetItemBaseNameFromCategory(category);

    string spritePath = "";

    // Creates a dupe of the first child from our option prefab container.
    GameObject spawnedItem = Object.Instantiate(builderManager.TogglesOptions.FirstOrDefault(x => x.name.ToLower().Contains(category)), builderManager.TogglesParent.transform, false);

    // Gets the stocking prefix from the stocking builder mode, or over ridden
    string stockingSpritePrefix = (builderManager as StockingDecoratorBuilderManager).GetStockingPrefix();
    if (prefixOverride != "")
    {
        stockingSpritePrefix = prefixOverride;
    }

    // Reference the sprite renderer component of the spawned item.
    var spriteRenderer = spawnedItem.GetComponent<SpriteRenderer>();

    // An item with no digits gives "_color" with nothing after it, which misses the cache and
    // falls through to the empty sprite.
    spritePath = stockingSpritePrefix + CurrentCuff + "_color" + itemNumber;
    spriteRenderer.sprite = LoadSprite(spritePath);
    
    // A missing key leaves the sprite null, so a placeholder is shown instead of an invisible
    // toggle.
    if (spriteRenderer.sprite == null)
    {
        spritePath = emptySpritePath;
        spriteRenderer.sprite = Resources.Load<Sprite>(spritePath);
    }

    // Rename the final object so the object structure scene viewer can see the graphic better.
    spawnedItem.name = item;
    // Stored after the sprite is built, so the next AddCuff pairs its design with this colour.
    CurrentCuffColor = "color" + itemNumber;
    return spawnedItem;

    }



/// <summary>
/// Builds a cuff design sprite in the current colour, e.g. prefix "sc1", item "cuff2", colour
/// "color3" gives "sc1cuff2_color3".
/// </summary>
public GameObject AddCuff(string category, string item) {

    string jsonFilename = builderManager.JsonFilename;
    // Automatically appends an 's' to the category name so we don't have to in our calling convention.
    if (category.EndsWith("s") == false) category += "s";
    // The atlas path uses the item string itself, so item must match an atlas name under Toggles.
    LoadSpritesFromSheetToCache(basePath + "Toggles/" + item);
    category = category.ToLower();

    // Gets the numbers out of our item strings because we hard code them with text for ease of use when setting and getting.
    string itemNumber = Regex.Replace(item, "[^0-9]", "");
    string itemBaseName = GetItemBaseNameFromCategory(category);

    string spritePath = "";

    // Creates a dupe of the first child from our option prefab container.
    GameObject spawnedItem = Object.Instantiate(builderManager.TogglesOptions.FirstOrDefault(x => x.name.ToLower().Contains(category)), builderManager.TogglesParent.transform, false);

    // Gets the stocking prefix from the stocking builder mode, or over ridden
    string stockingSpritePrefix = (builderManager as StockingDecoratorBuilderManager).GetStockingPrefix();
    if(prefixOverride != "")
    {
        stockingSpritePrefix = prefixOverride;
    }


    // Reference the sprite renderer component of the spawned item.
    var spriteRenderer = spawnedItem.GetComponent<SpriteRenderer>();


    spritePath = stockingSpritePrefix + itemBaseName + itemNumber + "_" + CurrentCuffColor;
    Debug.Log("Cuff sprite path " +spritePath);
    spriteRenderer.sprite = LoadSprite(spritePath);

    if (spriteRenderer.sprite == null)
    {
        spritePath = emptySpritePath;
        spriteRenderer.sprite = Resources.Load<Sprite>(spritePath);
    }

    // Rename the final object so the object structure scene viewer can see the graphic better.
    spawnedItem.name = item;
    // Normalised to "cuff" plus digits whatever text the item held, so later colour lookups use a
    // stable name.
    CurrentCuff = "cuff" + itemNumber;
    return spawnedItem;
}


/// <summary>
/// Maps 1 to 'A' through 26 to 'Z'; anything outside that range also gives 'A', e.g. 3 gives 'C'
/// and 0 gives 'A'.
/// </summary>
public static char ConvertNumberToLetter(int number)
{
    if (number < 1 || number > 26)
    {
        return 'A'; 
    }

    int asciiValue = 'A' + (number - 1);
    return (char)asciiValue;
}


/// <summary>
/// Cuff categories go to their own builders because their sprite names combine design and colour.
/// </summary>
public override GameObject AddToggle(string category, string item) {

    if (category == "Cuff Design")
    {
        return AddCuff(category, item);
    }

    if (category == "Cuff Color")
    {
        return AddCuffColor(category, item);
    }
    
    if (category == "Monogram")
    {

            // Add Monogram Color
            if(item.Contains("monogram0") == false)
            {
                item = GetMonogramLeter(item);
            }
            else{
                return null;
            }
    }

    string jsonFilename = builderManager.JsonFilename;
    // Automatically appends an 's' to the category name so we don't have to in our calling convention.
    if (category.EndsWith("s") == false) category += "s";

    // The atlas path uses the category after the 's' is added but before lowering, so atlas names
    // must match that casing.
    LoadSpritesFromSheetToCache(basePath + "Toggles/" + category);
    category = category.ToLower();

    // Gets the numbers out of our item strings because we hard code them with text for ease of use when setting and getting.
    string itemNumber = Regex.Replace(item, "[^0-9]", "");
    string itemBaseName = GetItemBaseNameFromCategory(category);

    string spritePath = "";

    // Creates a dupe of the first child from our option prefab container.
    GameObject spawnedItem = Object.Instantiate(builderManager.TogglesOptions.FirstOrDefault(x => x.name.ToLower().Contains(category)), builderManager.TogglesParent.transform, false);

    // Gets the stocking prefix from the stocking builder mode, or over ridden
    string stockingSpritePrefix = (builderManager as StockingDecoratorBuilderManager).GetStockingPrefix();
    if (prefixOverride != "")
    {
        stockingSpritePrefix = prefixOverride;
    }


    // Reference the sprite renderer component of the spawned item.
    var spriteRenderer = spawnedItem.GetComponent<SpriteRenderer>();


    // A category with no known base name gives an empty base, so the key is just prefix plus
    // digits.
    spritePath = stockingSpritePrefix + itemBaseName + itemNumber;
    if (category == "monograms")
    {
        // Monograms use the whole converted item instead of base name plus number.
        spritePath = stockingSpritePrefix + item;
    }

    spriteRenderer.sprite = LoadSprite(spritePath);

    if (spriteRenderer.sprite == null)
    {
        spritePath = emptySpritePath;
        spriteRenderer.sprite = Resources.Load<Sprite>(spritePath);
    }

    // Rename the final object so the object structure scene viewer can see the graphic better.
    spawnedItem.name = item;
    return spawnedItem;
}

/// <summary>
/// Atlases must exist at the given path; a path that has been loaded is skipped even if new sprites
/// were added later.
/// </summary>
public virtual void LoadSpritesFromSheetToCache(params string[] spriteSheetPaths){
        foreach(string path in spriteSheetPaths){
            if(loadedSheets.Contains(path)) continue; // loaded
            var sheet = Resources.Load<SpriteAtlas>(path);
            
            // Collect references to each of the sprites in the sheet.
            Sprite[] sprites = new Sprite[sheet.spriteCount];
            sheet.GetSprites(sprites);

            // Add those references to the sprite dictionary to cache them.
            foreach(Sprite sprite in sprites)
            if(!spriteCache.ContainsKey(sprite.name.Replace("(Clone)", "")))
                spriteCache.Add(sprite.name.Replace("(Clone)", ""), sprite);

            // Mark sheet as loaded.
            loadedSheets.Add(path);
        }
    }

    /// <summary>
    /// Matching is by substring on the lowered, pluralised category, so the order matters: "cuff
    /// designs" and "cuff colors" both give "cuff".
    /// </summary>
    private string GetItemBaseNameFromCategory(string category)
    {
        if (category.Contains("stocking colors"))
            return "stocking_color";
        else if (category.Contains("patterns"))
            return "pattern";
        else if (category.Contains("cuff designs"))
            return "cuff";
        else if( category.Contains("cuff colors"))
            return "cuff";
        else if (category.Contains("monograms"))
            return "monogram";
        else if (category.Contains("stickers"))
            return "sticker";     
        else if (category.Contains("toe"))
            return "toe-heel_color";
        else if (category.Contains("stuffers"))
            return "stuffer";
        // Unknown categories get an empty base name instead of failing.
        return string.Empty;
    }


/// <summary>
/// Returns null on a cache miss so callers can fall back to the empty sprite.
/// </summary>
public Sprite LoadSprite(string name){
        if(spriteCache.TryGetValue(name, out var sprite))
            return sprite;
        return null;
    }

}
