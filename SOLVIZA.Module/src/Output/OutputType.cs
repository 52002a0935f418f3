namespace SOLVIZA.Module.Output
{
    /// <summary>
    /// What an output is doing; OutputManager keeps it. The names the parts use for one state are
    /// aliases of one value.
    /// </summary>
    public enum OutputType
    {
        Normal,
        ProcessOutput,
        AutoStepRunning,
        AutoStepPause,
        SlopeRunning,
        SlopePause,
        Manual,
        Fixed,
        Pulse,

        None = Normal,
        PV = Normal,
        Source = Normal,
        Active = Normal,
        AutoStepingNoOut = AutoStepRunning,
        AutoSteping = AutoStepPause,
        AutoTest = AutoStepRunning,
        SlopeRun = SlopeRunning,
        Slope = SlopeRunning,
        LimitVariation = SlopePause,
        E1Pulse = SlopeRunning,
        E2Pulse = SlopePause
    }
}
