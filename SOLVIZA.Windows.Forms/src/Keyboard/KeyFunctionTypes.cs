namespace SOLVIZA.Windows.Forms.Keyboard
{
    /// <summary>
    /// The characters of the keyboard's function keys, as ucKeypad handles them: CAPS toggles
    /// the case, SYM opens the symbols, CHINESE toggles the input language.
    /// </summary>
    public enum KeyFunctionTypes
    {
        Backspace = 8,
        Enter = 13,
        CAPS = 15,
        CHINESE = 17,
        SYM = 19,
        Space = 32,
    }
}
