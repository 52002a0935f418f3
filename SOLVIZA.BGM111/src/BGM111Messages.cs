/*
 * Turns raw event payloads from the BLE library into typed records, each reading fixed offsets
 * after a length check. Multi-byte fields are read with BitConverter in the host's byte order.
 * ble_cmd_packet mirrors the native packet that ble_peek_event points to: a 32-bit header followed
 * by a fixed 256-byte buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLVIZA.BGM111
{
    // The packets of the V00.01 firmware (SDK 2.11.5). Each TryParse reads the payload of one
    // event and gives null when it is too short.

    /// <summary>A length-prefixed byte string: the byte at index is the count, the data follows.</summary>
    public class ble_uint8array
    {
        public byte len;
        public byte[] data;

        /// <summary>
        /// For example, with 10 bytes, index 6 and bytes[6] = 3, the check needs 10 &gt;= 6 + 1 +
        /// 3, which passes, and data gets bytes 7 to 9.
        /// </summary>
        public static ble_uint8array TryParse(byte[] bytes, int index)
        {
            // The short-circuit order matters: bytes[index] is read only after null and an index
            // past the end are ruled out, so a bad index gives null rather than an exception.
            if (bytes == null || bytes.Length <= index || bytes.Length < index + 1 + bytes[index])
                return null;
            ble_uint8array array = new ble_uint8array { len = bytes[index], data = new byte[bytes[index]] };
            Array.Copy(bytes, index + 1, array.data, 0, array.len);
            return array;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ble_cmd_packet
    {
        public uint header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] data;
    }

    public class ble_msg_system_boot_evt_t
    {
        public ushort major;
        public ushort minor;

        public static ble_msg_system_boot_evt_t TryParse(byte[] data)
        {
            if (data == null || data.Length < 4)
                return null;
            // Major is taken from bytes 0-1 and minor from bytes 2-3.
            return new ble_msg_system_boot_evt_t { major = BitConverter.ToUInt16(data, 0), minor = BitConverter.ToUInt16(data, 2) };
        }
    }

    /// <summary>Payload: 0-5 address, 6 address type, 7 master, 8 connection, 9 bonding.</summary>
    public class ble_msg_le_connection_opened_evt_t
    {
        public byte connection;

        public static ble_msg_le_connection_opened_evt_t TryParse(byte[] data)
        {
            // Only the connection byte at offset 8 is kept, so nine bytes are enough and the
            // bonding byte at offset 9 need not be present.
            if (data == null || data.Length < 9)
                return null;
            return new ble_msg_le_connection_opened_evt_t { connection = data[8] };
        }
    }

    public enum ble_msg_gatt_server_characteristic_status_flag : byte
    {
        gatt_server_client_config = 0x01,
        gatt_server_confirmation = 0x02
    }

    /// <summary>Payload: 0 connection, 1-2 characteristic, 3 status flags, 4-5 client config.</summary>
    public class ble_msg_gatt_server_characteristic_status_evt_t
    {
        public byte connection;
        public ushort characteristic;
        public ble_msg_gatt_server_characteristic_status_flag status_flags;

        public static ble_msg_gatt_server_characteristic_status_evt_t TryParse(byte[] data)
        {
            // Four bytes are enough because the client config bytes 4-5 are never read.
            if (data == null || data.Length < 4)
                return null;
            return new ble_msg_gatt_server_characteristic_status_evt_t
            {
                connection = data[0],
                characteristic = BitConverter.ToUInt16(data, 1),
                status_flags = (ble_msg_gatt_server_characteristic_status_flag)data[3]
            };
        }
    }

    public class gecko_msg_gatt_mtu_exchanged_evt_t
    {
        public byte connection;
        public ushort mtu;

        public static gecko_msg_gatt_mtu_exchanged_evt_t TryParse(byte[] data)
        {
            if (data == null || data.Length < 3)
                return null;
            // The MTU is taken from bytes 1-2, after the connection byte.
            return new gecko_msg_gatt_mtu_exchanged_evt_t { connection = data[0], mtu = BitConverter.ToUInt16(data, 1) };
        }
    }

    /// <summary>Payload: 0 connection, 1-2 attribute, 3 opcode, 4-5 offset, 6 value.</summary>
    public class ble_msg_gatt_server_attribute_value_evt_t
    {
        public byte connection;
        public ushort attribute;
        public ble_uint8array value;

        public static ble_msg_gatt_server_attribute_value_evt_t TryParse(byte[] data)
        {
            // The check on the value's length prefix at offset 6 also proves that bytes 0-2 exist.
            // Opcode and offset are skipped.
            ble_uint8array value = ble_uint8array.TryParse(data, 6);
            if (value == null)
                return null;
            return new ble_msg_gatt_server_attribute_value_evt_t { connection = data[0], attribute = BitConverter.ToUInt16(data, 1), value = value };
        }
    }
}
