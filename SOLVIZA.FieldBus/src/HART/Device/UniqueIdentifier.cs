using System;

namespace SOLVIZA.FieldBus.HART.Device
{
    /// <summary>
    /// Identity of a field device, read from the data of its command 0 reply (HART universal
    /// command 0): byte 1-2 expanded device type (byte 1 is the manufacturer before revision 7),
    /// 3 preambles, 4 universal revision, 5 device revision, 6 software revision, 7 hardware
    /// revision, 8 flags, 9-11 device ID, and from revision 7 bytes 17-18 the manufacturer.
    /// </summary>
    public class UniqueIdentifier
    {
        public byte Polling_Address { get; set; }
        public ushort Manufacture_ID { get; private set; }
        public ushort Device_Type { get; private set; }
        public byte Preambles { get; private set; }
        public byte Universal_Revision { get; private set; }
        public byte Device_Revision { get; private set; }
        public byte Software_Revision { get; private set; }
        public byte Hardware_Revision { get; private set; }
        public byte Device_Func_Flags { get; private set; }
        public uint Device_ID { get; private set; }

        /// <summary>
        /// Long frame address: low six bits of the device type's high byte, its low byte, and the
        /// three bytes of the device ID.
        /// </summary>
        public byte[] UniqueAddress { get; private set; }

        /// <summary>The data of the command 0 reply.</summary>
        public byte[] Data { get; private set; }

        public UniqueIdentifier(byte pollingAddress, byte[] data)
        {
            Polling_Address = pollingAddress;
            Data = data;
            Device_Type = (ushort)((data[1] << 8) | data[2]);
            Preambles = data[3];
            Universal_Revision = data[4];
            Device_Revision = data[5];
            Software_Revision = data[6];
            Hardware_Revision = (byte)(data[7] >> 3);
            Device_Func_Flags = data[8];
            Device_ID = (uint)((data[9] << 16) | (data[10] << 8) | data[11]);
            Manufacture_ID = (Universal_Revision >= HARTRev.Version7 && data.Length >= 19) ? (ushort)((data[17] << 8) | data[18]) : data[1];
            UniqueAddress = new byte[] { (byte)(data[1] & 0x3F), data[2], data[9], data[10], data[11] };
        }

        public bool IsEqual(UniqueIdentifier other)
        {
            return other != null && other.Manufacture_ID == Manufacture_ID && other.Device_Type == Device_Type &&
                other.Device_ID == Device_ID && other.Device_Revision == Device_Revision &&
                other.Polling_Address == Polling_Address;
        }
    }

    /// <summary>
    /// Reads the data of one reply frame into the device's values.
    /// </summary>
    public delegate HartError CommandParserHandler(HartFrame rcvFrame);
}
