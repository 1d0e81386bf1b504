/// <summary>
/// The board layout the next deal uses. GameManager builds layout 0, 1 or 2 from Selection, and
/// each layout keeps its own best time ("MAHJONGBEST_" + Selection).
/// </summary>
public static class MahjongBoard
{
    public enum boardSel
    {
        First,
        Second,
        Third
    }

    public static int Selection = (int)boardSel.First;
}
