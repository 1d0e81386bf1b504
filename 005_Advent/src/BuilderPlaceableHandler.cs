/*
 * Base for placeable creators; Awake caches the BuilderManager sharing its GameObject for
 * subclasses.
 */
using UnityEngine;

public abstract class BuilderPlaceableHandler : MonoBehaviour
{
    protected BuilderManager builderManager;

    public virtual void Awake()
    {
        builderManager = GetComponent<BuilderManager>();
    }

    public abstract GameObject CreatePlaceableObject(string prefabName);
}
