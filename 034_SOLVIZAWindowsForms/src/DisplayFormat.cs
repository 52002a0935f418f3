namespace SOLVIZA.Windows.Forms
{
    /// <summary>What a progress control writes beside its bar.</summary>
    public enum DisplayFormat
    {
        Value,
        Percentage,
        Time,
        /// <summary>Nothing beside the bar (021 ISplashingProgressPopup).</summary>
        Transverse,
    }
}
