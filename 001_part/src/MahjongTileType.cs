/// <summary>
/// The tile faces: three suits of nine, four winds, three dragons, four flowers and four seasons.
/// GameManager deals four tiles of each and finds each face's sprite by the value's name.
/// </summary>
public enum MahjongTileType
{
    Bamboo1, Bamboo2, Bamboo3, Bamboo4, Bamboo5, Bamboo6, Bamboo7, Bamboo8, Bamboo9,
    Character1, Character2, Character3, Character4, Character5, Character6, Character7, Character8, Character9,
    Dot1, Dot2, Dot3, Dot4, Dot5, Dot6, Dot7, Dot8, Dot9,
    EastWind, SouthWind, WestWind, NorthWind,
    RedDragon, GreenDragon, WhiteDragon,
    Plum, Orchid, Chrysanthemum, BambooFlower,
    Spring, Summer, Autumn, Winter
}
