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
        CalDD,
        // The names the other parts use for the same modes.
        Normal = Home,
        Measure = Calibrator,
        Source = Calibrator,
        Both = Calibrator,
        Calibration = Calibrator,
        // 019's SCPI serves its calibrator commands in this mode: the calibrator screen's.
        Maintenance = Calibrator,
        Setup = ChannelCalibration,
        CalibrationT3E5Auto = ChannelCalibration,
        Hart = HARTCommunicator,
        HartCommuniator = HARTCommunicator,
        HartAutomatic = CalDD
    }
}
