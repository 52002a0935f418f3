// Stand-in for the outside framework's XmasCE.Comm.Core.iSerialClient: a serial port on which
// remote commands come in as lines; each line is handed on by OnSerialCommandReceived, with the
// client itself to send the answer back. The port is an iSerialPort, opened with the line
// settings that hold at Open.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using XmasCE.Comm.Serial;

namespace XmasCE.Comm.Core
{
    public partial class iSerialClient : IClient
    {
        public delegate void OnSerialCommandReceivedEventHandler(byte[] buffer, IClient client);

        private readonly string portName;
        private iSerialPort port;
        private Thread reader;

        public iSerialClient(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            this.portName = portName;
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
        }

        public event OnSerialCommandReceivedEventHandler OnSerialCommandReceived;

        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public bool IsOpen { get { return port != null && port.isOpen; } }

        /// <summary>Opens the port and starts reading lines; false where it can't be opened.</summary>
        public bool Open()
        {
            if (IsOpen)
                return true;
            port = new iSerialPort(portName, BaudRate, Parity, DataBits, StopBits);
            if (!port.Open())
                return false;
            reader = new Thread(ReadLines) { IsBackground = true };
            reader.Start();
            return true;
        }

        public void Close()
        {
            Thread t = reader;
            reader = null;
            if (port != null)
                port.Close();
            if (t != null)
                t.Join(500);
        }

        public void DiscardInBuffer() { if (IsOpen) port.DiscardInBuffer(); }
        public void DiscardOutBuffer() { if (IsOpen) port.DiscardOutBuffer(); }

        public void Send(string message) { Send(Encoding.ASCII.GetBytes(message + "\n")); }
        public void Send(byte[] bytes) { if (IsOpen) port.Write(bytes, 0, bytes.Length); }

        private void ReadLines()
        {
            StringBuilder line = new StringBuilder();
            byte[] one = new byte[1];
            while (reader == Thread.CurrentThread && IsOpen)
            {
                try
                {
                    if (port.BytesToRead == 0 || port.Read(one, 0, 1) != 1)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    char c = (char)one[0];
                    if (c != '\n' && c != '\r')
                        line.Append(c);
                    else if (line.Length > 0)
                    {
                        if (OnSerialCommandReceived != null)
                            OnSerialCommandReceived(Encoding.ASCII.GetBytes(line.ToString()), this);
                        line.Length = 0;
                    }
                }
                catch (Exception)
                {
                    Thread.Sleep(10);
                }
            }
        }
    }
}
