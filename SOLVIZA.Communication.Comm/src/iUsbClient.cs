using System.IO.Ports;
using XmasCE.Comm.Core;
using SOLVIZA.Communication.Comm.Clients;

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

        private static readonly iUsbClient _Entity = new iUsbClient();
        public static iUsbClient Entity
        {
            get { return _Entity; }
        }

        private iSerialClient _Client = null;

        public bool IsOpen
        {
            get { return _Client != null && _Client.IsOpen; }
        }

        private iUsbClient()
        {
        }

        /// <summary>Takes the port that the USB serial function gives once it is enumerated.</summary>
        public void InitializeUSBSerial()
        {
            if (_Client != null)
                return;
            _Client = new iSerialClient(PORT_NAME, 115200, Parity.None, 8, StopBits.One);
            _Client.OnSerialCommandReceived += delegate (byte[] buffer, IClient client)
            {
                if (OnUsbCommandReceived != null)
                    OnUsbCommandReceived(buffer);
            };
        }

        public void UnInitialUSBSerial()
        {
            Close();
            _Client = null;
        }

        public bool Open()
        {
            InitializeUSBSerial();
            return _Client.Open();
        }

        public void Close()
        {
            if (_Client != null)
                _Client.Close();
        }

        public void Send(string message)
        {
            iSerialClient client = _Client;
            if (client != null)
                client.Send(message);
        }

        public void Send(byte[] bytes)
        {
            iSerialClient client = _Client;
            if (client != null)
                client.Send(bytes);
        }
    }
}
