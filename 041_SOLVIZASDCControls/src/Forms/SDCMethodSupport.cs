using SDCModule.SDCSupportModule;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// The method support the program hands to the module: it holds the method callbacks that
    /// the module registers with the engine, and follows whether a method is running.
    /// </summary>
    public class SDCMethodSupport : ISDCMethodSupport
    {
        public SDCMethodSupport()
        {
            NotifyMethodExecutingEvent = delegate(bool isExecuting) { IsMethodExecuting = isExecuting; };
        }

        public bool IsMethodExecuting { get; protected set; }

        public CloseMethodDialogSyncEventHandler CloseMethodDialogSyncEvent { get; set; }
        public ConstructMethodDialogSyncEventHandler ConstructMethodDialogSyncEvent { get; set; }
        public ConstructMethodMenuSyncEventHandler ConstructMethodMenuSyncEvent { get; set; }
        public ShowMethodsDataSyncEventHandler ShowMethodsDataSyncEvent { get; set; }
        public VariableChangeWarningSyncEventHandler VariableChangeWarningSyncEvent { get; set; }
        public GetUIImageSizeSyncEventHandler GetUIImageSizeSyncEvent { get; set; }
        public GetUIStringSizeSyncEventHandler GetUIStringSizeSyncEvent { get; set; }
        public NotifyMethodExecutingEventHandler NotifyMethodExecutingEvent { get; set; }
    }
}
