namespace SOLVIZA.Module.Functions
{
    /// <summary>
    /// The filter of a channel: DataFilter computes each kind.
    /// </summary>
    public enum FilterType
    {
        Average,
        FirstOrder,
        SplineLine
    }
}
