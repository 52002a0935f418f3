namespace SOLVIZA.Windows.Forms
{
    /// <summary>What a progress control writes beside its bar.</summary>
    public enum DisplayFormat
    {
        Value,
        Percentage,
        Time,
        Percent = Percentage,
        /// <summary>No text beside the bar.</summary>
        Transverse,
    }
}
