namespace SOLVIZA.Core.Settings
{
    /// <summary>
    /// The unit a timeout is shown in; Never for no timeout.
    /// </summary>
    public enum TimeOutUnit
    {
        Never,
        Second,
        Seconds,
        Minute,
        Minutes,
        Hour,
        Hours
    }
}
