namespace SDCModule.SDCDataExchange
{
    /// <summary>
    /// Return code of the engine's device calls.
    /// </summary>
    public enum RETURNCODE
    {
        SUCCESS = 0,
        RETURN_OK = SUCCESS,
        FAILURE = 1,
    }

    public enum DeviceStatus
    {
        ds_OffLine = 0,
        ds_OnLine = 1,
    }

    /// <summary>
    /// State of a variable's value in the engine.
    /// </summary>
    public enum instanceDataState
    {
        IDS_INITIAL = 0,
        IDS_VALID = 1,
        IDS_STALE = 2,
        IDS_INVALID = 3,
    }
}
