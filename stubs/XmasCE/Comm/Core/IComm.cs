// Stand-in for the outside framework's XmasCE.Comm.Core.IComm: a byte channel to a device
// (serial port, I2C) that the dispatchers write telegrams to and read answers from.
namespace XmasCE.Comm.Core
{
    public interface IComm
    {
        /// <summary>Held while one exchange (write, then read the answer) runs.</summary>
        object Locker { get; }
        bool IsOpen { get; }
        /// <summary>Bytes received and not yet read.</summary>
        int Available { get; }
        bool Connect();
        void Close();
        void DiscardInputBuffer();
        void DiscardOutputBuffer();
        int Read(byte[] buffer);
        int Read(byte[] buffer, int size);
        int Read(byte[] buffer, int offset, int size);
        byte ReadByte();
        void Write(byte[] buffer);
        void Write(byte[] buffer, int size);
        void Write(string str);
        void Write(byte[] buffer, int offset, int size);
    }
}
