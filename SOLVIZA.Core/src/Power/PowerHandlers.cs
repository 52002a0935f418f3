namespace SOLVIZA.Core.Power
{
    /// <summary>
    /// Raised with the new battery readings.
    /// </summary>
    public delegate void OnBatteryStatusInfoChangedHandler(object sender, BatteryStatusInfo batteryStatus);

    /// <summary>
    /// Raised when the adapter (AC) comes or goes.
    /// </summary>
    public delegate void OnACPowerStatusChangedEventHandler(object sender, bool isACOnline);

    /// <summary>
    /// Raised when the battery comes or goes.
    /// </summary>
    public delegate void OnBatteryPowerStatusChangedEventHandler(object sender, bool isBatteryOnline);

    /// <summary>
    /// Raised with true when the device goes to standby, false when it wakes.
    /// </summary>
    public delegate void OnPowerToStandByHandler(bool isStandBy);

    /// <summary>
    /// Asked before the device sleeps; cancel keeps it awake.
    /// </summary>
    public delegate void OnPowerToSleepedHandler(out bool cancel);

    /// <summary>
    /// Raised when the device wakes from sleep.
    /// </summary>
    public delegate void OnPowerToSleepResumedHandler(out bool cancel);

    /// <summary>
    /// Asked before the device shuts down; cancel keeps it on.
    /// </summary>
    public delegate void OnPowerToShutdownHandler(out bool cancel);
}
