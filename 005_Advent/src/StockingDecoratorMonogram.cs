// The monogram names shared by the stocking decorator's toggle and tray handlers: a monogram item
// is numbered ("monogram3") while its sprites are lettered ("monogram_C").

public partial class StockingDecoratorToggleHandler
{
    static string GetMonogramLeter(string item) => StockingDecoratorTrayHandler.GetMonogramLeter(item);
}

public partial class StockingDecoratorTrayHandler
{
    /// <summary>"monogramN" (N from 1 to 26) gives "monogram_" and the Nth letter; a name already
    /// lettered (a saved toggle, "monogram_C") is kept.</summary>
    public static string GetMonogramLeter(string item)
    {
        string number = System.Text.RegularExpressions.Regex.Replace(item, "[^0-9]", "");
        return number.Length == 0 ? item : "monogram_" + ConvertNumberToLetter(int.Parse(number));
    }
}
