// Stand-in for the outside framework's XmasCE.Protocols.CSTLoaderV2.CSTLoaderV2Command: one command
// to a module's firmware loader. Frame: 0xA5, master, slave, command, length (2 bytes, big-endian),
// parameters, and the low byte of the sum of all bytes before it.
using System.Collections.Generic;
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.CSTLoaderV2
{
    public class CSTLoaderV2Command : ICommand
    {
        public const byte Head = 0xA5;

        public CSTLoaderV2Command(byte master, byte slave, byte command) : this(master, slave, command, new byte[0])
        {
        }

        public CSTLoaderV2Command(byte master, byte slave, byte command, byte[] parameters)
        {
            Master = master;
            Slave = slave;
            Command = command;
            Parameters = parameters ?? new byte[0];
        }

        public byte Master { get; private set; }
        public byte Slave { get; private set; }
        public byte Command { get; private set; }
        public byte[] Parameters { get; private set; }

        public byte[] GetBytes()
        {
            List<byte> frame = new List<byte> { Head, Master, Slave, Command, (byte)(Parameters.Length >> 8), (byte)Parameters.Length };
            frame.AddRange(Parameters);
            frame.Add(Sum(frame, 0, frame.Count));
            return frame.ToArray();
        }

        public static byte Sum(IList<byte> bytes, int offset, int count)
        {
            int sum = 0;
            for (int i = offset; i < offset + count; i++)
                sum += bytes[i];
            return (byte)sum;
        }
    }
}
