/*
 * Serializable records for a saved builder creation. Each holds placed prefabs with position,
 * rotation, scale, sort number and flips, category and item toggle pairs, and a custom stocking
 * string. Subclasses add a vase sorting index or a biscuit version.
 */
using System;

[Serializable]
public class BuilderToggle
{
    public string category;
    public string item;
}

[Serializable]
public class BuilderPlaceable
{
    public float XPosition;
    public float YPosition;
    public float Rotation;
    public float Scale;
    public int SortingNumber;
    public bool flipX;
    public bool flipY;
    public string PrefabName;
}

[Serializable]
public class BuilderDataObject
{
    public BuilderPlaceable[] placeables;
    public BuilderToggle[] toggles;
    public string CustomStockingString;
}

[Serializable]
public class FlowerBuilderDataObject: BuilderDataObject
{
    public int vaseSortingIndex;
}

[Serializable]
public class BiscuitDecoratorDataObject: BuilderDataObject
{
    public int biscuitVersion;
}
