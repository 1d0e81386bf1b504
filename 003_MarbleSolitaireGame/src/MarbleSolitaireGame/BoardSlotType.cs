/*
 * Classifies a board slot as Blocked, Normal or Special; Blocked is zero, so an unset value means
 * Blocked.
 */
namespace MarbleSolitaireGame
{
    public enum BoardSlotType
    {
        Blocked = 0,
        Normal = 1,
        Special = 2
    }
}
