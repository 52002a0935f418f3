/*
 * Raw stack message: a 32-bit header plus a fixed 256-byte payload; GetEventId masks the header to
 * yield the event id.
 */
using System.Runtime.InteropServices;

namespace SOLVIZA.BGM111V2.Common
{
    public struct BlueToothApiMessage
    {
        public uint header;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] data;

        public uint GetEventId()
        {
            uint etId = 0;
            etId = (header & 0xFFFF00F8u);
            return etId;
        }
    }
}
