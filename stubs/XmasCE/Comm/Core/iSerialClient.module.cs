// Stand-in for the outside framework's XmasCE.Comm.Core.iSerialClient: a serial port on which
// remote commands come in as lines; each line is handed on by OnSerialCommandReceived, with the
// client itself to send the answer back. As with iSerialPort, the environment variable
// SOLVIZA_<port>, where set, gives the device that the port name stands for.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace XmasCE.Comm.Core
{
    public partial class iSerialClient : IClient
    {
        public delegate void OnSerialCommandReceivedEventHandler(byte[] buffer, IClient client);

        private readonly SerialPort port;
        private Thread reader;

        public iSerialClient(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            string device = Environment.GetEnvironmentVariable("SOLVIZA_" + portName);
            port = new SerialPort(string.IsNullOrEmpty(device) ? portName : device, baudRate, parity, dataBits, stopBits);
        }

        public event OnSerialCommandReceivedEventHandler OnSerialCommandReceived;

        public int BaudRate { get { return port.BaudRate; } set { port.BaudRate = value; } }
        public Parity Parity { get { return port.Parity; } set { port.Parity = value; } }
        public int DataBits { get { return port.DataBits; } set { port.DataBits = value; } }
        public StopBits StopBits { get { return port.StopBits; } set { port.StopBits = value; } }
        public bool IsOpen { get { return port.IsOpen; } }

        /// <summary>Opens the port and starts reading lines; false where it can't be opened.</summary>
        public bool Open()
        {
            try
            {
                if (!port.IsOpen)
                    port.Open();
            }
            catch (Exception)
            {
                return false;
            }
            if (reader == null)
            {
                reader = new Thread(ReadLines) { IsBackground = true };
                reader.Start();
            }
            return true;
        }

        public void Close()
        {
            Thread t = reader;
            reader = null;
            if (port.IsOpen)
                port.Close();
            if (t != null)
                t.Join(500);
        }

        public void DiscardInBuffer() { if (port.IsOpen) port.DiscardInBuffer(); }
        public void DiscardOutBuffer() { if (port.IsOpen) port.DiscardOutBuffer(); }

        public void Send(string message) { Send(Encoding.ASCII.GetBytes(message + "\n")); }
        public void Send(byte[] bytes) { if (port.IsOpen) port.Write(bytes, 0, bytes.Length); }

        private void ReadLines()
        {
            StringBuilder line = new StringBuilder();
            while (reader == Thread.CurrentThread && port.IsOpen)
            {
                try
                {
                    if (port.BytesToRead == 0)
                    {
                        Thread.Sleep(10);
                        continue;
                    }
                    char c = (char)port.ReadByte();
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
