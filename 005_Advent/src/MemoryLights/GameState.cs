namespace MemoryLights
{
    /// <summary>
    /// Whose turn it is. Startup until a round begins; ComputerTurn while the sequence plays;
    /// PlayerTurn while the player repeats it; PlayerOne/PlayerTwo take turns in the Multi mode;
    /// End once the round is over.
    /// </summary>
    public enum GameState
    {
        Startup,
        ComputerTurn,
        PlayerTurn,
        PlayerOne,
        PlayerTwo,
        End
    }

    /// <summary>The four modes picked on the selection panel; the name is shown as the mode text.</summary>
    public enum GameMode
    {
        Classic,
        Timed,
        Memory,
        Multi
    }
}
