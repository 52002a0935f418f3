using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.Module.ElectricM.Hart;

namespace SOLVIZA.Module.ElectricM
{
    /// <summary>
    /// The current channel's resolution changed.
    /// </summary>
    public delegate void OnChannelResolutionChangedEventHandler(ElectricityM electricity, int digits, int decimals);
    /// <summary>
    /// The current channel's reading went over or back into its range.
    /// </summary>
    public delegate void OnChannelOverrangeChangedEventHandler(ElectricityM electricity, bool isOverrange);
    /// <summary>
    /// The current channel's over-range alarm changed.
    /// </summary>
    public delegate void OnChannelOverrangeAlarmChangedEventHandler(ElectricityM electricity, bool isOverrangeAlarm);
    /// <summary>
    /// The current channel has a new process value.
    /// </summary>
    public delegate void OnChannelProcessValueChangedEventHandler(ElectricityM electricity);
    /// <summary>
    /// A feature of the current channel (filter, scale, statistic, tare) started or stopped.
    /// </summary>
    public delegate void OnChannelFeatureTypeChangedEventHandler(FeatureType type, bool isRunning);
    /// <summary>
    /// Another channel became current.
    /// </summary>
    public delegate void OnChannelChangedEventHandler(ElectricityM electricity);
    /// <summary>
    /// The board's 24 V loop power was switched.
    /// </summary>
    public delegate void OnLoopPowerEnabledChangedEventHandler(ElectricityM electricity, bool loopPowerEnabled);
    /// <summary>
    /// Asks the board whether its loop power is on.
    /// </summary>
    public delegate bool OnGetLoopPowerEnabledEventHandler();
}

namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// The switch changed its status; actions holds the switch actions recorded with it.
    /// </summary>
    public delegate void OnSwitchStatusChangedEventHandler(SwitchStatus status, SwitchAction[] actions);
}

namespace SOLVIZA.Module.ElectricM.Hart
{
    /// <summary>
    /// A HART device was connected (connect true) or let go.
    /// </summary>
    public delegate void OnDeviceConnectedEventHandler(HartUniversalDevice device, bool connect);
    /// <summary>
    /// The HART process item read from the device changed.
    /// </summary>
    public delegate void OnHartProcessItemChangedEventHandler(HartUniversalDevice device, HartProcessItem item);
    /// <summary>
    /// The polling moved on to another HART address.
    /// </summary>
    public delegate void OnHartPollingAddressChangedEventHandler(int address);
    /// <summary>
    /// A device of the given type went offline.
    /// </summary>
    public delegate void OnNotifyDeviceOfflineEvetHandler(string deviceType);
}
