/*
 * Creates each placeable by cloning the option named PlaceableBase under PlaceablesParent, giving
 * it the sprite loaded by name from the wreath placeables resource folder, and hiding its first
 * child.
 */
using UnityEngine;

public class WreathBuilderPlaceableHandler : BuilderPlaceableHandler
{
    //Is used to instantiate a new or existing ornament
    public override GameObject CreatePlaceableObject(string prefabName)
    {
        GameObject placeableObjectToCreate = Instantiate(builderManager.PlaceablesOptions.Find(x => x.name == "PlaceableBase"), builderManager.PlaceablesParent.transform, false);

        placeableObjectToCreate.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Images/Builders/WreathBuilder/Placeables/" + prefabName);
        placeableObjectToCreate.transform.GetChild(0).gameObject.SetActive(false);
        return placeableObjectToCreate;
    }
}
