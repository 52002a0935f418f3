using SOLVIZA.Module.Base;

namespace SOLVIZA.Module
{
    /// <summary>
    /// These are the steps an external channel implements; each Do method reports success as a
    /// bool. ExternalModules reads the status to choose the next step.
    /// </summary>
    public interface IExternalChannel
    {
        int MaxFailerCount { get; }
        int RunningPollingInterval { get; }
        ModuleStatus ModuleStatus { get; }
        void SetModuleStatus(ModuleStatus status);
        bool DoHandShake();
        bool DoInitialize();
        bool DoConnect();
        bool DoOnlineWork();
        bool DoOfflineWork();
    }
}
