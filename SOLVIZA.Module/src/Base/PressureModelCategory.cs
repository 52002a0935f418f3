namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// The model of a pressure module, as its probe answer tells.
    /// </summary>
    public enum PressureModelCategory
    {
        Unkown,
        APM,
        DPI130,
        DPI150,
        DPI400,
        DPS,
        DualRangeMetal,
        HFEXT2006,
        HFEXT2016,
        HFEXT2026,
        PC273,
        PMK,
        SELMETRA700,
        SELMETRA750
    }
}
