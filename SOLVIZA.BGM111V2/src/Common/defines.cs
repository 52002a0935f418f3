using System;
using System.Linq;


namespace SOLVIZA.BGM111V2.Common
{ 
    //
    // Event ID constants: Section: [0x00a00000 .. 0x00afffff]
    //
    public class EventId
    {
        // Boot event
        public const Int32 sl_bt_evt_dfu_boot_id = 160;
        // Error event
        public const Int32 sl_bt_evt_dfu_boot_failure_id = 16777376;
        // Boot event
        public const Int32 sl_bt_evt_system_boot_id = 65696;
        // Error event
        public const Int32 sl_bt_evt_system_error_id = 100728992;
        // Error event
        public const Int32 sl_bt_evt_system_hardware_error_id = 83951776;
        // External signal event
        public const Int32 sl_bt_evt_system_external_signal_id = 50397344;
        // Indicates that the device ha swoken from sleep and new data may be availab
        public const Int32 sl_bt_evt_system_awake_id = 67174560;
        // Soft timer event, which indicates that a soft timer has elapsed.
        public const Int32 sl_bt_evt_system_soft_timer_id = 117506208;
        // Event indicating that advertising has stopped due to a connection being ope
        public const Int32 sl_bt_evt_advertiser_timeout_id = 17039520;
        // Event indicating a SCAN_REQ packet from a scanner.
        public const Int32 sl_bt_evt_advertiser_scan_request_id = 33816736;
        public const Int32 sl_bt_evt_advertiser_periodic_advertising_status_id = 50593952;
        // Event that is generated for each scan response, Event that is generated for
        public const Int32 sl_bt_evt_scanner_scan_report_id = 17105056;
        // Periodic advertising synchronization created
        public const Int32 sl_bt_evt_sync_opened_id = 4325536;
        // Event indicating that data or periodic advertising data has been received.
        public const Int32 sl_bt_evt_sync_data_id = 37879968;
        // Event indicating that the periodic advertising has terminated.
        public const Int32 sl_bt_evt_sync_closed_id = 21102752;
        // Connection opened event, which indicates that a new connection has been ope
        public const Int32 sl_bt_evt_connection_opened_id = 393376;
        // Event indicating the value of an responder's CSA#2 response bit from CONNEC
        public const Int32 sl_bt_evt_connection_parameters_id = 33947808;
        // Event indicating the value of an PHY enumaration from PHY_UPDATE_*_IND pack
        public const Int32 sl_bt_evt_connection_phy_status_id = 67502240;
        // Event indicating the level of received signal from a remote device on an es
        public const Int32 sl_bt_evt_connection_rssi_id = 50725024;
        // Event indicating that the remote device transmit power has been read by GET
        public const Int32 sl_bt_evt_connection_get_remote_tx_power_completed_id = 84279456;
        // Event indicating the local transmit power on an established connection has
        public const Int32 sl_bt_evt_connection_tx_power_id = 101056672;
        // Event indicating the remote transmit power change with delta value on an es
        public const Int32 sl_bt_evt_connection_remote_tx_power_id = 117833888;
        // Connection closed event, which indicates a connection has been closed.
        public const Int32 sl_bt_evt_connection_closed_id = 17170592;
        // Event indicating the remote features that has been read over the air by con
        public const Int32 sl_bt_evt_connection_remote_used_features_id = 134611104;
        // ATT Maximum Transmission Unit (MTU) Exchanged event is triggered by both th
        public const Int32 sl_bt_evt_gatt_mtu_exchanged_id = 589984;
        // Service discovery response event, which contains a discovered primary serv
        public const Int32 sl_bt_evt_gatt_service_id = 17367200;
        // Characteristic discovery response event, which contains a discovered chara
        public const Int32 sl_bt_evt_gatt_characteristic_id = 34144416;
        // Descriptor discovery response event, which contains a discovered descripto
        public const Int32 sl_bt_evt_gatt_descriptor_id = 50921632;
        // Characteristic Value or Notification or Indication event, which contains a
        public const Int32 sl_bt_evt_gatt_characteristic_value_id = 67698848;
        // descriptor Value event, which contains the value of a descriptor.
        public const Int32 sl_bt_evt_gatt_descriptor_value_id = 84476064;
        // Event which indicates that the last started GATT procedure has been complet
        public const Int32 sl_bt_evt_gatt_procedure_completed_id = 101253280;
        // Event indicating that an external client wrote an attribute value in the lo
        public const Int32 sl_bt_evt_gatt_server_attribute_value_id = 655520;
        // Event indicating that an external client is trying to read the value of an
        public const Int32 sl_bt_evt_gatt_server_user_read_request_id = 17432736;
        // Event indicating that an external client is trying to write the value of an
        public const Int32 sl_bt_evt_gatt_server_user_write_request_id = 34209952;
        // Event indicating that a remote characteristic status value have been updat
        public const Int32 sl_bt_evt_gatt_server_characteristic_status_id = 50987168;
        // Event indicating that a remote client have been written to the local prepa
        public const Int32 sl_bt_evt_gatt_server_execute_write_completed_id = 67764384;
        // Event indicating that an indication has not been confirmed by the remote cl
        public const Int32 sl_bt_evt_gatt_server_indication_timeout_id = 84541600;
        // Event indicating that the direct test mode procedure has stopped.
        public const Int32 sl_bt_evt_test_dtm_completed_id = 917664;
        // Event indicating that the SM module requests display of a Bluetooth passkey
        public const Int32 sl_bt_evt_sm_passkey_display_id = 983200;
        // Event indicating that a passkey is needed from the user and it should be us
        public const Int32 sl_bt_evt_sm_passkey_request_id = 17760416;
        // Event indicating a confirmation couldn't be automatically asserted and that
        public const Int32 sl_bt_evt_sm_confirm_passkey_id = 34537632;
        // Event indicating that the SM module has either completed or started bonding
        public const Int32 sl_bt_evt_sm_bonded_id = 51314848;
        // Event indicating that bonding or legacy pairing with an external device has
        public const Int32 sl_bt_evt_sm_bonding_failed_id = 68092064;
        // Event indicating that a bonding has been established and that a confirmatio
        public const Int32 sl_bt_evt_sm_confirm_bonding_id = 151978144;
        // Event indicating a bonding entry to list_all_bondings command.
        public const Int32 sl_bt_evt_sm_list_bonding_entry_id = 84869280;
        // Status event indicating the command has been iterated to the end of bonding
        public const Int32 sl_bt_evt_sm_list_all_bondings_complete_id = 101646496;
        // Event indicating that a remote peer has tried to open an L2CAP CoC channel
        public const Int32 sl_bt_evt_l2cap_coc_connection_request_id = 21168288;
        // Event indicating that the local device has received a response from the pe
        public const Int32 sl_bt_evt_l2cap_coc_connection_response_id = 37945504;
        // Event indicating that a local device has received credits from a remote pe
        public const Int32 sl_bt_evt_l2cap_coc_le_flow_control_credit_id = 54722720;
        // Event indicating that an L2CAP CoC channel is disconnected and the local an
        public const Int32 sl_bt_evt_l2cap_coc_channel_disconnected_id = 71499936;
        // Event indicating that the local device has received data from a remote pee
        public const Int32 sl_bt_evt_l2cap_coc_data_id = 88277152;
        // Event indicating that a local endpoint has received a LE signaling command
        public const Int32 sl_bt_evt_l2cap_command_rejected_id = 105054368;
        // This combined IQ report is returned from the sampling of received DMT CTE.
        public const Int32 sl_bt_evt_cte_receiver_dtm_iq_report_id = 38076576;
        // This combined IQ report is returned from the periodic sampling of a receiv
        public const Int32 sl_bt_evt_cte_receiver_connection_iq_report_id = 4522144;
        // The complete IQ report with samples returned from the periodic sampling of
        public const Int32 sl_bt_evt_cte_receiver_connectionless_iq_report_id = 21299360;
        // Event Silabs IQ report is returned from the sampling of received CTE.
        public const Int32 sl_bt_evt_cte_receiver_silabs_iq_report_id = 54853792;
        // Event provides the heap memory usage of an allocation block in the observe
        public const Int32 sl_bt_evt_memory_profiler_ram_usage_entry_id = 16580768;
        // Event indicating that all the allocation blocks has been listed in the obse
        public const Int32 sl_bt_evt_memory_profiler_list_ram_usage_complete_id = 33357984;
        public const Int32 sl_bt_evt_user_message_to_host_id = 16711840;
    }
    /// <summary>
    /// A length-prefixed byte string, where the byte at index is the count and the data follows it.
    /// For { 3, 0x41, 0x42, 0x43 } at index 0, len is 3 and data holds the three following bytes.
    /// </summary>
    public struct uint8array
    {
        /// <summary>
        /// As a byte, the count caps the data at 255 bytes.
        /// </summary>
        public byte len;
        public byte[] data;
        public void FromByteArray(byte[] dataSource, int index)
        {
            // If fewer than index + 1 + len bytes exist, Array.Copy throws ArgumentException. When
            // len is 0, data becomes an empty array.
            len = dataSource[index];
            data = new byte[len];
            Array.Copy(dataSource, index + 1, data, 0, len);
        }
    }

    //BGM111 mcu address in byte array
    public struct bd_addr
    {
        /// <summary>
        /// Fields follow the byte order of the source array, so data1 is byte 0 as received.
        /// Nothing here reverses the order.
        /// </summary>
        public byte data1;
        public byte data2;
        public byte data3;
        public byte data4;
        public byte data5;
        public byte data6;
        /// <summary>
        /// convert the Bluetooth MAC address type to byte array
        /// </summary>
        /// <returns>MAC byte array</returns>
        public byte[] GetData()
        {
            // Each call builds a new array, so writing to the result never changes the struct.
            byte[] data = new byte[6];
            data[0] = data1;
            data[1] = data2;
            data[2] = data3;
            data[3] = data4;
            data[4] = data5;
            data[5] = data6;
            return data;
        }
        /// <summary>
        /// Convert byte array to bd_addr data struct
        /// </summary>
        /// <param name="data">The byte array for MAC address</param>
        public void FromByteArray(byte[] data)
        {
            // At least six bytes are required, otherwise IndexOutOfRangeException is thrown; any
            // extra bytes are ignored. This method mutates the struct in place, so calling it on a
            // copy, such as a value returned from a property, leaves the original unchanged.
            data1 = data[0];
            data2 = data[1];
            data3 = data[2];
            data4 = data[3];
            data5 = data[4];
            data6 = data[5];
        }
    }



    /// <summary>
    /// Payload layout is 11 bytes: 0-5 address, 6 address type, 7 master, 8 connection, 9 bonding,
    /// 10 advertiser.
    /// </summary>
    public struct sl_bt_evt_connection_opened_t
    {
        ///<summary>Remote device address</summary>
        public bd_addr address;
        ///<summary>Remote device address type</summary>
        public byte addressType;
        ///<summary>Flag indicating if the connection has been opened while we were master (0: No, 1: Yes)</summary>
        public byte master;
        ///<summary>Handle assigned to the opened connection</summary>
        public byte connection;
        ///<summary>Handle of the bonding that the connection is using or 0xFF if there isn't one</summary>
        public byte bonding;
        ///<summary>Handle of the advertising set that that ended up connecting or 0xFF if N/A</summary>
        public byte advertiser;

        /// <summary>
        /// data is read from index 0, so it must start at the first payload byte and hold at least
        /// 11 bytes.
        /// </summary>
        public void FromByteArray(byte[] data)
        {
            // This works in place only because address is a field of this struct, not a copy of
            // one.
            address.FromByteArray(data);
            addressType = data[6];
            master = data[7];
            connection = data[8];
            bonding = data[9];
            advertiser = data[10];
        }
    };
    /// <summary>
    /// Payload layout is 2 bytes: 0 connection handle, 1 new PHY.
    /// </summary>
    public struct sl_bt_evt_connection_phy_status_t
    {
        /// <summary>Handle of the connection over which the PHY changed</summary>
        public byte connection;
        ///<summary>The new PHY in use</summary>
        public byte phy;
        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            phy = data[1];
        }
    };
    /// <summary>
    /// Payload layout is 3 bytes: 0-1 reason, 2 connection handle.
    /// </summary>
    public struct sl_bt_evt_connection_closed_t
    {
        /// <summary>The reason for connection closure</summary>
        public ushort reason;
        ///<summary>Handle of the connection that was closed</summary>
        public byte connection;
        public void FromByteArray(byte[] data)
        {
            // BitConverter uses the machine's byte order. On a little-endian host, { 0x13, 0x02,
            // 0x05 } gives reason 0x0213 (531) and connection 5.
            reason = BitConverter.ToUInt16(data, 0);
            connection = data[2];
        }
    };
}
