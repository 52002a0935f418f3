// Stand-in for the outside framework's XmasCE.Protocols.CSTLoaderV2.CSTLoaderV2Response: a loader's
// answer. Frame: 0xA5, slave, master, command, status (0: done), length (2 bytes, big-endian),
// data, and the low byte of the sum of all bytes before it.
using XmasCE.Comm.Dispatcher;

namespace XmasCE.Protocols.CSTLoaderV2
{
    public class CSTLoaderV2Response : IResponse
    {
        /// <summary>No answer came (Received false), or none was awaited (Received true, status 0).</summary>
        public CSTLoaderV2Response(byte command, bool received)
        {
            Command = command;
            Received = received;
            Status = (byte)(received ? 0 : 0xFF);
            Block = new byte[0];
        }

        public byte Command { get; private set; }
        public byte Status { get; private set; }
        public byte[] Block { get; private set; }
        public bool Received { get; private set; }

        public bool IsOK()
        {
            return Received && Status == 0;
        }

        /// <summary>Reads one whole answer from the start of buffer; null where none is whole yet.</summary>
        public static CSTLoaderV2Response Parse(byte[] buffer, int count, out int used)
        {
            used = 0;
            while (used < count && buffer[used] != CSTLoaderV2Command.Head)
                used++;
            if (count - used < 8)
                return null;
            int length = (buffer[used + 5] << 8) | buffer[used + 6];
            if (count - used < 8 + length)
                return null;
            if (CSTLoaderV2Command.Sum(buffer, used, 7 + length) != buffer[used + 7 + length])
            {
                used++;
                return null;
            }
            CSTLoaderV2Response response = new CSTLoaderV2Response(buffer[used + 3], true);
            response.Status = buffer[used + 4];
            response.Block = new byte[length];
            System.Array.Copy(buffer, used + 7, response.Block, 0, length);
            used += 8 + length;
            return response;
        }
    }
}
