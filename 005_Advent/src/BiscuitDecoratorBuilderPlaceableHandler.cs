/*
 * Creates each placed decoration by cloning the placeables option named "PlaceableBase" under the
 * placeables parent and giving it the sprite Images/Icons/Sprinkles/<prefabName> from Resources.
 */
using UnityEngine;

public class BiscuitDecoratorBuilderPlaceableHandler : BuilderPlaceableHandler
{
    public override GameObject CreatePlaceableObject(string prefabName)
    {
        GameObject spriteBase = Instantiate(builderManager.PlaceablesOptions.Find(x => x.name == "PlaceableBase"), builderManager.PlaceablesParent.transform, false);
        spriteBase.gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/Icons/Sprinkles/" + prefabName);
        return spriteBase;
    }
}
