namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>The servers that the IPC reaches.</summary>
    public enum SERVERTYPE
    {
        SOLVIZA_FIELDBUS_COM = 0,
    }

    /// <summary>The tests of the IPC link.</summary>
    public enum IPC_TEST_CODE
    {
        IPC_CONNECTION_TEST = 0x55,
    }

    /// <summary>
    /// Result codes of the comm server. 0 is success; a negative result is an IPC failure; the
    /// positive codes are the server's errors (FieldbusService.GetParamReadWriteErrorInfo names them).
    /// </summary>
    public enum HCI_ERR_CODE
    {
        HCI_ERR_IPC = -1,
        HCI_SUCCESS = 0,
        HCI_ERR_INVALID_PARAM = 1,
        HCI_ERR_NOT_INITIALIZED = 2,
        HCI_ERR_DEVICE_NOT_CONNECTED = 3,
        HCI_ERR_PARAM_NOT_FOUND = 4,
        HCI_ERR_WRITE_REJECTED = 5,
        HCI_ERR_VALUE_OUT_OF_RANGE = 6,
        HCI_ERR_METHOD_NOT_SUPPORTED = 7,
        HCI_ERR_FIRMWARE = 8,
        HCI_ERR_NO_RESPONSE = 17,
        HCI_ERR_DEVICE_NOT_FOUND = 27,
        HCI_ERR_DD_NOT_FOUND = 40,
        HCI_ERR_HART_NO_RESPONSE = 260,
    }

    /// <summary>Results of a connect that are no failure.</summary>
    public enum PROC_RESULTS
    {
        /// <summary>The device's own DD was not found; a generic DD is loaded instead.</summary>
        HCIDLIB_DDL_PARTIAL_DATA = 41,
    }

    /// <summary>Result of the IPC calibration methods.</summary>
    public enum FieldbusResultCode
    {
        HFCIPC_SUCCESS = 0,
    }

    /// <summary>
    /// Results of a parameter read or write: RetErrorNone is the read's own result; the error
    /// lookup (FieldbusService.GetParamReadWriteErrorInfo) answers ErrorReadWrite_RefreshConnect_Error
    /// for a known read/write error, after which the screens read again.
    /// </summary>
    public enum FieldbusModuleErrorID
    {
        RetErrorNone = 0,
        ErrorReadWrite_RefreshConnect_Error = 0,
        ErrorUnknown = 0xFF,
    }

    /// <summary>Result of the error lookup as the trim screens test it.</summary>
    public enum ResultCode
    {
        FUNCTION_OK = 0,
    }

    /// <summary>Kinds of a parameter request.</summary>
    public enum ParamRequestType
    {
        GET = 0,
        SET = 1,
    }

    /// <summary>The calibration methods a device offers.</summary>
    public enum MethodType
    {
        None = 0,
        SensorSpanTrimAsFoundLRV = 1,
        LRV = SensorSpanTrimAsFoundLRV,
        SensorSpanTrimAsLeftLRV = 2,
        SensorSpanTrimTempOffset = 3,
        TEMPERATURE = SensorSpanTrimTempOffset,
        SensorZeroTrimAsFoundPressure = 4,
        SensorReset = 5,
    }
}
