using System.Linq;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2.Gatt
{
    public partial class Gatt
    {
        /// <summary>
        /// This command can be used to enable or disable notifications or indications
        /// from a remote GATT characteristic. This is accomplished by writing the
        /// Client Characteristic Configuration descriptor of the remote GATT
        /// characteristic. If the remote characteristic does not have this descriptor,
        /// the command will give an error. The procedure is completed by
        /// sl_bt_evt_gatt_procedure_completed event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <param name="flags">Client config flags</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_set_characteristic_notification")]
        public static extern StatusCode SetCharacteristicNotification(byte connection, ushort characteristic, ClientConfigFlag flags);

        /// <summary>
        /// This command can be used to send a characteristic confirmation to a remote
        /// GATT service. This command is used when an indication has been received
        /// that has the confirmation-required flag set.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_send_characteristic_confirmation")]
        public static extern StatusCode SendCharacteristicConfirmation(byte connection);

        /// <summary>
        /// This command can be used to read a value from a characteristic in a remote
        /// GATT server. For long values, sl_bt_gatt_read_characteristic_value_from_offset
        /// is used. The result is returned
        /// in sl_bt_evt_gatt_characteristic_value event. The procedure is completed
        /// by sl_bt_evt_gatt_procedure_completed event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_read_characteristic_value")]
        public static extern StatusCode ReadCharacteristicValue(byte connection, ushort characteristic);

        /// <summary>
        /// This command can be used to read a long value from a characteristic in a
        /// remote GATT server. This is accomplished by submitting multiple ATT read
        /// blob requests until the complete value has been read. The result is
        /// provided in sl_bt_evt_gatt_characteristic_value event(s). The procedure is
        /// completed by sl_bt_evt_gatt_procedure_completed event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <param name="offset">characteristic value offset</param>
        /// <param name="maxLen">Maximal value length in bytes to read</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_read_characteristic_value_from_offset")]
        public static extern StatusCode ReadCharacteristicValueFronOffset(byte connection, uint characteristic, ushort offset, ushort maxLen);

        /// <summary>
        /// This command can be used to read the values of multiple characteristics from a remote GATT server.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristicListLen">Length of the characteristic handle list in bytes</param>
        /// <param name="characteristicList">List of uint16 characteristic handles, each in little endian format.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_read_multiple_characteristic_values")]
        public static extern StatusCode ReadMultipleCharacteristicValues(byte connection, uint characteristicListLen, [MarshalAs(UnmanagedType.LPArray)] byte[] characteristicList);

        /// <summary>
        /// This command can be used to read the value of a characteristic from a remote GATT server when the UUID of the service but not the handle of the characteristic is known.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="service">Service handle</param>
        /// <param name="uuidLen">Length of UUID/GATT type</param>
        /// <param name="uuid">UUID in little endian format. GATT Type UUID in little endian format.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_read_characteristic_value_by_uuid")]
        public static extern StatusCode ReadCharacteristicValueByUuid(byte connection, uint service, uint uuidLen, [MarshalAs(UnmanagedType.LPArray)]byte[] uuid);

        /// <summary>
        /// This command can be used to write a value to a characteristic in a remote
        /// GATT server using the ATT Write command. The result is returned in
        /// sl_bt_evt_gatt_procedure_completed event. The remote GATT server will send
        /// a response to confirm the reception of the write operation.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <param name="valueLen">Length of the value to write</param>
        /// <param name="value">value to write. Characteristic value, maximum 64 bytes.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_write_characteristic_value")]
        public static extern StatusCode WriteCharacteristicValue(byte connection, ushort characteristic, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value);

        /// <summary>
        /// This command can be used to write a value to a characteristic in a remote GATT server. Unlike @ref sl_bt_gatt_write_characteristic_value(), this command will not wait for a response, but will instead retry automatically until the write operation succeeds or fails.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <param name="valueLen">Length of the value to write</param>
        /// <param name="value">Value to write. Characteristic value, maximum 64 bytes.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_write_characteristic_value_without_response")]
        public static extern StatusCode WriteCharacteristicValueWithoutResponse(byte connection, ushort characteristic, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort sentLen);

        /// <summary>
        /// This command can be used to write part of a characteristic value to a remote GATT server. The offset of where to write is given as a parameter. The result of the write operation will be returned in sl_bt_evt_gatt_procedure_completed event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <param name="offset">Value offset</param>
        /// <param name="valueLen">Length of the value to write</param>
        /// <param name="value">Value to write. Maximum 64 bytes is allowed per command.</param>
        /// <param name="sentLen">The number of bytes actually written is returned.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_prepare_characteristic_value_write")]
        public static extern StatusCode PrepareCharacteristicValueWrite(byte connection, ushort characteristic, ushort offset, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort sentLen);

        /// <summary>
        /// This command can be used to write a value to a remote GATT server using a reliable write. The offset of where to write is given as a parameter. To execute a reliable write, one or more value blocks are first written normally, using consecutive offsets. They will be buffered in the server awaiting full ATT transmission. The result of the write operation of each individual value block will be returned in sl_bt_evt_gatt_procedure_completed event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="characteristic">Characteristic handle</param>
        /// <param name="offset">Value offset</param>
        /// <param name="valueLen">Length of the value to write</param>
        /// <param name="value">Value to write. Maximum 64 bytes is allowed per command.</param>
        /// <param name="sentLen">The number of bytes actually written is returned.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_prepare_characteristic_value_reliable_write")]
        public static extern StatusCode PrepareCharacteristicValueReliableWrite(byte connection, ushort characteristic, ushort offset, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value, ref ushort sentLen);

        /// <summary>
        /// This command can be used to execute or cancel a previously prepared write
        /// command. The result is returned in sl_bt_evt_gatt_procedure_completed
        /// event. The remote GATT server will send a response to confirm the reception
        /// of the execute write operation.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="flags">Execute write flags</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_execute_characteristic_value_write")]
        public static extern StatusCode ExecuteCharacteristicValueWrite(byte connection, ExecuteWriteFlag flags);

        /// <summary>
        /// This command can be used to read the descriptor of a characteristic in a
        /// remote GATT server. The result is returned in sl_bt_evt_gatt_descriptor_value
        /// event. The procedure is completed by sl_bt_evt_gatt_procedure_completed
        /// event.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="descriptor">Descriptor handle</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_read_descriptor_value")]
        public static extern StatusCode ReadDescriptorValue(byte connection, ushort descriptor);

        /// <summary>
        /// This command can be used to write the value of a characteristic descriptor
        /// in a remote GATT server. The result is returned in
        /// sl_bt_evt_gatt_procedure_completed event. The remote GATT server will send
        /// a response to confirm the reception of the write operation.
        /// </summary>
        /// <param name="connection">Connection handle</param>
        /// <param name="descriptor">Descriptor handle</param>
        /// <param name="valueLen">Length of value to write</param>
        /// <param name="value">Descriptor value to write. Maximum 511 bytes.</param>
        /// <returns></returns>
        [DllImport("Lib/SiliconLabsBleSDKCED.dll", EntryPoint = "sl_bt_gatt_write_descriptor_value")]
        public static extern StatusCode WriteDescriptorValue(byte connection, ushort descriptor, uint valueLen, [MarshalAs(UnmanagedType.LPArray)] byte[] value);
    }
}
