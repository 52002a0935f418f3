/*
 * Exposes three GAP commands of the native Bluetooth library as static P/Invoke stubs, each
 * returning the library's StatusCode unchanged; the channel map goes as a length plus a byte array
 * that is pinned for the call.
 */
using System;
using System.Runtime.InteropServices;
using SOLVIZA.BGM111V2.Common;
using SOLVIZA.BGM111V2.DataTransport;

namespace SOLVIZA.BGM111V2.GAP
{
    /// <summary>
    /// Keeps no state, so every call goes straight to its native entry point.
    /// </summary>
    public class GAP
    {
        // sl_bt_gap_set_data_channel_classification
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gap_set_data_channel_classification")]
        public static extern StatusCode SetDataChannelClassification(UInt32 channelMapLength, [MarshalAs(UnmanagedType.LPArray)] byte[] channelMap);
        // sl_bt_gap_enable_whitelisting
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gap_enable_whitelisting")]
        public static extern StatusCode EnableWhitelisting(bool enable);
        // sl_bt_gap_set_privacy_mode
        [DllImport(NcpHostCommon.PATH, EntryPoint = "sl_bt_gap_set_privacy_mode")]
        public static extern StatusCode SetPrivacyMode(byte privacy, byte interval);
    }
}
