// Stand-in for the BLE module BGM111 on COM7 (firmware V02.01), behind the pseudo-terminal that the
// program opens as COM7. It answers the host library's command packets (sl_bt_host.c) and sends
// the events of a BLE peripheral: boot, a client connecting and enabling notifications, the
// client's writes, and the close. A test or a run plays the client: Connect, Write, Disconnect,
// and reads back what the program notified.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace CommDevices
{
    public class Bgm111Module : IDisposable
    {
        public const string FirmwareVersion = "V02.01";
        /// <summary>The connection handle and the handle of the data characteristic.</summary>
        public const byte Connection = 1;
        public const ushort Characteristic = 21;

        private const ushort OK = 0x0000, INVALID_STATE = 0x0002, INVALID_HANDLE = 0x0024;

        private readonly Pty _Port;
        private readonly Thread _Thread;
        private readonly BlockingCollection<byte[]> _Notifications = new BlockingCollection<byte[]>();
        private readonly byte[] _Address = { 0x5A, 0x4C, 0x11, 0x57, 0x0B, 0x00 };
        private bool _SetCreated;

        public bool Advertising { get; private set; }
        public byte[] AdvertisingData { get; private set; }
        public bool Connected { get; private set; }

        public Bgm111Module()
        {
            _Port = new Pty("COM7");
            _Thread = new Thread(Run) { IsBackground = true };
            _Thread.Start();
        }

        /// <summary>A client connects and enables notifications of the data characteristic.</summary>
        public void Connect()
        {
            if (!Advertising)
                throw new InvalidOperationException("the module is not advertising");
            Advertising = false;
            Connected = true;
            List<byte> opened = new List<byte>(_Address) { 0, 0, Connection, 0xFF, 0 };
            SendEvent(0x06, 0x00, opened.ToArray());
            SendEvent(0x0A, 0x03, new byte[] { Connection, Characteristic & 0xFF, Characteristic >> 8, 0x01, 0x01, 0x00 });
        }

        /// <summary>The client writes text to the data characteristic.</summary>
        public void Write(string text)
        {
            byte[] value = Encoding.UTF8.GetBytes(text);
            List<byte> payload = new List<byte> { Connection, Characteristic & 0xFF, Characteristic >> 8, 0x12, 0, 0, (byte)value.Length };
            payload.AddRange(value);
            SendEvent(0x0A, 0x00, payload.ToArray());
        }

        public void Disconnect()
        {
            Close(0x0213);
        }

        /// <summary>The next notification the program sent, or null after the timeout.</summary>
        public string ReadNotification(int timeoutMilliseconds)
        {
            byte[] value;
            return _Notifications.TryTake(out value, timeoutMilliseconds) ? Encoding.UTF8.GetString(value) : null;
        }

        private void Close(ushort reason)
        {
            if (!Connected)
                return;
            Connected = false;
            SendEvent(0x06, 0x01, new byte[] { (byte)reason, (byte)(reason >> 8), Connection });
        }

        private void SendEvent(byte cls, byte method, byte[] payload)
        {
            Send(0xA0, cls, method, payload);
        }

        private void Send(byte type, byte cls, byte method, byte[] payload)
        {
            byte[] packet = new byte[4 + payload.Length];
            packet[0] = (byte)(type | ((payload.Length >> 8) & 0x07));
            packet[1] = (byte)payload.Length;
            packet[2] = cls;
            packet[3] = method;
            Array.Copy(payload, 0, packet, 4, payload.Length);
            _Port.Write(packet);
        }

        private void Respond(byte cls, byte method, ushort result, params byte[] data)
        {
            byte[] payload = new byte[2 + data.Length];
            payload[0] = (byte)result;
            payload[1] = (byte)(result >> 8);
            Array.Copy(data, 0, payload, 2, data.Length);
            Send(0x20, cls, method, payload);
        }

        private void Run()
        {
            List<byte> received = new List<byte>();
            byte[] buffer = new byte[1024];
            int n;
            while ((n = _Port.Read(buffer)) > 0)
            {
                for (int i = 0; i < n; i++)
                    received.Add(buffer[i]);
                while (received.Count >= 4)
                {
                    int length = ((received[0] & 0x07) << 8) | received[1];
                    if (received.Count < 4 + length)
                        break;
                    byte[] payload = received.GetRange(4, length).ToArray();
                    if ((received[0] & 0xF8) == 0x20)
                        Execute(received[2], received[3], payload);
                    received.RemoveRange(0, 4 + length);
                }
            }
        }

        private void Execute(byte cls, byte method, byte[] p)
        {
            switch ((cls << 8) | method)
            {
                case 0x0101: // system reset: the module boots again
                    Advertising = false;
                    Connected = false;
                    _SetCreated = false;
                    // The boot event's payload is a fixed byte sequence that is the same after
                    // every reset, whereas a real module fills it from the firmware it is running.
                    SendEvent(0x01, 0x00, new byte[] { 3, 0, 2, 0, 4, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0 });
                    break;
                case 0x0115: // identity address
                    List<byte> address = new List<byte>(_Address) { 0 };
                    Respond(cls, method, OK, address.ToArray());
                    break;
                case 0xFF01: // firmware version
                    List<byte> version = new List<byte> { (byte)FirmwareVersion.Length };
                    version.AddRange(Encoding.ASCII.GetBytes(FirmwareVersion));
                    Respond(cls, method, OK, version.ToArray());
                    break;
                case 0xFF00: // user message: taken, nothing to answer
                    Respond(cls, method, OK, 0);
                    break;
                case 0x0401: // advertiser create set
                    _SetCreated = true;
                    Respond(cls, method, OK, 0);
                    break;
                case 0x040F: // advertiser set data
                    if (!_SetCreated || p[0] != 0)
                    {
                        Respond(cls, method, INVALID_HANDLE);
                        break;
                    }
                    AdvertisingData = new byte[p[2]];
                    Array.Copy(p, 3, AdvertisingData, 0, p[2]);
                    Respond(cls, method, OK);
                    break;
                case 0x0409: // advertiser start
                    Advertising = _SetCreated && p[0] == 0 && !Connected;
                    Respond(cls, method, Advertising ? OK : INVALID_STATE);
                    break;
                case 0x0405: // advertiser stop
                    Advertising = false;
                    Respond(cls, method, OK);
                    break;
                case 0x0604: // connection close
                    bool open = Connected && p[0] == Connection;
                    Respond(cls, method, open ? OK : INVALID_HANDLE);
                    if (open)
                        Close(0x0216);
                    break;
                case 0x0A0F: // notification to the client
                    bool valid = Connected && p[0] == Connection && (p[1] | (p[2] << 8)) == Characteristic;
                    if (valid)
                    {
                        byte[] value = new byte[p[3]];
                        Array.Copy(p, 4, value, 0, p[3]);
                        _Notifications.Add(value);
                    }
                    Respond(cls, method, valid ? OK : INVALID_STATE);
                    break;
                default:
                    // This stub answers every command that has no case above with INVALID_STATE,
                    // whereas a real BGM111 carries out the full command set of its firmware.
                    Respond(cls, method, INVALID_STATE);
                    break;
            }
        }

        public void Dispose()
        {
            _Port.Dispose();
        }
    }
}
