/// <summary>
/// The ski game's run state, kept in SkiGameController.gameStateType.
/// </summary>
public enum GameStateType
{
    GameRunning
}
