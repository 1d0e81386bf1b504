/*
 * Base for toggle creators; Awake caches the sibling BuilderManager, which treats a null AddToggle
 * result as nothing added.
 */
using UnityEngine;

public abstract class BuilderToggleHandler : MonoBehaviour
{
    protected BuilderManager builderManager;

    public virtual void Awake()
    {
        builderManager = GetComponent<BuilderManager>();
    }

    // Returns the newly created toggle object
    public abstract GameObject AddToggle(string category, string item);
}
