/*
 * Builds a kite placeable by cloning the option named "PlaceableBase" under the placeables parent.
 * It gives the clone the sprite loaded from the kite placeables resource folder plus prefabName,
 * and hides its first child.
 */
using UnityEngine;

public class KiteBuilderPlaceableHandler : BuilderPlaceableHandler
{
   public override GameObject CreatePlaceableObject(string prefabName)
    {
        GameObject placeable = GameObject.Instantiate(builderManager.PlaceablesOptions.Find(
        delegate (GameObject x) { return x.name == "PlaceableBase"; }),
        builderManager.PlaceablesParent.transform, false);
        
        placeable.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/Builders/KiteBuilder/Placeables/" + prefabName);
        placeable.transform.GetChild(0).gameObject.SetActive(false);

        return placeable;
    }    
}
