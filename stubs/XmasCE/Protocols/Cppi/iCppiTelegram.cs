// Stand-in for the outside framework's XmasCE.Protocols.Cppi.iCppiTelegram: one telegram as it
// goes over the line. The frame (the same both ways):
//   0x55, address, code (2 bytes, high first), status, block length (2 bytes, high first), block,
//   CRC-16/MODBUS of the bytes from address to the end of the block (2 bytes, low first).
using System;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.Cppi
{
    public class iCppiTelegram : ICommand, IResponse
    {
        public const byte Head = 0x55;
        private const int Overhead = 9;

        protected iCppiTelegram()
        {
            Block = new byte[0];
            Status = iCppiV2TelegramStatus.Timeout;
        }

        /// <summary>A telegram read from its frame; Status stays Timeout where the frame is not whole.</summary>
        public iCppiTelegram(byte[] telegram) : this()
        {
            int used;
            iCppiTelegram t = Parse(telegram, 0, telegram == null ? 0 : telegram.Length, out used);
            if (t != null)
            {
                Address = t.Address;
                Code = t.Code;
                Status = t.Status;
                Block = t.Block;
            }
        }

        public byte Address { get; protected set; }
        public ushort Code { get; protected set; }
        public iCppiV2TelegramStatus Status { get; set; }
        public byte[] Block { get; protected set; }
        public int Length { get { return Block.Length; } }
        /// <summary>The whole frame.</summary>
        public byte[] Telegram { get { return GetBytes(); } }

        public static bool IsStatusOk(iCppiTelegram telegram)
        {
            return telegram != null && telegram.Status == iCppiV2TelegramStatus.Ok;
        }

        public byte[] GetBytes()
        {
            byte[] frame = new byte[Block.Length + Overhead];
            frame[0] = Head;
            frame[1] = Address;
            frame[2] = (byte)(Code >> 8);
            frame[3] = (byte)Code;
            frame[4] = (byte)(Status == iCppiV2TelegramStatus.Timeout ? iCppiV2TelegramStatus.Ok : Status);
            frame[5] = (byte)(Block.Length >> 8);
            frame[6] = (byte)Block.Length;
            Array.Copy(Block, 0, frame, 7, Block.Length);
            ushort crc = Crc16(frame, 1, Block.Length + 6);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            return frame;
        }

        /// <summary>
        /// The first whole frame in buffer[offset, offset + count), bytes before it skipped; used
        /// tells how many bytes were taken. Null (used = bytes that can be dropped) where none is whole.
        /// </summary>
        public static iCppiV2Telegram Parse(byte[] buffer, int offset, int count, out int used)
        {
            int end = offset + count;
            for (int i = offset; i < end; i++)
            {
                if (buffer[i] != Head)
                    continue;
                if (end - i < Overhead)
                {
                    used = i - offset;
                    return null;
                }
                int length = buffer[i + 5] << 8 | buffer[i + 6];
                if (end - i < length + Overhead)
                {
                    used = i - offset;
                    return null;
                }
                ushort crc = (ushort)(buffer[i + length + 7] | buffer[i + length + 8] << 8);
                if (crc != Crc16(buffer, i + 1, length + 6))
                    continue;
                byte[] block = new byte[length];
                Array.Copy(buffer, i + 7, block, 0, length);
                iCppiV2Telegram t = new iCppiV2Telegram(buffer[i + 1], (ushort)(buffer[i + 2] << 8 | buffer[i + 3]), block);
                t.Status = buffer[i + 4] == 0 ? iCppiV2TelegramStatus.Ok : iCppiV2TelegramStatus.Failed;
                used = i + length + Overhead - offset;
                return t;
            }
            used = count;
            return null;
        }

        public static ushort Crc16(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
