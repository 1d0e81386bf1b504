/*
 * Builds a snowman placeable by cloning the shared PlaceableBase prefab under the placeables
 * parent and giving it the sprite named by prefabName.
 */
using UnityEngine;

public class SnowmanBuilderPlaceableHandler : BuilderPlaceableHandler
{
    public override GameObject CreatePlaceableObject(string prefabName)
    {
        GameObject placeable = GameObject.Instantiate(builderManager.PlaceablesOptions.Find(x => x.name == "PlaceableBase"), builderManager.PlaceablesParent.transform);
        // Resources.Load returns null when no sprite has this name, which leaves the renderer
        // blank.
        placeable.GetComponent<SpriteRenderer>().sprite = (Resources.Load<Sprite>("Images/Builders/KiteBuilder/Placeables/" + prefabName));
        placeable.transform.GetChild(0).gameObject.SetActive(false);
        return placeable;
    }
}
