/// <summary>
/// Whether a Tri-Peaks game has a bonus card location, whose play adds to the combo.
/// </summary>
public enum BonusCards {
    OFF,
    ON
}
