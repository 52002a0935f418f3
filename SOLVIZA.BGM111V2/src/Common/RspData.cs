/*
 * Decodes Bluetooth stack event payloads into typed structs, with the connection handle at byte 0.
 * Each FromByteArray reads fixed fields at hard-coded offsets, taking multi-byte ones through
 * BitConverter in the host's byte order. Where a struct ends in a uint8array, it passes the same
 * buffer and the first offset past the fixed fields to that field's FromByteArray. A payload too
 * short for the fixed fields makes indexing or BitConverter throw. Because these are structs,
 * FromByteArray fills only the instance it is called on, so calling it on a copy leaves the
 * original unchanged.
 */
using System;

namespace SOLVIZA.BGM111V2.Common
{
    public struct sl_bt_evt_connection_remote_used_features_t
    {
        public byte connection;
        public uint8array features;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            // features begins at byte 1, straight after the one-byte connection handle.
            features.FromByteArray(data, 1);
        }
    }

    public struct sl_bt_evt_gatt_mtu_exchanged_t
    {
        public byte connection;
        public ushort mtu;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            // mtu fills bytes 1-2, so the payload needs at least 3 bytes.
            mtu = BitConverter.ToUInt16(data, 1);
        }
    }

    public struct sl_bt_evt_gatt_service_t
    {
        public byte connection;
        public uint service;
        public uint8array uuid;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            // service is read as a 4-byte value from bytes 1-4, which puts uuid at offset 5.
            service = BitConverter.ToUInt32(data, 1);
            uuid.FromByteArray(data, 5);
        }
    }

    public struct sl_bt_evt_gatt_characteristic_t
    {
        public byte connection;
        public ushort characteristic;
        public byte properties;
        public uint8array uuid;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            characteristic = BitConverter.ToUInt16(data, 1);
            properties = data[3];
            // characteristic fills bytes 1-2 and properties byte 3, so uuid starts at 4.
            uuid.FromByteArray(data, 4);
        }
    }

    public struct sl_bt_evt_gatt_characteristic_value_t
    {
        public byte connection;
        public ushort characteristic;
        public attOpcode attOpcode;
        public ushort offset;
        public uint8array value;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            characteristic = BitConverter.ToUInt16(data, 1);
            // The cast accepts any byte, including values that have no named attOpcode member.
            this.attOpcode = (attOpcode)data[3];
            offset = BitConverter.ToUInt16(data, 4);
            // Layout: connection 0, characteristic 1-2, opcode 3, offset 4-5, value from 6, so the
            // fixed part is 6 bytes.
            value.FromByteArray(data, 6);
        }
    }

    public struct sl_bt_evt_gatt_descriptor_t
    {
        public byte connection;
        public ushort descriptor;
        public uint8array uuid;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            descriptor = BitConverter.ToUInt16(data, 1);
            // With no opcode byte, uuid follows the 2-byte descriptor handle at offset 3.
            uuid.FromByteArray(data, 3);
        }
    }

    public struct sl_bt_evt_gatt_descriptor_value_t
    {
        public byte connection;
        public ushort descriptor;
        public ushort offset;
        public uint8array value;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            descriptor = BitConverter.ToUInt16(data, 1);
            offset = BitConverter.ToUInt16(data, 3);
            // descriptor 1-2 and offset 3-4 put value at 5, one byte earlier than in
            // characteristic values because there is no opcode.
            value.FromByteArray(data, 5);
        }
    }

    public struct sl_bt_evt_gatt_procedure_completed_t
    {
        public byte connection;
        public ushort result;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            // result is read from bytes 1-2, so at least 3 bytes are needed.
            result = BitConverter.ToUInt16(data, 1);
        }
    }

    public struct sl_bt_evt_gatt_server_attribute_value_t
    {
        public byte connection;
        public ushort attribute;
        public attOpcode attOpcode;
        public ushort offset;
        public uint8array value;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            attribute = BitConverter.ToUInt16(data, 1);
            this.attOpcode = (attOpcode)data[3];
            offset = BitConverter.ToUInt16(data, 4);
            // Same offsets as the characteristic value event: opcode 3, offset 4-5, value from 6.
            value.FromByteArray(data, 6);
        }
    }

    public struct sl_bt_evt_gatt_server_user_read_request_t
    {
        public byte connection;
        public ushort characteristic;
        public attOpcode attOpcode;
        public ushort offset;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            characteristic = BitConverter.ToUInt16(data, 1);
            this.attOpcode = (attOpcode)data[3];
            // No value field follows, so the payload needs 6 bytes.
            offset = BitConverter.ToUInt16(data, 4);
        }
    }

    public struct sl_bt_evt_gatt_server_user_write_request_t
    {
        public byte connection;
        public ushort characteristic;
        public attOpcode attOpcode;
        public ushort offset;
        public uint8array value;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            characteristic = BitConverter.ToUInt16(data, 1);
            this.attOpcode = (attOpcode)data[3];
            offset = BitConverter.ToUInt16(data, 4);
            // Same layout as the attribute value event, with value starting at byte 6.
            value.FromByteArray(data, 6);
        }
    }

    public struct sl_bt_evt_gatt_server_characteristic_status_t
    {
        public byte connection;
        public ushort characteristic;
        public CharacteristicStatusFlag statusFlags;
        public ClientConfiguration clientConfigFlags;
        public ushort client_config;

        public void FromByteArray(byte[] data)
        {
            connection = data[0];
            characteristic = BitConverter.ToUInt16(data, 1);
            // A byte with both bits set (0x03) has no named member but still casts.
            statusFlags = (CharacteristicStatusFlag)data[3];
            // status_flags is one byte and client_config_flags is two bytes, so client_config
            // starts at 6 and needs a payload of at least 8 bytes.
            clientConfigFlags = (ClientConfiguration)BitConverter.ToUInt16(data, 4);
            client_config = BitConverter.ToUInt16(data, 6);
        }
    }
}
