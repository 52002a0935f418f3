namespace SOLVIZA.Windows.Forms
{
    /// <summary>The mark drawn at the end of a list item.</summary>
    public enum ListItemStyle
    {
        None,
        Next,
        Radio,
        Check,
        Custom,
    }
}
