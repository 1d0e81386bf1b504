/// <summary>
/// Names the game's sound cues, with Click numbered zero and each later value one higher.
/// </summary>
public enum SoundEffect
{
    Click = 0,
    Deal,
    MoveCard,
    Shuffle,
    Win,
    Loss,
    Undo,
    Redo,
    MoveCardFail,
    NewGame,
    Hint
}
