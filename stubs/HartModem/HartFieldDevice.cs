// Stand-in of the AD5700 HART modem and of one HART field device behind it. The modem's serial
// line (COM2) is a pseudo-terminal: the driver opens PortName, this side reads its requests and
// writes the device's replies, then drops the modem's carrier-detect pin (OCD, GPIO 94), whose
// falling edge is the interrupt the driver waits for. The device answers the HART universal
// commands from the identity and values a test sets (tag, units, process values, range), takes
// the writes, and records every command it gets; a device-specific command is accepted as it
// comes. With WriteProtected, every write is refused with response code 7 (in write protect
// mode); with CorruptReplies the line garbles the checksum of each reply. Creating the stand-in
// points the native libraries of the modem path (Coredll.dll, TdxAllLibrariesDll.dll and Mono's
// serial support) at libhartmodem.so, see hartmodem.c.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CommDevices;
using SOLVIZA.Core.Platform.TdxAllLibraries;

namespace HartModem
{
    public class HartFieldDevice : IDisposable
    {
        [DllImport("__Internal")] private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);
        [DllImport("libhartmodem.so")] private static extern void Modem_RaiseInterrupt(uint sysIntr);

        private static readonly int[] ReadCommands = { 0, 1, 2, 3, 7, 8, 9, 11, 12, 13, 14, 15, 16, 20, 48 };
        private static readonly object plugLock = new object();
        private static bool plugged;

        private readonly Pty _Pty;
        private readonly Thread _Reader;
        private readonly List<byte> _Input = new List<byte>();
        private readonly gpio.uIo _Ocd = new gpio.uIo { type = gpio.tIoType.AGPIO, number = 94 };

        #region What the device is (set by a test or a run)
        public byte PollingAddress = 0;
        public byte UniversalRevision = 5;
        /// <summary>Expanded device type; before revision 7 its high byte is the manufacturer.</summary>
        public ushort DeviceType = 0x6001;
        public ushort Manufacturer = 0x60;
        public byte DeviceRevision = 1;
        public uint DeviceId = 0x123456;
        public string Tag = "PT-101";
        public string Descriptor = "STAND-IN";
        public byte PVUnit = 7;
        public float PV = 1.25f;
        public float LoopCurrent = 12f;
        public byte RangeUnit = 7;
        public float URV = 10f;
        public float LRV = 0f;
        public float Damping = 0.5f;
        public bool WriteProtected = false;
        /// <summary>Noise on the line: each reply's checksum byte arrives changed.</summary>
        public bool CorruptReplies = false;
        #endregion

        /// <summary>Commands received (extended ones by their 16-bit number) with their data.</summary>
        public readonly List<KeyValuePair<ushort, byte[]>> Received = new List<KeyValuePair<ushort, byte[]>>();

        /// <summary>The serial port that the modem driver opens.</summary>
        public string PortName { get; private set; }

        public HartFieldDevice()
        {
            Plug();
            _Pty = new Pty("COM2");
            PortName = _Pty.DevicePath;
            _Reader = new Thread(ReadRequests) { IsBackground = true, Name = "HART field device" };
            _Reader.Start();
        }

        private static void Plug()
        {
            lock (plugLock)
            {
                if (plugged) return;
                string library = Path.Combine(Path.GetDirectoryName(new Uri(typeof(HartFieldDevice).Assembly.CodeBase).LocalPath), "libhartmodem.so");
                foreach (string dll in new[] { "Coredll.dll", "TdxAllLibrariesDll.dll", "MonoPosixHelper" })
                    mono_dllmap_insert(IntPtr.Zero, dll, null, library, null);
                plugged = true;
            }
        }

        private void ReadRequests()
        {
            byte[] buffer = new byte[256];
            int n;
            while ((n = _Pty.Read(buffer)) > 0)
            {
                for (int i = 0; i < n; i++) _Input.Add(buffer[i]);
                byte[] reply;
                while (TakeRequest(out reply))
                {
                    if (reply == null) continue;
                    IntPtr pins = gpio.Gpio_Init(null);
                    gpio.Gpio_SetLevel(pins, _Ocd, gpio.tIoLevel.HIGH);
                    _Pty.Write(reply);
                    Thread.Sleep(20);
                    gpio.Gpio_SetLevel(pins, _Ocd, gpio.tIoLevel.LOW);
                    uint irq = 0;
                    gpio.Gpio_GetConfigInt(pins, _Ocd, "irq", ref irq);
                    Modem_RaiseInterrupt(irq);
                    gpio.Gpio_Deinit(pins);
                }
            }
        }

        /// <summary>
        /// Takes one whole master frame from the input; the reply is null for a frame to another
        /// address or with a wrong checksum, which a device does not answer.
        /// </summary>
        private bool TakeRequest(out byte[] reply)
        {
            reply = null;
            int start = 0;
            while (start < _Input.Count && _Input[start] == 0xFF) start++;
            if (start >= _Input.Count) return false;
            byte delimiter = _Input[start];
            int addressLength = (delimiter & 0x80) != 0 ? 5 : 1;
            int header = start + 1 + addressLength + 2;
            if (_Input.Count < header) return false;
            int count = _Input[header - 1];
            if (_Input.Count < header + count + 1) return false;
            byte[] frame = _Input.GetRange(start, header + count + 1 - start).ToArray();
            _Input.RemoveRange(0, header + count + 1);

            byte check = 0;
            for (int i = 0; i < frame.Length - 1; i++) check ^= frame[i];
            if ((delimiter & 0x07) != 0x02 || check != frame[frame.Length - 1]) return true;
            byte[] address = new byte[addressLength];
            Array.Copy(frame, 1, address, 0, addressLength);
            if (!IsMine(address)) return true;

            byte command = frame[1 + addressLength];
            byte[] data = new byte[count];
            Array.Copy(frame, header - start, data, 0, count);
            reply = Reply((byte)(delimiter & 0x80 | 0x06), address, command, data);
            return true;
        }

        private bool IsMine(byte[] address)
        {
            if (address.Length == 1)
                return (address[0] & 0x3F) == PollingAddress;
            return (address[0] & 0x3F) == ((DeviceType >> 8) & 0x3F) && address[1] == (byte)DeviceType &&
                address[2] == (byte)(DeviceId >> 16) && address[3] == (byte)(DeviceId >> 8) && address[4] == (byte)DeviceId;
        }

        private byte[] Reply(byte delimiter, byte[] address, byte command, byte[] data)
        {
            ushort number = command;
            byte[] request = data;
            if (command == 31 && data.Length >= 2)
            {
                number = (ushort)((data[0] << 8) | data[1]);
                request = new byte[data.Length - 2];
                Array.Copy(data, 2, request, 0, request.Length);
            }
            lock (Received)
                Received.Add(new KeyValuePair<ushort, byte[]>(number, request));

            byte code = 0;
            List<byte> answer = new List<byte>();
            if (WriteProtected && Array.IndexOf(ReadCommands, (int)number) < 0)
                code = 7;
            else
                answer.AddRange(Answer(number, request));
            if (command == 31 && code == 0)
                answer.InsertRange(0, new byte[] { (byte)(number >> 8), (byte)number });

            List<byte> body = new List<byte>();
            body.Add(delimiter);
            body.AddRange(address);
            body.Add(command);
            body.Add((byte)(answer.Count + 2));
            body.Add(code);
            body.Add(0);
            body.AddRange(answer);
            byte check = 0;
            foreach (byte b in body) check ^= b;
            body.Add(CorruptReplies ? (byte)~check : check);
            body.InsertRange(0, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });
            return body.ToArray();
        }

        private IEnumerable<byte> Answer(ushort command, byte[] request)
        {
            List<byte> a = new List<byte>();
            switch (command)
            {
                case 0:
                    a.AddRange(new byte[] { 254, (byte)(DeviceType >> 8), (byte)DeviceType, 5, UniversalRevision, DeviceRevision, 1, 1 << 3, 0,
                        (byte)(DeviceId >> 16), (byte)(DeviceId >> 8), (byte)DeviceId });
                    if (UniversalRevision >= 7)
                        a.AddRange(new byte[] { 5, 4, 0, 0, 0, (byte)(Manufacturer >> 8), (byte)Manufacturer, 0, 0, 0 });
                    break;
                case 1:
                    a.Add(PVUnit);
                    a.AddRange(Float(PV));
                    break;
                case 2:
                    a.AddRange(Float(LoopCurrent));
                    a.AddRange(Float((PV - LRV) / (URV - LRV) * 100f));
                    break;
                case 3:
                    a.AddRange(Float(LoopCurrent));
                    a.Add(PVUnit);
                    a.AddRange(Float(PV));
                    break;
                case 13:
                    a.AddRange(Packed(Tag, 8));
                    a.AddRange(Packed(Descriptor, 16));
                    a.AddRange(new byte[] { 1, 1, 126 });
                    break;
                case 15:
                    a.AddRange(new byte[] { 0, 0, RangeUnit });
                    a.AddRange(Float(URV));
                    a.AddRange(Float(LRV));
                    a.AddRange(Float(Damping));
                    a.AddRange(new byte[] { (byte)(WriteProtected ? 1 : 0), 250, 0 });
                    break;
                case 35:
                    RangeUnit = request[0];
                    URV = ToFloat(request, 1);
                    LRV = ToFloat(request, 5);
                    a.AddRange(request);
                    break;
                case 44:
                    PVUnit = request[0];
                    a.AddRange(request);
                    break;
                default:
                    // Writes and device-specific commands are taken as they come.
                    a.AddRange(request);
                    break;
            }
            return a;
        }

        private static byte[] Float(float value)
        {
            byte[] b = BitConverter.GetBytes(value);
            Array.Reverse(b);
            return b;
        }

        private static float ToFloat(byte[] data, int index)
        {
            byte[] b = { data[index + 3], data[index + 2], data[index + 1], data[index] };
            return BitConverter.ToSingle(b, 0);
        }

        /// <summary>HART packed ASCII: 6 bits a character, four characters in three bytes.</summary>
        private static byte[] Packed(string text, int length)
        {
            text = (text ?? string.Empty).ToUpperInvariant().PadRight(length).Substring(0, length);
            byte[] packed = new byte[length * 3 / 4];
            for (int i = 0; i < length; i += 4)
            {
                int word = 0;
                for (int j = 0; j < 4; j++) word = (word << 6) | (text[i + j] & 0x3F);
                packed[i / 4 * 3] = (byte)(word >> 16);
                packed[i / 4 * 3 + 1] = (byte)(word >> 8);
                packed[i / 4 * 3 + 2] = (byte)word;
            }
            return packed;
        }

        public void Dispose()
        {
            _Pty.Dispose();
        }
    }
}
