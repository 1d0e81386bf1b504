/*
 * Creates each sampler ornament by cloning the MaskedPlaceableBase option under the placeables
 * parent. It then swaps in the sprite loaded by prefab name from the Sampler placeables resources
 * folder.
 */
using UnityEngine;

// creates placeables/Ornaments in Sampler Builder
public class SamplerBuilderPlaceableHandler : BuilderPlaceableHandler
{

    public override GameObject CreatePlaceableObject(string prefabName)
    {
        GameObject newPlaceableButton = Instantiate(
            builderManager.PlaceablesOptions.Find(x => x.name == "MaskedPlaceableBase"),
            builderManager.PlaceablesParent.transform,
            false);

        newPlaceableButton.gameObject.GetComponent<SpriteRenderer>().sprite =
            Resources.Load<Sprite>("Images/Builders/Sampler/Placeables/" + prefabName);

        return newPlaceableButton;
    }
}
