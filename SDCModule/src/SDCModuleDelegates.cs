namespace SDCModule
{
    /// <summary>
    /// Start and close progress: result code, warning code, progress in percent, a cancel flag
    /// handed back to the sender, and the state.
    /// </summary>
    public delegate void SDCModuleOperatingInfoEventHandler(uint resultCode, uint warningCode, uint progress, ref bool isUserCancel, SDCModuleOperatingState state);

    /// <summary>
    /// The engine tells the UI what changed (an UpdateType) and for which item (a symbol ID).
    /// </summary>
    public delegate void NotifyUIUpdateAsyncEventHandler(uint messageID, uint changedItem);

    public delegate void SystemSleepEventHandler(int sleepTimeInMS);

    /// <summary>
    /// Upload progress in percent (-1 on timeout); the handler sets isUserCancel to stop.
    /// </summary>
    public delegate void OnNotifyDeviceUploadProcessEventHandler(float progress, ref bool isUserCancel);

    public delegate bool SearchConnectHartDeviceHandler(string uploadFileInfo, ref string ddInfo);
}
