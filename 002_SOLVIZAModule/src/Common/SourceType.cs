namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// What a source board or a current output module reports it is doing: off, a constant output
    /// or a ramp (slope).
    /// </summary>
    public enum SourceType
    {
        SourceOff,
        Normal,
        Slope,
        IRTD,

        Unknown = SourceOff,
        NoSource = SourceOff,
        Const = Normal,
        AI = Normal,
        SourceRamp = Slope,
        Sensor = Slope
    }
}
