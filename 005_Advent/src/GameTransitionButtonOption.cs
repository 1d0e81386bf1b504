/// <summary>
/// Which buttons a day card shows: play the day's game, get started with its activity, or only
/// replay the video.
/// </summary>
public enum GameTransitionButtonOption
{
    PLAY_GAME,
    GET_STARTED,
    JUST_VIDEO
}
