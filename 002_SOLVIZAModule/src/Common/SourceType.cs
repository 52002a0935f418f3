namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// What a source board or a current output module reports it is doing: no source (off; the
    /// slope managers take Normal and Unknown as "the ramp has stopped"), a constant output or a
    /// ramp (slope).
    /// </summary>
    public enum SourceType
    {
        SourceOff,
        Const,
        Slope,
        IRTD,

        Unknown = SourceOff,
        NoSource = SourceOff,
        Normal = SourceOff,
        AI = Const,
        SourceRamp = Slope,
        Sensor = Slope
    }
}
