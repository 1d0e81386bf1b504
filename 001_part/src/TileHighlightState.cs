/// <summary>
/// The tint a Mahjong tile shows.
/// </summary>
public enum TileHighlightState
{
    Normal,
    Selected,
    Hint,
    Incorrect,
    Correct,
    Hidden
}
