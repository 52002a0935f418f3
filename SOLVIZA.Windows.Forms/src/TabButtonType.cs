namespace SOLVIZA.Windows.Forms
{
    /// <summary>The place of a tab button in its row, which decides its rounded corners.</summary>
    public enum TabButtonType
    {
        Left,
        Middle,
        Right,
    }
}
