namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// How a running point's reading index changed.
    /// </summary>
    public enum RunningPointActionType
    {
        Increase,
        Decrease
    }
}
