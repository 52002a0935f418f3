/*
 * Builds a V2 broadcast in separate binding steps: ble_createBroadcast creates an advertising set
 * and returns its handle, and ble_startBroadcast and ble_stopBroadcast take that handle. The start
 * fills the set's advertisement packet and then starts it. Stopping, closing a connection and
 * sending data each map to one binding command.
 */
using System;
using System.Text;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111V2
{
    /// <summary>
    /// The BLE service's calls on a module with the V2 firmware, each made of the sl_bt_* commands
    /// of this binding. Every call returns true when the module answered Ok.
    /// </summary>
    public static class BGM111DllV2
    {
        // Advertising data types.
        private const byte AD_FLAGS = 0x01;
        private const byte AD_COMPLETE_LOCAL_NAME = 0x09;
        private const byte AD_MANUFACTURER_DATA = 0xFF;
        // LE general discoverable, BR/EDR not supported.
        private const byte FLAGS_GENERAL_DISCOVERABLE = 0x06;
        /// <summary>
        /// Packet type passed to SetData; 0 selects the advertisement packet.
        /// </summary>
        private const byte ADVERTISEMENT_PACKET = 0;

        public static bool ble_createBroadcast(ref byte broadcastHandle)
        {
            return Advertiser.Advertiser.CreateSet(ref broadcastHandle) == StatusCode.Ok;
        }

        public static bool ble_getAddress(out byte[] address, out int size)
        {
            bd_addr addr = new bd_addr();
            AddressType type = AddressType.PublicAddress;
            // address is filled from addr whether or not the call succeeded, so only the return
            // value tells whether it is the module's identity address.
            bool ret = NcpHostCommon.GetIdentityAddress(ref addr, ref type) == StatusCode.Ok;
            address = addr.GetData();
            size = address.Length;
            return ret;
        }

        /// <summary>
        /// Advertises the name, and the VID, PID and MAC address as manufacturer data, connectable.
        /// </summary>
        public static bool ble_startBroadcast(string name, ushort vid, ushort pid, byte[] mac, byte broadcastHandle)
        {
            // A null name is encoded as an empty name structure, whose length byte is 1 (the type
            // only). mac must not be null, because its length sizes the buffer.
            byte[] nameBytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
            // Three AD structures are laid out, each a length byte counting its type byte plus its
            // data. For name "HC" and a 6-byte MAC: flags take 3 bytes, the name takes 2 + 2, and
            // the manufacturer data takes 2 + 4 + 6, which is 19 bytes.
            byte[] data = new byte[3 + 2 + nameBytes.Length + 2 + 4 + mac.Length];
            int i = 0;
            data[i++] = 2;
            data[i++] = AD_FLAGS;
            data[i++] = FLAGS_GENERAL_DISCOVERABLE;
            data[i++] = (byte)(nameBytes.Length + 1);
            data[i++] = AD_COMPLETE_LOCAL_NAME;
            Array.Copy(nameBytes, 0, data, i, nameBytes.Length);
            i += nameBytes.Length;
            data[i++] = (byte)(1 + 4 + mac.Length);
            data[i++] = AD_MANUFACTURER_DATA;
            // VID, then PID, are written low byte first.
            data[i++] = (byte)vid;
            data[i++] = (byte)(vid >> 8);
            data[i++] = (byte)pid;
            data[i++] = (byte)(pid >> 8);
            Array.Copy(mac, 0, data, i, mac.Length);

            // If the data cannot be set, advertising is not started and false is returned.
            if (Advertiser.Advertiser.SetData(broadcastHandle, ADVERTISEMENT_PACKET, (uint)data.Length, data) != StatusCode.Ok)
                return false;
            return Advertiser.Advertiser.StartAdvertising(broadcastHandle, Advertiser.AdvertiseStruct.AdvertiserDiscoverableMode.UserData,
                Advertiser.AdvertiseStruct.AdvertiserConnectableMode.ConnectableScanable) == StatusCode.Ok;
        }

        public static bool ble_stopBroadcast(byte broadcastHandle)
        {
            return Advertiser.Advertiser.StopAdvertising(broadcastHandle) == StatusCode.Ok;
        }

        public static bool ble_stopConnection(byte connectionHandle)
        {
            return Connection.Connection.ConnectionClose(connectionHandle) == StatusCode.Ok;
        }

        public static bool ble_sendData(byte connection, ushort attribute, byte[] data, byte dataLength)
        {
            // The binding takes the length before the buffer, so dataLength, not data.Length, sets
            // how many bytes are sent.
            return Gatt.GattServer.SendNotification(connection, attribute, dataLength, data) == StatusCode.Ok;
        }
    }
}
