/*
 * Binds the GATT server commands of the native Bluetooth library that NcpHostCommon also loads to
 * static C# stubs, each returning its StatusCode unchanged. Callers pass connection handles such
 * as the connection field of sl_bt_evt_connection_opened_t. They answer the user read and user
 * write request events listed in EventId with SendUserReadResponse and SendUserWriteResponse.
 * Input data goes as a byte array plus an explicit length, which tells native code how many bytes
 * to read, so it must not exceed the array's length. Outputs come back through ref parameters.
 * Nothing is stored on the C# side, so calls depend only on the native API having been set up
 * through NcpHostCommon.Initialize or InitializeNonBlock.
 */
using System;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;
using SOLVIZA.BGM111V2.DataTransport;

namespace SOLVIZA.BGM111V2.Gatt
{
    /// <summary>
    /// ReadAttributeValue and ReadAttributeType need a buffer the caller allocates; its capacity
    /// goes in maxValueSize or maxTypeSize, and valueLen or TypeLen returns the bytes written, the
    /// parameter that SizeParamIndex 3 and 2 point at. Example: a 20-byte array with maxValueSize
    /// 20, read from a 5-byte attribute, leaves valueLen at 5, and only the first 5 bytes hold
    /// data. Because byte is blittable, the array is pinned and written in place. SetMaxMtu reports
    /// the value actually applied through maxMtuOut. SendNotification is the only stub here with
    /// SetLastError, so Marshal.GetLastWin32Error is meaningful only after it.
    /// </summary>
    public class GattServer
    {
        // "sl_bt_gatt_server_set_max_mtu"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_set_max_mtu")]
        public static extern StatusCode SetMaxMtu(UInt16 maxMtu, ref UInt16 maxMtuOut);
        // "sl_bt_gatt_server_get_mtu"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_get_mtu")]
        public static extern StatusCode GetMtu(byte connection, ref UInt16 mtu);
        // "sl_bt_gatt_server_find_attribute"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_find_attribute")]
        public static extern StatusCode FindAttribute(UInt16 start, UInt32 typeLen
                                    , [MarshalAs(UnmanagedType.LPArray)] byte[] typeUuid, ref UInt16 attribute);
        // "sl_bt_gatt_server_read_attribute_value"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_read_attribute_value")]
        public static extern StatusCode ReadAttributeValue(UInt16 attribute, UInt16 offset, UInt32 maxValueSize, ref UInt32 valueLen
                                    , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex =3)] byte[] value);
        // sl_bt_gatt_server_read_attribute_type
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_read_attribute_type")]
        public static extern StatusCode ReadAttributeType(UInt16 attribute, UInt32 maxTypeSize, ref UInt32 TypeLen
                                    , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] type);
        // "sl_bt_gatt_server_write_attribute_value"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_write_attribute_value")]
        public static extern StatusCode WriteAttributeValue(UInt16 attribute, UInt16 offset, UInt32 valueLen
                                    , [MarshalAs(UnmanagedType.LPArray)] byte[] value);
        // "sl_bt_gatt_server_send_user_read_response"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_send_user_read_response")]
        public static extern StatusCode SendUserReadResponse(byte connection, UInt16 characteristic, byte attErrorCode, UInt32 valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value,
        ref UInt16 sentLen);
        // "sl_bt_gatt_server_send_user_write_response"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_send_user_write_response")]
        public static extern StatusCode SendUserWriteResponse(byte connection, UInt16 characteristic, byte attErrorCode);
        // "sl_bt_gatt_server_send_characteristic_notification"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_send_characteristic_notification")]
        public static extern StatusCode SendCharacteristicNotification(byte connection, UInt16 characteristic, UInt32 valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref UInt16 sentLen);
        // "sl_bt_gatt_server_send_notification"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_send_notification", SetLastError = true)]
        public static extern StatusCode SendNotification(byte connection, UInt16 characteristic, UInt32 valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value);
        // "sl_bt_gatt_server_send_indication"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_send_indication")]
        public static extern StatusCode SendIndication(byte connection, UInt16 characteristic, UInt32 valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value);
        // "sl_bt_gatt_server_notify_all"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_notify_all")]
        public static extern StatusCode NotifyAll(UInt16 characteristic, UInt32 valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value);
        // "sl_bt_gatt_server_read_client_configuration"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_read_client_configuration")]
        public static extern StatusCode ReadClientConfiguration(byte connection, UInt16 characteristic, ref UInt16 clientConfigFlags);
        // "sl_bt_gatt_server_send_user_prepare_write_response"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_send_user_prepare_write_response")]
        public static extern StatusCode SendUserPerpareWriteResponse(byte connection, UInt16 characteristic, byte attErrorCode, UInt16 offset, UInt32 valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value);
        // "sl_bt_gatt_server_set_capabilities"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_set_capabilities")]
        public static extern StatusCode SetCapabilities(UInt32 caps, UInt32 reserved);
        // "sl_bt_gatt_server_enable_capabilities"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_enable_capabilities")]
        public static extern StatusCode EnableCapabilities(UInt32 caps);
        // "sl_bt_gatt_server_disable_capabilities"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_disable_capabilities")]
        public static extern StatusCode DisableCapabilities(UInt32 caps);
        // "sl_bt_gatt_server_get_enabled_capabilities"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_get_enabled_capabilities")]
        public static extern StatusCode GetEnabledCapabilities(ref UInt32 caps);
        // "sl_bt_gatt_server_read_client_supported_features"
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gatt_server_read_client_supported_features")]
        public static extern StatusCode ReadClientSupportedFeatures(byte connection, ref byte clientFeatures);

}
}
