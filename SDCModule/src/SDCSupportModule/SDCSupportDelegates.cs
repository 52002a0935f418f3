using System;

namespace SDCModule.SDCSupportModule
{
    // Callbacks that the engine calls through the function pointers the module registers.

    /// <summary>
    /// Sends one HART command to the device and returns 0 when it answered. sendData holds the
    /// request bytes, receivedData gets the response bytes (receivedDataCount is the buffer size
    /// in and the byte count out), commStatus gets the response code and the device status.
    /// </summary>
    public delegate int SendCommandSyncEventHandler(byte commandNo, IntPtr sendData, byte sendDataCount, IntPtr receivedData, ref byte receivedDataCount, IntPtr commStatus);

    public delegate int HandleCommRetrySyncEventHandler(byte retryCount);

    /// <summary>
    /// descriptionString is a UTF-16 text of the engine.
    /// </summary>
    public delegate void NotifyCommErrorResponseCodeSyncEventHandler(IntPtr descriptionString);

    public delegate void NotifyErrorResponseCodeSyncEventHandler(IntPtr descriptionString);

    public delegate void NotifyHostNoResponseSyncEventHandler(int statusCode);

    public delegate void NotifyUIAbnormalDeviceStatusSyncEventHandler(IntPtr descriptString, ref bool isIgnoreDeviceStatus, ref uint ignoreCount);

    /// <summary>
    /// channel is a mask of SDC_GENERAL_LOG bits; the strings are UTF-16 texts of the engine.
    /// </summary>
    public delegate int GeneralLogEventHandler(int channel, IntPtr generalStringPtr, IntPtr specialStringPtr);

    public delegate void CloseMethodDialogSyncEventHandler(IntPtr methodCall);

    public delegate void ConstructMethodDialogSyncEventHandler(IntPtr methodCall);

    public delegate void ConstructMethodMenuSyncEventHandler(IntPtr methodCall, IntPtr showData, IntPtr userInputData);

    public delegate void ShowMethodsDataSyncEventHandler(IntPtr methodCall, IntPtr showData, IntPtr userInputData);

    public delegate void VariableChangeWarningSyncEventHandler(IntPtr descriptionString);

    public delegate void GetUIImageSizeSyncEventHandler(IntPtr image, ref int width, ref int height);

    public delegate void GetUIStringSizeSyncEventHandler(IntPtr text, ref int width, ref int height);

    public delegate void NotifyMethodExecutingEventHandler(bool isExecuting);
}
