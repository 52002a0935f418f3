namespace SOLVIZA.Module.CurrentClamp
{
    /// <summary>
    /// Auto is 0xA, so the values are not contiguous indices.
    /// </summary>
    public enum CurrentClampRangeModule
    {
        Range25 = 0,
        Range100 = 1,
        Auto = 0xA
    }
}
