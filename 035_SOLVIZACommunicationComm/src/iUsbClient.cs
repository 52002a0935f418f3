using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using XmasCE.Comm.Core;
using XmasCE.Comm.Serial;

namespace SOLVIZA.Communication.Comm
{
    /// <summary>
    /// The USB virtual COM port (the USB serial function, "COM0:"): each command line that the PC
    /// writes comes in through OnUsbCommandReceived, and answers go back through Send.
    /// </summary>
    public class iUsbClient : IClient
    {
        public delegate void OnUsbCommandReceivedEventHandler(byte[] buffer);
        public event OnUsbCommandReceivedEventHandler OnUsbCommandReceived;

        private const string PORT_NAME = "COM0";
        private const string TERMINATOR = "\r\n";

        private static readonly iUsbClient _Entity = new iUsbClient();
        public static iUsbClient Entity
        {
            get { return _Entity; }
        }

        private iSerialPort _Port = null;

        public bool IsOpen
        {
            get { return _Port != null && _Port.isOpen; }
        }

        private iUsbClient()
        {
        }

        /// <summary>Takes the port that the USB serial function gives once it is enumerated.</summary>
        public void InitializeUSBSerial()
        {
            if (_Port == null)
                _Port = new iSerialPort(PORT_NAME, 115200, Parity.None, 8, StopBits.One);
        }

        public void UnInitialUSBSerial()
        {
            Close();
            _Port = null;
        }

        public bool Open()
        {
            InitializeUSBSerial();
            if (IsOpen)
                return true;
            if (!_Port.Open())
                return false;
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

        /// <summary>Hands on each line, with its terminator, until the port closes.</summary>
        private void Receiving(object state)
        {
            iSerialPort port = (iSerialPort)state;
            List<byte> line = new List<byte>();
            uint eventMask;
            while (iSerialPort.WaitCommEvent(port.Handle, out eventMask, IntPtr.Zero))
            {
                byte[] buffer = new byte[port.BytesToRead];
                int count = port.Read(buffer, 0, buffer.Length);
                for (int i = 0; i < count; i++)
                {
                    line.Add(buffer[i]);
                    if (buffer[i] == '\n' || buffer[i] == '\r')
                    {
                        if (OnUsbCommandReceived != null)
                            OnUsbCommandReceived(line.ToArray());
                        line.Clear();
                    }
                }
            }
        }

        public void Send(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;
            Send(Encoding.UTF8.GetBytes(message + TERMINATOR));
        }

        public void Send(byte[] bytes)
        {
            iSerialPort port = _Port;
            if (bytes == null || bytes.Length == 0 || port == null || !port.isOpen)
                return;
            port.Write(bytes, bytes.Length);
        }
    }
}
