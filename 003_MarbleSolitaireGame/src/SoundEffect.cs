/// <summary>
/// Names six sound effects; Click, the first, has value zero.
/// </summary>
public enum SoundEffect
{
    Click,
    Deal,
    MoveCard,
    Shuffle,
    Win,
    Loss,
}
