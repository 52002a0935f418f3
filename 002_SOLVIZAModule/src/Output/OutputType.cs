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
        AutoStepingNoOut,
        SlopeRunning,
        SlopePause,
        Manual,
        Fixed,
        PV,
        Pulse,
        E1Pulse,
        E2Pulse,

        None = Normal,
        Source = Normal,
        Active = Normal,
        AutoSteping = AutoStepRunning,
        AutoTest = AutoStepRunning,
        SlopeRun = SlopeRunning,
        Slope = SlopeRunning,
        LimitVariation = SlopePause
    }
}
