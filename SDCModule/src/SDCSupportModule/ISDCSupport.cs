namespace SDCModule.SDCSupportModule
{
    /// <summary>
    /// Communication with the device, handed in by the program (SDCCommSupport).
    /// </summary>
    public interface ISDCCommunicationSupport
    {
        SendCommandSyncEventHandler SendCommandSyncEvent { get; set; }
        HandleCommRetrySyncEventHandler HandleCommRetrySyncEvent { get; set; }
        NotifyCommErrorResponseCodeSyncEventHandler NotifyCommErrorResponseCodeSyncEvent { get; set; }
        NotifyErrorResponseCodeSyncEventHandler NotifyErrorResponseCodeSyncEvent { get; set; }
        NotifyHostNoResponseSyncEventHandler NotifyHostNoResponseSyncEvent { get; set; }
        NotifyUIAbnormalDeviceStatusSyncEventHandler NotifyUIAbnormalDeviceStatusSyncEvent { get; set; }
    }

    /// <summary>
    /// Method dialogs of the DD's methods.
    /// </summary>
    public interface ISDCMethodSupport
    {
        CloseMethodDialogSyncEventHandler CloseMethodDialogSyncEvent { get; set; }
        ConstructMethodDialogSyncEventHandler ConstructMethodDialogSyncEvent { get; set; }
        ConstructMethodMenuSyncEventHandler ConstructMethodMenuSyncEvent { get; set; }
        ShowMethodsDataSyncEventHandler ShowMethodsDataSyncEvent { get; set; }
        VariableChangeWarningSyncEventHandler VariableChangeWarningSyncEvent { get; set; }
        GetUIImageSizeSyncEventHandler GetUIImageSizeSyncEvent { get; set; }
        GetUIStringSizeSyncEventHandler GetUIStringSizeSyncEvent { get; set; }
        NotifyMethodExecutingEventHandler NotifyMethodExecutingEvent { get; set; }
    }

    /// <summary>
    /// Needs no registration with the engine.
    /// </summary>
    public interface ISDCThreadSupport
    {
    }

    /// <summary>
    /// The engine's log, handed in by the program (SDCLogSupport).
    /// </summary>
    public interface ISDCLogSupport
    {
        GeneralLogEventHandler GeneralLogEvent { get; set; }

        void LogSetup();

        void LogExit();

        void GeneralLog(int channel, string logString);
    }

    /// <summary>
    /// File support is not registered (SDCModule.RegisterFileSupport).
    /// </summary>
    public interface ISDCFileSupport
    {
    }

    /// <summary>
    /// Bits of the engine's log channel mask (SDCMacro's UI_LOG, CONST_LOG_INFO and
    /// CONST_LOG_ERROR); ChannelOff switches logging off.
    /// </summary>
    public enum SDC_GENERAL_LOG
    {
        ChannelOff = 0,
        ChannelResource = (int)SDCMacro.UI_LOG,
        ChannelDebug = (int)SDCMacro.CONST_LOG_INFO,
        ChannelError = (int)SDCMacro.CONST_LOG_ERROR,
    }
}
