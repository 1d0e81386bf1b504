#nullable enable


namespace SolitaireEngine
{
  /// <summary>
  /// GameInfo -- this structure is read in from the solitaire txt file to determine the title, path etc.
  /// </summary>
  public class
  GameInfo
  {
    /// <summary>
    /// Fields filled from the game description file. width and height are the layout bounds that
    /// VerifyGame checks stacks against.
    /// </summary>
    public string? path;
    public string? title;
    public string? type;

    public float width;
    public float height;
  }

}
