using System;
using System.Runtime.InteropServices;
using System.Text;
using SOLVIZA.BGM111V2.Common;

namespace SOLVIZA.BGM111
{
    /// <summary>
    /// The BLE library's calls for a module with the V00.01 firmware (SDK 2.11.5), and the firmware
    /// query that tells the two firmwares apart. The library carries its packets over the serial
    /// port through the three callbacks.
    /// </summary>
    public static class BGM111Native
    {
        public delegate void OutputDelegate(uint dataLength, IntPtr data);
        public delegate int InputDelegate(uint dataLength, IntPtr data);
        public delegate int PeekDelegate();

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_initialize_nonblock")]
        public static extern void ble_initialize_nonblock(OutputDelegate output, InputDelegate input, PeekDelegate peek);

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_cmd_system_reset")]
        public static extern void ble_cmd_system_reset(byte dfu);

        /// <summary>The next event packet (a ble_cmd_packet), or IntPtr.Zero when none waits.</summary>
        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_peek_event")]
        public static extern IntPtr ble_peek_event();

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_startBroadcast")]
        public static extern bool ble_startBroadcast([MarshalAs(UnmanagedType.LPStr)] string name, ushort vid, ushort pid, byte[] mac);

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_stopBroadcast")]
        public static extern bool ble_stopBroadcast(byte broadcastHandle);

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_stopConnection")]
        public static extern bool ble_stopConnection(byte connectionHandle);

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_sendData")]
        public static extern bool ble_sendData(byte connection, ushort attribute, IntPtr data, byte dataLength);

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_getFirmwareVersion")]
        private static extern bool GetFirmwareVersion(StringBuilder version, int size);

        [DllImport(NcpHostCommon.PATH, EntryPoint = "ble_getAddress")]
        private static extern bool GetAddress(byte[] address);

        public static bool ble_getFirmwareVersion(out string version)
        {
            StringBuilder sb = new StringBuilder(16);
            bool ret = GetFirmwareVersion(sb, sb.Capacity);
            version = ret ? sb.ToString() : null;
            return ret;
        }

        public static bool ble_getAddress(out byte[] address)
        {
            address = new byte[6];
            return GetAddress(address);
        }

        /// <summary>The message id of a packet header: its type, class and method bytes.</summary>
        public static uint GetMsgId(uint header)
        {
            return header & 0xFFFF00F8u;
        }
    }
}
