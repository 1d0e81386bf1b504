namespace SolitaireEngine
  {
  /// <summary>
  /// How a stack fans its cards: down the board (tableaux) or to the right (waste, reserve).
  /// </summary>
  public enum StackOrientation
    {
    Vertical,
    Horizontal
    }
  }
