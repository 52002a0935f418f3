namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// What a source board or a current output module reports it is doing: no ramp (off or a
    /// constant output: the live data's flag clear; the slope managers take Normal and Unknown as
    /// "the ramp has stopped") or a ramp (slope: the flag set, with the ramp's stage, state and
    /// count, which 018 tests as IRTD).
    /// </summary>
    public enum SourceType
    {
        SourceOff,
        Slope,

        Unknown = SourceOff,
        NoSource = SourceOff,
        Normal = SourceOff,
        Const = SourceOff,
        AI = SourceOff,
        SourceRamp = Slope,
        Sensor = Slope,
        IRTD = Slope
    }
}
