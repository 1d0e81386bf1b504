/// <summary>
/// The kinds of wear the sprite-list snowman builder dresses, one sprite list and renderer each;
/// names match the keys it saves.
/// </summary>
public enum SnowmanSpriteType
{
    Beard,
    Clothes,
    Coat,
    Extras,
    Eyewear,
    Gloves,
    Hat,
    Neckwear
}
