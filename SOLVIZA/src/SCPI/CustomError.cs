/*
 * Numeric error codes grouped by range: 2xx for measurement, control, file, calibration and update
 * faults, 3xx for missing modules, Bluetooth, WLAN and HART, and 1001 to 1008 for PA.
 */
namespace SOLVIZA.SCPI
{
    public enum CustomError
    {
        Count_of_ranges_out_of_range = 210,
        Is_not_qualified_temperature_unit = 211, 
        Pressure_unit_is_null = 212, 
        Is_not_control_mode = 213, 
        Can_not_analog_mode = 214, 
        Set_Range_Failed = 215, 
        Existed_the_range = 216, 
        Language_is_not_existed = 217, 
        Execution_Error = 218, 
        File_not_found = 219, 
        Measure_error = 220, 
        Failed_to_set_meaure_function = 221,
        Failed_to_read_measure_value = 222,
        Failed_to_zero_pressure_module = 223,
        Failed_to_clear_the_auto_zero_value = 224,
        Control_error = 240,
        Failed_to_set_target_pressure = 241,
        Failed_to_set_pressure_mode = 242,
        Failed_to_configure_control_parameters = 243,
        Open_File_Failed = 251,
        Data_CRC_Error = 252,
        Calibration_error = 260,
        Invalid_calibration_secure_code = 262,
        Setion_name_not_found = 271,
        Key_name_not_found = 272,
        Not_found_the_service_pack = 293,
        The_service_pack_unavailable = 294,
        AppUpdate_not_found = 295,
        Internal_module_is_not_connected = 300,
        External_moduleA_is_not_connected = 301,
        External_moduleB_is_not_connected = 302,
        Supply_module_is_not_connected = 303,
        Vacuum_module_is_not_connected = 304,
        Barometer_module_is_not_connected = 305,
        SDMemory_is_not_found = 306,
        Open_BlueTooth_Failed = 351,
        Close_BlueTooth_Failed = 352,
        Open_WLAN_Failed = 361,
        Set_WLAN_address_mode_failed = 362,
        Set_WLAN_address_failed = 363,
        Communication_port_to_WIFI_module_is_not_open = 364,
        WLAN_is_not_connected = 365,
        Function_Not_Support = 366,
        PasswordError=367,
        HART_NoInitialize = 371,
        HART_NoOnlineDevice = 372,
        HART_Initialize_error = 373,
        HART_NotFoundDD = 374,
        HART_NotFoundParam = 375,
        HART_Communication_error = 376,
        HART_Device_NotSupport = 377,
        Directory_not_exist = 378,
        
        /// <summary>
        /// The PA codes start at 1001, well away from the 2xx and 3xx ranges used above.
        /// </summary>
        PA_NoInitialize = 1001,
        PA_NoOnlineDevice = 1002,
        PA_Initialize_error = 1003,
        PA_NoConnectingDevices = 1004,
        PA_Config_error = 1005,
        PA_NotFoundDD = 1006,
        PA_Communication_error = 1007,
        PA_Device_NotSupport = 1008,

        // Used by the handlers, in free codes of their groups.
        FunctionNotActive = 230,
        /// <summary>
        /// 230 to 235 fill the gap between the measurement codes, which end at 224, and the control
        /// codes starting at 240.
        /// </summary>
        CommandSyntaxError = 231,
        Parameter_Error = 232,
        Parameter_Not_Allowed = 233,
        ParameterOutOfRange = 234,
        /// <summary>
        /// An alias with the same value 234, so converting 234 back to a name may give either
        /// member.
        /// </summary>
        Data_Out_Of_Range = ParameterOutOfRange,
        Channel_Not_Open = 235,
        /// <summary>
        /// 253 to 255 continue the file codes after Data_CRC_Error at 252 and stop before the
        /// calibration codes at 260.
        /// </summary>
        FileNameNotFound = 253,
        Unable_To_Read_File = 254,
        InvalidPath = 255,
        /// <summary>
        /// 280 and 281 use the free range between the section and key codes, which end at 272, and
        /// the service-pack codes starting at 293.
        /// </summary>
        Executable_Already_Running = 280,
        Executable_Not_Run = 281
    }
}
