/*
 * Runs a serial port as a line-based command channel. Open builds a new iSerialPort from the
 * current settings and starts a background thread. That thread waits for port events, gathers the
 * bytes into a line and raises OnSerialCommandReceived with the line and this client whenever a CR
 * or LF arrives. Send writes text as UTF-8 with CRLF added, or raw bytes, while the port is open.
 * Close and the discard calls act only on the current port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using XmasCE.Comm.Core;
using XmasCE.Comm.Serial;
using XmasCE.IO.Log;

namespace SOLVIZA.Communication.Comm.Clients
{
    /// <summary>
    /// A serial port that takes remote command lines: each line that comes in is handed on through
    /// OnSerialCommandReceived with this client, and answers go back through Send.
    /// </summary>
    public class iSerialClient : IClient
    {
        public delegate void OnSerialCommandReceivedEventHandler(byte[] buffer, IClient client);
        public event OnSerialCommandReceivedEventHandler OnSerialCommandReceived;

        private const string TERMINATOR = "\r\n";

        private readonly string _PortName;
        private iSerialPort _Port = null;

        /// <summary>The settings take effect at the next Open.</summary>
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }

        public bool IsOpen
        {
            get { return _Port != null && _Port.isOpen; }
        }

        public iSerialClient(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            _PortName = portName;
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
        }

        public bool Open()
        {
            // An open port is reused; otherwise a new port replaces _Port.
            if (IsOpen)
                return true;
            _Port = new iSerialPort(_PortName, BaudRate, Parity, DataBits, StopBits);
            if (!_Port.Open())
                return false;
            // The thread keeps the port it was started with, so it goes on reading that port until
            // WaitCommEvent returns false or throws, even if a later Open replaces _Port.
            Thread receiving = new Thread(Receiving);
            receiving.IsBackground = true;
            receiving.Start(_Port);
            return true;
        }

        public void Close()
        {
            if (_Port != null)
                _Port.Close();
        }

        public void DiscardInBuffer()
        {
            if (_Port != null)
                _Port.DiscardInBuffer();
        }

        public void DiscardOutBuffer()
        {
            if (_Port != null)
                _Port.DiscardOutBuffer();
        }

        /// <summary>Hands on each line, with its terminator, until the port closes.</summary>
        private void Receiving(object state)
        {
            iSerialPort port = (iSerialPort)state;
            // The line carries across reads, so a command that arrives over several port events is
            // joined before it is handed on.
            List<byte> line = new List<byte>();
            uint eventMask;
            try
            {
                while (iSerialPort.WaitCommEvent(port.Handle, out eventMask, IntPtr.Zero))
                {
                    byte[] buffer = new byte[port.BytesToRead];
                    int count = port.Read(buffer, 0, buffer.Length);
                    for (int i = 0; i < count; i++)
                    {
                        line.Add(buffer[i]);
                        // Either CR or LF ends a line and stays in it, so "AB\r\n" gives two
                        // callbacks: "AB\r", then a lone "\n".
                        if (buffer[i] == '\n' || buffer[i] == '\r')
                        {
                            if (OnSerialCommandReceived != null)
                                OnSerialCommandReceived(line.ToArray(), this);
                            line.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The port was closed while it was read.
                LogHelper.WriteInfo(typeof(iSerialClient), ex.Message);
            }
        }

        public void Send(string message)
        {
            // A null or empty message sends nothing; "OK" goes out as the four bytes of "OK\r\n".
            if (string.IsNullOrEmpty(message))
                return;
            Send(Encoding.UTF8.GetBytes(message + TERMINATOR));
        }

        public void Send(byte[] bytes)
        {
            // Copied once so that the checks and the write use the same port even if Open replaces
            // _Port in the meantime.
            iSerialPort port = _Port;
            if (bytes == null || bytes.Length == 0 || port == null || !port.isOpen)
                return;
            port.Write(bytes, bytes.Length);
        }
    }
}
