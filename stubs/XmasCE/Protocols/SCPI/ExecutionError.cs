// Stand-in for the outside framework's XmasCE.Protocols.SCPI.ExecutionError: SCPI execution errors
// (-200 to -299). Names that mean the same error share its code.
namespace XmasCE.Protocols.SCPI
{
    public enum ExecutionError
    {
        ExecutionError = -200,
        Execution_error = ExecutionError,
        Execution_Error = ExecutionError,
        GeneralExecutionError = ExecutionError,
        GenericError = ExecutionError,
        COMMAND_EXEC_ERROR = ExecutionError,
        FIELDBUS_EXECUTION_ERROR = ExecutionError,
        D200_CommandNotExecuted = ExecutionError,
        Undefined = ExecutionError,
        OperateAbnormal = ExecutionError,
        CanNotExecuteCommandNow = ExecutionError,
        FailedBuiltInOperation = ExecutionError,
        QueryUnavailable = ExecutionError,

        InvalidWhileInLocal = -201,
        CalNotIn_SCPI_Mode = InvalidWhileInLocal,
        D201_CalibratorIsBusy = InvalidWhileInLocal,

        CalibrationNotAllowed = -203,

        ParameterError = -220,
        Parameter_Error = ParameterError,
        Parameter_error = ParameterError,
        ParameterFailure = ParameterError,
        InvalidParameter = ParameterError,
        InvalidParam = ParameterError,
        Invalid_parameters = ParameterError,
        FIELDBUS_PARAM_ERROR = ParameterError,
        D220_ParameterDataError = ParameterError,

        SettingsConflict = -221,
        ModeConflict = SettingsConflict,

        DataOutRangeError = -222,
        Data_Out_of_Range = DataOutRangeError,
        Data_Out_Range = DataOutRangeError,
        InvalidParameter_ParameterOutOfRange = DataOutRangeError,
        FIELDBUS_PARAM_OVERFLOW = DataOutRangeError,

        IllegalParameterValueError = -224,
        InvalidParameterValue = IllegalParameterValueError,
        InvalidParameter_Illegal_ParameterValue = IllegalParameterValueError,
        INYALID_PARAM_VALUE = IllegalParameterValueError,
        FIELDBUS_PARAM_ILLEGAL = IllegalParameterValueError,

        InvalidData = -230,
        InvalidSDCData = InvalidData,

        InvalidVersion = -233,
        Invalid_Version = InvalidVersion,

        HardwareError = -240,
        DeviceError = HardwareError,
        EquipmentMalfunction = HardwareError,

        HardwareMissing = -241,
        COMMAND_UNSUPPORT_ON_PRODUCT = HardwareMissing,
        Command_not_support = HardwareMissing,
        FunNotSupport_NoChannel = HardwareMissing,
        ChannelNotFunctioning = HardwareMissing,

        FileWriteError = -250,
        FileNameNotFound = -256,
        File_Not_Found = FileNameNotFound,
        FileNameError = -257,

        ProgramError = -280
    }
}
