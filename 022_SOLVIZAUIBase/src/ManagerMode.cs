namespace SOLVIZA.UI.Base
{
    /// <summary>
    /// Values are implicit and follow declaration order, so inserting a member shifts every later
    /// value.
    /// </summary>
    public enum ManagerMode
    {
        Home,
        Calibrator,
        Meter,
        DataLogger,
        Task,
        ChannelCalibration,
        HARTCommunicator,
        PACommunicator,
        FFCommunicator,
        AnologTransmitter,
        AirTightness,
        MutilChannelController,
        CalDD
    }
}
