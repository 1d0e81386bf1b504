/*
 * Builds the layered icing art on a biscuit. Three sprite atlases are loaded on Start and unloaded
 * on destroy. Each toggle clones "ToggleBase" and takes its sprite from the atlas for its
 * category, keyed by the current biscuit index and the item.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.U2D;

public class BiscuitDecoratorBuilderToggleHandler : BuilderToggleHandler
{
    private SpriteAtlas frostingAtlas;
    private SpriteAtlas icingAtlas;
    private SpriteAtlas outlineAtlas;

    void Start()
    {
        frostingAtlas = Resources.Load<SpriteAtlas>("Images/Toggles/Frosting_SpriteAtlas");
        icingAtlas = Resources.Load<SpriteAtlas>("Images/Toggles/Icing_SpriteAtlas");
        outlineAtlas = Resources.Load<SpriteAtlas>("Images/Toggles/Outline_SpriteAtlas");
    }

    void OnDestroy()
    {
        Resources.UnloadAsset(frostingAtlas);
        Resources.UnloadAsset(icingAtlas);
        Resources.UnloadAsset(outlineAtlas);
    }

    public override GameObject AddToggle(string category, string item)
    {
        EventManager.instance.DispatchEvent(BiscuitDecoratorGameManager.MOVE_MADE_EVENT, new BuilderEventData());
        // Upper-casing makes the category match below case-insensitive.
        category = category.ToUpper();

        GameObject spriteBase = Instantiate(builderManager.TogglesOptions.Find(x => x.name == "ToggleBase"), builderManager.TogglesParent.transform, false);

        var spriteRenderer = spriteBase.gameObject.GetComponent<SpriteRenderer>();
        // The object's name is the item, which the builder manager later saves as the toggle's
        // item.
        spriteBase.name = item;

        switch (category)
        {
            case "FROSTING":
                // Sprite key example: builderIndex 2 with item "x" gives "cookie2_x".
                spriteRenderer.sprite = frostingAtlas.GetSprite(string.Format("cookie{0}_{1}", builderManager.builderIndex, item));
                break;
            case "ICING":
                spriteRenderer.sprite = icingAtlas.GetSprite(string.Format("cookie{0}_{1}", builderManager.builderIndex, item));
                // Icing and outline are raised one sorting step above the base order, so they draw
                // over frosting.
                spriteRenderer.sortingOrder += 1;
                break;
            case "ICINGOUTLINE":
                spriteRenderer.sprite = outlineAtlas.GetSprite(string.Format("cookie{0}_{1}", builderManager.builderIndex, item));
                spriteRenderer.sortingOrder += 1;
                break;
            default:
                return null;
        }

        return spriteBase;
    }
}
