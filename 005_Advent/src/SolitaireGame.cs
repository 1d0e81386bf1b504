/// <summary>
/// Which solitaire a SolitaireComponent plays; set in the scene. NOTASSIGNED stops the game at
/// start, and UNKNOWN games are never cached.
/// </summary>
public enum SolitaireGame {
    NOTASSIGNED,
    UNKNOWN,
    TRIPEAKS,
    KLONDIKE,
    SPIDER
}
