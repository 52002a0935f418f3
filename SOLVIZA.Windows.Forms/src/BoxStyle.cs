namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// The keypad a text box works with: a numeric pad (digits, ".", "+/-", "Exp", "Back",
    /// "Clear", "Left", "Right") or a keyboard (any text, backspace as char 8 or "Back").
    /// </summary>
    public enum BoxStyle
    {
        Numberic,
        Text,
        TextBox = Text,
        DialogMultiply = Text,
        Square = Numberic, Line = Numberic, BottomLine = Numberic, DOT = Numberic, SunkenThick = Numberic,
    }
}
