namespace SDCModule
{
    /// <summary>
    /// Error code of the engine's variable calls (uint in the callers).
    /// </summary>
    public enum ERROR_CODE : uint
    {
        SDC_ERR_NONE = 0,
        SDC_ERR_FAILURE = 1,
        SDC_ERR_INVALID_ITEM = 2,
        SDC_ERR_INVALID_VALUE = 3,
    }
}
