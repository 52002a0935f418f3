/*
 * Declares the enums and fixed-size byte structs that the BGM111V2 bindings pass to the native
 * library. Each enum's backing type and each struct's SizeConst fix the size the value takes when
 * marshalled.
 */
using System.Runtime.InteropServices;

namespace SOLVIZA.BGM111V2.Common
{
    // The value types of the sl_bt_* API that the bindings pass and return, with the values of the
    // module's API.

    /// <summary>sl_status_t, the result of every command.</summary>
    public enum StatusCode : uint
    {
        /// <summary>
        /// The wrappers in BGM111DllV2 compare results against Ok alone, so every other code,
        /// listed here or not, yields false.
        /// </summary>
        Ok = 0x0000,
        Fail = 0x0001,
        InvalidState = 0x0002,
        NotReady = 0x0003,
        InvalidParameter = 0x0021,
        InvalidHandle = 0x0024
    }

    public enum PHYType : byte
    {
        Phy1M = 0x01,
        Phy2M = 0x02,
        PhyCoded = 0x04,
        PhyAny = 0xFF
    }

    public enum attOpcode : byte
    {
        ReadRequest = 0x0a,
        ReadResponse = 0x0b,
        WriteRequest = 0x12,
        WriteResponse = 0x13,
        WriteCommand = 0x52,
        PrepareWriteRequest = 0x16,
        ExecuteWriteRequest = 0x18,
        HandleValueNotification = 0x1b,
        HandleValueIndication = 0x1d
    }

    public enum ExecuteWriteFlag : byte
    {
        Cancel = 0,
        Commit = 1
    }

    /// <summary>
    /// ushort matches the two-byte client config field of a characteristic status event.
    /// </summary>
    public enum ClientConfigFlag : ushort
    {
        Disable = 0,
        Notification = 1,
        Indication = 2
    }

    public enum ScanMode : byte
    {
        Passive = 0,
        Active = 1
    }

    public enum ScanDiscoverMode : byte
    {
        Limited = 0,
        Generic = 1,
        Observation = 2
    }

    public enum IoCapability : byte
    {
        DisplayOnly = 0,
        DisplayYesNo = 1,
        KeyboardOnly = 2,
        NoInputNoOutput = 3,
        KeyboardDisplay = 4
    }

    public enum BodingKey : byte
    {
        RemoteLtk = 1,
        LocalLtk = 2,
        Irk = 3
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct sl_bt_uuid_16_t
    {
        /// <summary>
        /// SizeConst makes the 2 bytes marshal inline in the struct rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct uuid_128
    {
        /// <summary>
        /// 16 bytes inline, the size of a 128-bit UUID.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] data;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct aes_key_128
    {
        /// <summary>
        /// 16 bytes inline, the size of an AES-128 key.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] data;
    }
}
