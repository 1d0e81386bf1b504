using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public partial class StockingDecoratorTrayHandler : SnoopyDressUpTrayHandler
{
    

    public override void FillAllMenus(List<string> togglesToTurnOn)
    {
        foreach (BuilderTrayHandler.BuilderMenuTray menuTray in menuTrays)
        {
            Debug.Log("Filling tray " + menuTray.name);
            BuilderTrayHandler.CategoryButtonInfo info = menuTray.categoryInfo;

            FillToggleMenus(menuTray, 
                info.maxSpriteIndex, info.resourcePath, 
                info.spriteNameTemplate, 
                info.categoryName, 
                togglesToTurnOn);
        }
    }

    /// <summary>
    /// Starts at index 0 instead of 1 so the first entry, a None option, is a button as well.
    /// </summary>
    void FillToggleMenus(BuilderTrayHandler.BuilderMenuTray tray, int lastSpriteIndex, string resourcePath, string spriteNameTemplate, string category, List<string> togglesToTurnOn)
    {
        // Stocking version of method is different because it allows us to add a None option for several categories
        var itemMenu = tray.menuObject.GetComponent<ItemScrollMenu>();
        RectTransform menuContent = itemMenu.ScrollingContent.content;

        for(int i = 0, spriteIndex = 0; i <= lastSpriteIndex; i++, spriteIndex++){
            GameObject item = AddToggleTrayButton(spriteIndex, resourcePath, spriteNameTemplate, category, togglesToTurnOn, menuContent.gameObject, true);
            if (item != null)
            {
                // Only buttons that were made get the sound, so a null entry is skipped instead of
                // throwing.
                item.GetComponent<Button>().onClick.AddListener(() => {

                    EventManager.instance.DispatchEvent(KiteBuilderSoundEvents.TrayCycle);
                });
            }
        }
    }

    /// <summary>
    /// Same mapping as the toggle handler: 1 to 26 gives 'A' to 'Z', anything else 'A'.
    /// </summary>
    public static char ConvertNumberToLetter(int number){
        if (number < 1 || number > 26)
        {
            return 'A'; // Default to 'A' for numbers outside the valid range
        }

        int asciiValue = 'A' + (number - 1);
        return (char)asciiValue;
    }

    public override Sprite LoadIconSprite(string path, string spriteName, bool resourcePathIsSpriteSheet)
    {
        // Monogram icons are renamed before the key is built, so "monogram0" always maps to
        // "monogram_0".
        if (spriteName.Contains("monogram"))
        {
           
            if (spriteName.Contains("monogram0") == false)
            {
                spriteName = GetMonogramLeter(spriteName);
            }
            else
            {
                spriteName = "monogram_0";
            }
        }
        string spriteKey = path + "/" + spriteName;
        

        // if the resourcepath is a spritesheet the individual sprites won't be in the cache so they need to be loaded.
        if (resourcePathIsSpriteSheet)
        {
            // The whole atlas is read only when the requested key is missing; a key that is in no
            // atlas loads it again each call.
            if (!builderIconSprites.ContainsKey(spriteKey))
            {
                // Collect references to each of the sprites in the sheet.
                var sheet = Resources.Load<UnityEngine.U2D.SpriteAtlas>(path);
                Sprite[] sprites = new Sprite[sheet.spriteCount];
                sheet.GetSprites(sprites);

                // Add those references to the sprite dictionary to cache them.
                foreach (Sprite sprite in sprites)
                {
                    // Keys carry the atlas path, so sprites with the same name in different
                    // atlases do not clash.
                    string _spriteName = path + "/" + sprite.name.Replace("(Clone)", "");
                    if (!builderIconSprites.ContainsKey(_spriteName))
                        builderIconSprites.Add(_spriteName, sprite);
                }
            }

            if (builderIconSprites.ContainsKey(spriteKey))
            {
                return builderIconSprites[spriteKey];
            }

            // A sprite missing from the atlas gives null rather than falling back to a separate
            // file.
            return null;
        }
   
        
        // Not a sprite sheet so get the sprite file
        return Resources.Load<Sprite>(spriteKey);
    }

}
