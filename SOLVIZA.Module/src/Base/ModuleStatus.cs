namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// The state of a module. ExternalModules walks a port through UnDefine, Detected, Initialized,
    /// Online and UnDefineNotConnect; the other names the parts use are aliases of those states or
    /// states of their own.
    /// </summary>
    public enum ModuleStatus
    {
        UnDefine,
        Detected,
        Initialized,
        Online,
        UnDefineNotConnect,
        Offline,
        Error,
        Shutdown,
        Handshaked,
        Initializing,
        Configurating,
        PowerOff,
        Sleeping,
        Uploading,
        Stabilizated,
        ModuleInfoReady,
        NoCurrentOutput,
        NoTransducerFound,

        Unknown = UnDefine,
        None = UnDefine,
        NULL = UnDefine,
        UnInitialized = UnDefine,
        OnLine = Online,
        ONLINE = Online,
        Running = Online,
        Active = Online,
        Normal = Online,
        Ready = Online,
        ModuleReady = Online,
        OffLine = Offline,
        Disconnect = Offline,
        Disconnected = Offline
    }
}
