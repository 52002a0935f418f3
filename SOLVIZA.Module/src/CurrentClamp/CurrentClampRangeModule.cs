namespace SOLVIZA.Module.CurrentClamp
{
    /// <summary>
    /// Auto is 0xA, so the values are not contiguous indices.
    /// </summary>
    public enum CurrentClampRangeModule
    {
        Range25 = 0,
        Range100 = 1,
        Auto = 0xA,
        // The clamp model that 022's measure menu offers no self-calibration for; this module never reports it.
        CC6280_P4000 = 0xB
    }
}
