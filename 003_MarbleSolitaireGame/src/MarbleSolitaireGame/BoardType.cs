/*
 * Chooses the board layout; Normal is the first member, so it is the default.
 */
namespace MarbleSolitaireGame
{
    public enum BoardType
    {
        Normal,
        Diamond
    }
}
