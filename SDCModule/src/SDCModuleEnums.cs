namespace SDCModule
{
    /// <summary>
    /// Life cycle of the module. The engine reports Start while it loads the device, the module
    /// ends a start in Online (success, the connecting form's Setup) or Started (failure, the
    /// connecting form's Complete), and a close goes through Closing to Closed.
    /// </summary>
    public enum SDCModuleOperatingState
    {
        Closed = 0,
        eModuleNotConnected = Closed,
        StartingUp = 1,
        Start = StartingUp,
        eModuleConnecting = StartingUp,
        Started = 2,
        Complete = Started,
        Online = 3,
        Setup = Online,
        eModuleReady = Online,
        ModuleStarted = Online,
        Closing = 4,
    }

    /// <summary>
    /// Bits of the result code a start reports, the same bits as the SDCMacro error codes.
    /// </summary>
    public enum SDCModuleOperatingResultCode : uint
    {
        Success = 0,
        LogSupport = SDCMacro.SDCMODULE_REGISTER_LOG_SUPPORT_ERROR,
        ThreadSupport = SDCMacro.SDCMODULE_REGISTER_THREAD_SUPPORT_ERROR,
        CommunicationSupport = SDCMacro.SDCMODULE_REGISTER_COMMUNICATION_SUPPORT_ERROR,
        MethodSupport = SDCMacro.SDCMODULE_REGISTER_METHOD_SUPPORT_ERROR,
        FileSupport = SDCMacro.SDCMODULE_REGISTER_FILE_SUPPORT_ERROR,
        StartSDCDLLFailed = SDCMacro.START_SDCDLL_ERROR,
        WaitThreadRightTimeout = SDCMacro.SDCMODULE_NOT_GET_THREADEVENT,
        WaitThreadRightFailed = SDCMacro.SDCMODULE_THREADEVENT_INVALID,
        NoResponse = SDCMacro.SDCMODULE_REGISTER_SDCMODULE_SUPPORT_ERROR,
    }

    /// <summary>
    /// How the engine opens the device: online over HART, or offline from the DD's defaults;
    /// LoadConfigure while parameter sets are loaded into an online device.
    /// </summary>
    public enum DeviceEditMode
    {
        Online = 0,
        OnLine = Online,
        eDeviceOnline = Online,
        Normal = Online,
        Offline = 1,
        eDeviceOffline = Offline,
        EDITMODE_OFFLINE = Offline,
        OfflineEdit = Offline,
        SINGLE_EDIT_MODE = 2,
        LoadConfigure = 3,
    }

    public enum UploadVarMenuMode
    {
        Unknown = 0,
        Online,
        HartOffline,
        File,
        UploadVar,
    }

    public enum ReadCriticalParamsSatus : byte
    {
        Idle = 0,
        Start = 1,
        Complete = 2,
    }

    /// <summary>
    /// Values of SDCModule.SendUploadVarFlag while parameter sets are sent or read.
    /// </summary>
    public enum HART_COMMAND_TYPE : byte
    {
        NONE = 0,
        SEND = 1,
        RENEW_VAR = 2,
    }
}
