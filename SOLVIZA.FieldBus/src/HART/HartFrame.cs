using System;
using System.Collections.Generic;

namespace SOLVIZA.FieldBus.HART
{
    /// <summary>
    /// One HART frame (HART data link layer): preambles, delimiter, short (1 byte) or long
    /// (5 bytes) address, command, byte count, data and the XOR checksum of all bytes from the
    /// delimiter on. A reply's data starts with two status bytes (response code and field device
    /// status), kept apart in Status. Command 31 carries a 16-bit extended command number in its
    /// first two data bytes (ExCommand).
    /// </summary>
    public class HartFrame
    {
        /// <summary>Preambles, delimiter, one address byte, command, byte count and checksum.</summary>
        public const int MIN_FRAME_LEN = 9;

        public const byte DELIMITER_BACK = 0x01;
        public const byte DELIMITER_STX = 0x02;
        public const byte DELIMITER_ACK = 0x06;
        public const byte LONG_ADDRESS = 0x80;
        public const byte PRIMARY_MASTER = 0x80;
        public const byte BURST_MODE = 0x40;
        public const byte EXTENDED_COMMAND = 31;

        public int Preambles = 5;
        public byte Delimiter;
        public byte[] Address;
        public byte Command;
        public ushort ExCommand;
        /// <summary>Bytes after the status bytes (a request's whole data).</summary>
        public byte ByteCount;
        public byte[] Status;
        public byte[] Data = new byte[0];

        public HartFrame() { }

        /// <summary>
        /// Command 0 (read unique identifier) in a short frame to a polling address.
        /// </summary>
        public HartFrame(byte pollingAddress)
        {
            Delimiter = DELIMITER_STX;
            Address = new byte[] { (byte)(PRIMARY_MASTER | (pollingAddress & 0x3F)) };
            Command = 0;
        }

        /// <summary>
        /// A request in a long frame to a unique address. Command numbers above 255 are sent as
        /// command 31 with the number in the first two data bytes.
        /// </summary>
        public HartFrame(byte[] uniqueAddress, ushort command, byte[] data, int preambles)
        {
            Delimiter = DELIMITER_STX | LONG_ADDRESS;
            Address = (byte[])uniqueAddress.Clone();
            Address[0] = (byte)(PRIMARY_MASTER | (Address[0] & 0x3F));
            Preambles = preambles;
            if (command > 255)
            {
                Command = EXTENDED_COMMAND;
                ExCommand = command;
            }
            else
                Command = (byte)command;
            Data = data ?? new byte[0];
        }

        public bool IsLongFrame
        {
            get { return (Delimiter & LONG_ADDRESS) != 0; }
        }

        public bool IsBurst
        {
            get { return (Delimiter & 0x07) == DELIMITER_BACK; }
        }

        public byte DataCount
        {
            get { return (byte)Data.Length; }
        }

        /// <summary>Response code, the first status byte of a reply (0 in a request).</summary>
        public byte ResponseCode
        {
            get { return Status == null ? (byte)0 : Status[0]; }
        }

        /// <summary>
        /// The frame as sent on the wire.
        /// </summary>
        public byte[] ToBuffer()
        {
            List<byte> body = new List<byte>();
            body.Add(Delimiter);
            body.AddRange(Address);
            body.Add(Command);
            List<byte> payload = new List<byte>();
            if (Status != null) payload.AddRange(Status);
            if (Command == EXTENDED_COMMAND && ExCommand > 255)
            {
                payload.Add((byte)(ExCommand >> 8));
                payload.Add((byte)ExCommand);
            }
            payload.AddRange(Data);
            ByteCount = (byte)(payload.Count - (Status == null ? 0 : 2));
            body.Add((byte)payload.Count);
            body.AddRange(payload);
            body.Add(Hart.GetXor(body.ToArray()));

            byte[] buffer = new byte[Preambles + body.Count];
            for (int i = 0; i < Preambles; i++) buffer[i] = 0xFF;
            body.CopyTo(buffer, Preambles);
            return buffer;
        }

        /// <summary>
        /// Reads a reply (or burst) frame from the bytes received after sendFrame. Returns null
        /// when no delimiter follows the preambles, the frame is not from a slave, it is cut short
        /// or its checksum does not match.
        /// </summary>
        public static HartFrame Parse(byte[] buffer, int startIdx, int length, HartFrame sendFrame)
        {
            if (buffer == null) return null;
            int end = Math.Min(buffer.Length, startIdx + length);
            int i = startIdx;
            while (i < end && buffer[i] == 0xFF) i++;
            int preambles = i - startIdx;
            if (preambles < 2 || i >= end) return null;

            HartFrame frame = new HartFrame();
            frame.Preambles = preambles;
            int del = i;
            frame.Delimiter = buffer[i++];
            int frameType = frame.Delimiter & 0x07;
            if (frameType != DELIMITER_ACK && frameType != DELIMITER_BACK) return null;

            int addressLength = frame.IsLongFrame ? 5 : 1;
            if (i + addressLength + 2 > end) return null;
            frame.Address = new byte[addressLength];
            Array.Copy(buffer, i, frame.Address, 0, addressLength);
            i += addressLength;
            frame.Command = buffer[i++];
            int count = buffer[i++];
            if (i + count + 1 > end) return null;

            byte[] checkBytes = new byte[i + count - del];
            Array.Copy(buffer, del, checkBytes, 0, checkBytes.Length);
            if (Hart.GetXor(checkBytes) != buffer[i + count]) return null;

            if (count < 2) return null;
            frame.ByteCount = (byte)(count - 2);
            frame.Status = new byte[] { buffer[i], buffer[i + 1] };
            int dataStart = i + 2;
            int dataCount = count - 2;
            if (frame.Command == EXTENDED_COMMAND && dataCount >= 2)
            {
                frame.ExCommand = (ushort)((buffer[dataStart] << 8) | buffer[dataStart + 1]);
                dataStart += 2;
                dataCount -= 2;
            }
            frame.Data = new byte[dataCount];
            Array.Copy(buffer, dataStart, frame.Data, 0, dataCount);
            return frame;
        }
    }
}
