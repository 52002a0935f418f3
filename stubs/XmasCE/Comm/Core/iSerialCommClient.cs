// Stand-in for the outside framework's XmasCE.Comm.Core.iSerialCommClient: an IComm over a serial
// port (Client), opened by Connect.
using System;
using System.IO.Ports;
using System.Text;
using XmasCE.Comm.Serial;

namespace XmasCE.Comm.Core
{
    public partial class iSerialCommClient : IComm
    {
        private readonly object locker = new object();

        public iSerialCommClient(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            Client = new iSerialPort(portName, baudRate, parity, dataBits, stopBits);
        }

        public iSerialPort Client { get; private set; }
        public object Locker { get { return locker; } }
        public string PortName { get { return Client.PortName; } }
        public bool IsOpen { get { return Client.isOpen; } }
        public int Available { get { return Client.isOpen ? Client.BytesToRead : 0; } }

        /// <summary>Opens the port where it is closed; false where it can't be opened.</summary>
        public bool Connect()
        {
            return Client.isOpen || Client.Open();
        }

        public void Close()
        {
            Client.Close();
        }

        public void DiscardInputBuffer()
        {
            if (Client.isOpen)
                Client.DiscardInBuffer();
        }

        public void DiscardOutputBuffer()
        {
            if (Client.isOpen)
                Client.DiscardOutBuffer();
        }

        public int Read(byte[] buffer) { return Read(buffer, 0, buffer.Length); }
        public int Read(byte[] buffer, int size) { return Read(buffer, 0, size); }

        /// <summary>Reads what has come in, at most size bytes; 0 where nothing has.</summary>
        public int Read(byte[] buffer, int offset, int size)
        {
            int count = Math.Min(size, Available);
            return count > 0 ? Client.Read(buffer, offset, count) : 0;
        }

        public byte ReadByte()
        {
            byte[] one = new byte[1];
            return Read(one, 0, 1) == 1 ? one[0] : (byte)0;
        }

        public void Write(byte[] buffer) { Write(buffer, 0, buffer.Length); }
        public void Write(byte[] buffer, int size) { Write(buffer, 0, size); }

        public void Write(string str)
        {
            if (!string.IsNullOrEmpty(str))
                Write(Encoding.UTF8.GetBytes(str));
        }

        public void Write(byte[] buffer, int offset, int size)
        {
            if (Client.isOpen)
                Client.Write(buffer, offset, size);
        }
    }
}
