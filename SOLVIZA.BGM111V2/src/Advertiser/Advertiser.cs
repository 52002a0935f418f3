using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.Advertiser
{
    public class Advertiser
    {
        /// <summary>
        /// This command can be used to create an advertising set. In return response
        /// the application will get an advertising set handle.
        /// </summary>
        /// <param name="handle">The advertising set handle allocated from Bluetooth stack.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_create_set")]
        public static extern StatusCode CreateSet(ref byte handle);

        /// <summary>
        /// This command can be used to start advertising.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="discover">Limited discoverable mode.</param>
        /// <param name="connect">Connectable advertising mode.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_start")]
        public static extern StatusCode StartAdvertising(byte handle, AdvertiseStruct.AdvertiserDiscoverableMode discover, AdvertiseStruct.AdvertiserConnectableMode connect);

        /// <summary>
        /// This command can be used to stop advertising.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_stop")]
        public static extern StatusCode StopAdvertising(byte handle);

        /// <summary>
        /// This command can be used to define the minimum and maximum advertisement
        /// interval, the advertisement duration, and the maximum number of advertising
        /// events. The application can use the duration and maximum events
        /// parameters to determine when to stop advertising. The stack emits event 
        /// to the application when both the duration and maximum events limits are reached.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="interval_min">
        /// Minimum advertising interval expressed in the range of 0.625 ms. 
        /// Range: 0x00000020 to 0x00FFFFFF, Time range: 20 ms to ~10485,759 s. Default: 0x000000A0.
        /// </param>
        /// <param name="interval_max">
        /// Maximum advertising interval expressed in the range of 0.625 ms. 
        /// This value should be bigger than interval_min
        /// Range: 0x00000020 to 0x00FFFFFF, Time range: 20 ms to ~10485,759 s. Default: 0x000000A0.
        /// </param>
        /// <param name="duration">
        /// Advertising duration. Range: 0x0001 - 0xFFFF Time range:
        /// 10 ms - 655.35 s Default: 0x0000 Disable duration. The duration is not
        /// used and an event will not be generated to indicate that the
        /// duration has expired.
        /// </param>
        /// <param name="maxevents">
        /// Number of advertising events to advertise. Range: 0x00 - 0xFF Default:
        /// 0x00 An event will not be generated to indicate that the maximum number of
        /// advertising events was reached.
        /// </param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Advertising timing parameters were set successfully.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Given handle is unknown
        ///     * SL_STATUS_INVALID_PARAM          - Invalid parameter, e.g. interval min is bigger than interval max 
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation was rejected due to wrong state
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_timing")]
        public static extern StatusCode SetTiming(byte handle, uint interval_min, uint interval_max, ushort duration, byte maxevents);

        /// <summary>
        /// This command can be used to define PHYs for advertising set. In extended
        /// advertising, one sleution is to advertise on LE 1M PHY and secondary channel can
        /// use LE 1M, LE 2M or LE Coded PHY. PHY option for advertising is ignored for legacy
        /// advertising.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="primary_phy">Primary PHY. 1M PHY in advertising.</param>
        /// <param name="secondary_phy">Secondary PHY. Only used for extended advertising.</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Advertising timing parameters were set successfully.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Given handle is unknown
        ///     * SL_STATUS_INVALID_PARAM          - Invalid parameter, e.g. 1M PHY is not set for primary PHY 
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation was rejected due to wrong state
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_phy")]
        public static extern StatusCode SetPhy(byte handle, PHYType primary_phy, PHYType secondary_phy);

        /// <summary>
        /// This command can be used to set the bitmask defining which of the three
        /// advertising channels will be used. Disabling all channels is not allowed as
        /// long as the advertising set is not started.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="channel_map">
        /// Advertising channel map. Bit Channel Reserved 7:3 Always set to
        /// zero 2 38 (2426 MHz) 1 38 (2404 MHz) 0 37 (2402 MHz) Value 0x00 is not
        /// allowed. Default: 0x07
        ///     Advertising_Channel_Map
        ///     Advertising_Channel_Disable_37
        ///     Advertising_Channel_Disable_38
        ///     Advertising_Channel_Disable_39
        /// </param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Advertising channel map was set successfully.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Given handle is unknown
        ///     * SL_STATUS_INVALID_PARAM          - Invalid parameter, e.g. value zero (all channels disabled) is not allowed 
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation was rejected due to wrong state
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_channel_map")]
        public static extern StatusCode SetChannelMap(byte handle, byte channel_map);

        /// <summary>
        /// This command can be used to set the maximum advertising TX power. The
        /// requested TX power might not be possible due to regulatory or
        /// hardware-related limitations. To get the actually set power, check the
        /// return code. TX power can be also changed when already advertising.
        /// </summary>
        /// <param name="handle">Advertising set handle</param>
        /// <param name="power">Advertising maximum output power in 0.1 dBm (-255 means max possible value) Range: -255 - 80</param>
        /// <param name="set_power">The TX power set in the system in 0.1 dBm.</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Maximum power was set successfully.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Given handle is unknown
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation was rejected due to wrong state
        ///     * SL_STATUS_INVALID_PARAMETER      - Advertising TX power out of supported range
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation not possible at this time due to conflicting configuration, e.g. Legacy and extended advertising set in the same set, or configuring too high TX power in combination with other advertising sets
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_tx_power")]
        public static extern StatusCode SetTxPower(byte handle, short power, ref short set_power);

        /// <summary>
        /// This will allow report scan request to application. This must be enable
        /// if application want to report scan request. Default/reset value is
        /// reporting_scan_req_disable. If report scan request is enable then
        /// application need to call this function with
        /// reporting_scan_req_enable after reset of advertiser. In BT stack
        /// version 2.x report scan request is always enaebled. This function is not
        /// compatible with old BT applications.
        /// </summary>
        /// <param name="handle">Advertising set handle</param>
        /// <param name="report_scan_req">Report scan request. Enable or disable reporting of scan request by setting one of the following values:
        ///     reporting_scan_req_enable  = 0x01  // Enable reporting scan request
        ///     reporting_scan_req_disable = 0x00  // Disable reporting scan request 
        /// </param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - The option is succesfully changed
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE - Invalid advertising set handle
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation was rejected due to wrong state
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_report_scan_request")]
        public static extern StatusCode SetReportScanRequest(byte handle, byte report_scan_req);

        /// <summary>
        /// This number also defines the maximum number of advertising sets supported by
        /// the stack.
        /// The command can be used to set a Bluetooth address to an address type based
        /// on parameter.
        /// - address_type_static or address_type_anonymous set a static random
        ///   address. Static random address will be set as given in address parameter,
        ///   random_static_address_byte_order is used.
        /// - address_type_random_resolvable creates a random resolvable address
        ///   based on random.random_seed GATT user characteristics variable. The
        ///   created address will be returned by this command. If the random seed is
        ///   not set, the command will fail and the FALSE address is
        ///   returned. For more information on random.random_seed user characteristic,
        ///   see GATT User characteristics.
        /// </summary>
        /// <param name="handle">Advertising set handle</param>
        /// <param name="addr_type">Type of address to set, allowed random address types:
        ///     address_type_static = 0x01, // Static random resolvable
        ///     address_type_anonymous = 0x05,  // Random unique, set null address on the response
        ///     address_type_random_resolvable = 0x06  // Secure private address
        /// </param>
        /// <param name="address">Bluetooth address to set</param>
        /// <param name="address_out">The address which is set.</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Random resolvable address was created successfully and address written into Gatt Db variable.
        ///     * SL_STATUS_INVALID_PARAM          - Given address type is invalid.
        /// The command may also return the following device manager errors:
        ///     * SL_STATUS_INVALID_STATE         - No random address seed is configured, use GATT random.random_seed user nonvolatile variable) before calling this command when creating a secure private address
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_random_address")]
        public static extern StatusCode SetRandomAddress(byte handle, byte addr_type, bd_addr address, ref bd_addr address_out);

        /// <summary>
        /// This command can be used to reset local random address to zero address.
        /// This command has no effect if advertiser is already advertising or
        /// updating a random address is ongoing.
        /// </summary>
        /// <param name="handle">Advertising set handle</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Random address is successfully reset.
        /// The command may also return the following device manager error:
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED - Operation not allowed due to connection established, scanner or advertiser already started, or random address setting in progress
        ///     * SL_STATUS_INVALID_CONFIGURATION  - Command not allowed due to stack configuration parameters or roles
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_clear_random_address")]
        public static extern StatusCode ClearRandomAddress(byte handle);

        /// <summary>
        /// This command can be used to set advertiser configuration flags. Setting
        /// configuration before using advertiser commands will only need to set the
        /// configuration once.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="configurations">
        /// Advertiser configuration flags. Combination of the following flags:
        ///     config_use_legacy_advertidement
        ///     config_using_tunable_power
        /// </param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Command was successful.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Invalid advertising set handle
        ///     * SL_STATUS_INVALID_PARAMETER      - Unknown advertising configurations.
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_configuration")]
        public static extern StatusCode SetConfiguration(byte handle, uint configurations);
        
        /// <summary>
        /// This command can be used to unset advertiser configuration flags. Use
        /// configuration_options response from sl_bt_evt_system_boot event or
        /// sl_bt_system_get_identity_address response parameter as input.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="configurations">
        /// Advertiser configuration flags. Combination of the following flags:
        ///     config_use_legacy_advertidement
        ///     config_using_tunable_power
        /// </param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Command was successful.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Invalid advertising set handle
        ///     * SL_STATUS_INVALID_PARAMETER      - Unknown advertising configurations.
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_clear_configuration")]
        public static extern StatusCode ClearConfiguration(byte handle, uint configurations);

        /// <summary>
        /// This command can be used to set custom advertising or scan response data.
        /// The Flags, TX Power Level, and Resolvable Set Identifier AD types are
        /// automatically appended to the content given in this command when
        /// applicable. See Bluetooth Core Specification 4.2 for more information.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="packet_type">
        /// Packet type indicates that data will be used as advertisement data, scan response or periodic advertisement
        /// data. Pass advertiser_advertisement_packet, advertiser_scan_response_packet or 
        /// advertiser_periodic_advertisement value to this parameter.
        /// </param>
        /// <param name="adv_data_len">The number of bytes in adv_data.</param>
        /// <param name="adv_data">Advertising or scan response data.</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Custom advertising data was set successfully.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Given handle is unknown
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation was rejected due to wrong state
        ///     * SL_STATUS_BT_CTRL_MESSAGE_TOO_LONG     - The length of the raw data was too long for an unconnectable advertising
        ///     * SL_STATUS_INVALID_PARAM          - Invalid packet type for the specified advertising mode
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_data")]
        public static extern StatusCode SetData(byte handle, byte packet_type, uint adv_data_len, [MarshalAs(UnmanagedType.LPArray)] byte[] adv_data);

        /// <summary>
        /// This command can be used to set variable length extended advertising or
        /// scan response data. This command can be called multiple times and data will be appended
        /// to already existing.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <param name="packet_type">
        /// Packet type indicates that data will be used as advertisement data, scan response or periodic advertisement
        /// data. Pass advertiser_advertisement_packet, advertiser_scan_response_packet or 
        /// advertiser_periodic_advertisement value to this parameter.
        /// </param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Custom advertising data was set successfully.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Given handle is unknown
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED   - Operation was rejected due to wrong state
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_set_long_data")]
        public static extern StatusCode SetLongData(byte handle, byte packet_type);

        /// <summary>
        /// This command can be used to start the periodic advertising.
        /// Periodic advertising is a feature introduced in Bluetooth 5 which allows
        /// peripherals to send advertising data to Bluetooth 5 scanners without
        /// requiring a connection.
        /// </summary>
        /// <param name="handle">Advertising set handle</param>
        /// <param name="interval_min">
        /// Minimum advertising interval expressed in the range of 1.25 ms. 
        /// This value should be bigger than interval_min
        /// Range: 0x00000020 to 0x00FFFFFF, Time range: 20 ms to 81.92 s Default: 0x000000A0.
        /// </param>
        /// <param name="interval_max">
        /// Maximum advertising interval expressed in the range of 0.625 ms. 
        /// This value should be bigger than interval_min
        /// Range: 0x00000020 to 0x00FFFFFF, Time range: 20 ms to 10485,759 s. Default: 0x000000A0.
        /// </param>
        /// <param name="flags">Advertising flags</param>
        /// <returns>
        /// Possible return values are:
        ///     * SL_STATUS_OK                     - Periodic advertising is started.
        ///     * SL_STATUS_BT_INVALID_ADVERTISING_SET_HANDLE- Given handle is unknown
        ///     * SL_STATUS_INVALID_PARAM          - Invalid parameter, e.g. interval min is bigger than interval max
        ///     * SL_STATUS_BT_CTRL_COMMAND_DISALLOWED - Operation was rejected due to wrong state
        /// </returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_start_periodic_advertising")]
        public static extern StatusCode StartPeriodicAdvertising(byte handle, ushort interval_min, ushort interval_max, uint flags);

        /// <summary>
        /// This command can be used to stop the periodic advertising.
        /// Periodic advertising is a feature introduced in Bluetooth 5 which allows
        /// peripherals to send advertising data to Bluetooth 5 scanners without
        /// requiring a connection.
        /// </summary>
        /// <param name="handle">Advertising set handle.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_stop_periodic_advertising")]
        public static extern StatusCode StopPeriodicAdvertising(byte handle);

        /// <summary>
        /// This releases the handle from CreateSet. Afterwards the byte no longer names a set, so
        /// methods given it get the invalid set handle status.
        /// </summary>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_advertiser_delete_set")]
        public static extern StatusCode DeleteSet(byte handle);
    }
}
