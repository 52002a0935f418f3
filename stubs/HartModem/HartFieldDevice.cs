// Stand-in of the AD5700 HART modem and of one HART field device behind it. The modem's serial
// line (COM2) is a pseudo-terminal: the driver opens PortName, this side reads its requests and
// writes the device's replies, then drops the modem's carrier-detect pin (OCD, GPIO 94), whose
// falling edge is the interrupt the driver waits for. The device is a pressure transmitter with
// one sensor: it answers the HART universal and common-practice commands from its state (the
// identity and the process value a test or a run sets, and what the program wrote), keeps every
// write (polling address 6, message 17, tag 18, final assembly number 19, long tag 22, damping
// 34, range 35, fixed current 40, PV zero 43, unit 44, loop current trims 45/46, the sensor's
// trims 82 and 83 (its guidelines read by 81), and its own sensor trims 134/135), drives its loop
// current from the PV and the range (or the fixed current), and records every command it gets;
// another device-specific command is accepted as it comes. With the identity of a temperature
// transmitter (DeviceType 0x373D, a temperature PV unit and classification), the description that
// it ships for that type makes the program take it as one.
// With WriteProtected, every write is refused with response code 7 (in write protect mode); with
// CorruptReplies the line garbles the checksum of each reply. Creating the stand-in points the
// native libraries of the modem path (Coredll.dll, TdxAllLibrariesDll.dll and Mono's serial
// support) at libhartmodem.so, see hartmodem.c.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        private static readonly int[] ReadCommands = { 0, 1, 2, 3, 7, 8, 9, 11, 12, 13, 14, 15, 16, 20, 48, 81 };
        /// <summary>Pascals per unit of the pressure units of the device's description (psi, bar, mbar, Pa, kPa).</summary>
        private static readonly Dictionary<byte, float> Pascals = new Dictionary<byte, float> { { 6, 6894.757f }, { 7, 100000f }, { 8, 100f }, { 11, 1f }, { 12, 1000f } };
        private static readonly object plugLock = new object();
        private static bool plugged;

        private readonly Pty _Pty;
        private readonly Thread _Reader;
        private readonly List<byte> _Input = new List<byte>();
        private readonly gpio.uIo _Ocd = new gpio.uIo { type = gpio.tIoType.AGPIO, number = 94 };

        #region What the device is (set by a test or a run)
        public byte PollingAddress = 0;
        /// <summary>Loop current mode: the loop current follows the PV; off, it stays at 4 mA (multidrop).</summary>
        public bool LoopCurrentEnabled = true;
        public byte UniversalRevision = 5;
        /// <summary>Expanded device type; before revision 7 its high byte is the manufacturer.</summary>
        public ushort DeviceType = 0x6001;
        public ushort Manufacturer = 0x60;
        public byte DeviceRevision = 1;
        public uint DeviceId = 0x123456;
        public string Tag = "PT-101";
        public string LongTag = "PT-101";
        public string Descriptor = "STAND-IN";
        public string Message = "";
        public DateTime Date = new DateTime(2026, 1, 1);
        public uint FinalAssemblyNumber = 1;
        /// <summary>Device variable classification of the PV (65: pressure).</summary>
        public byte PVClassification = 65;
        public byte PVUnit = 7;
        public byte RangeUnit = 7;
        public float URV = 10f;
        public float LRV = 0f;
        public float Damping = 0.5f;
        /// <summary>The sensor (command 14), its limits in the PV unit.</summary>
        public uint SensorSerialNumber = 0x1001;
        public float SensorUpperLimit = 20f;
        public float SensorLowerLimit = -1f;
        public float SensorMinimumSpan = 0.5f;
        public bool WriteProtected = false;
        /// <summary>Noise on the line: each reply's checksum byte arrives changed.</summary>
        public bool CorruptReplies = false;
        #endregion

        #region What the device does with it
        private float _PV = 1.25f;
        /// <summary>The sensor's trim: the reading is gain * PV + offset.</summary>
        private float _SensorGain = 1f, _SensorOffset = 0f;
        /// <summary>The PV of the last zero or lower trim (43, 82, 134), about which the upper trim (82, 135) turns.</summary>
        private float _LowTrimPV = 0f;
        private float _FixedCurrent = 0f;
        private float _DacGain = 1f;
        private float _DacOffset = 0f;

        /// <summary>
        /// The process value at the sensor, in the PV unit (set by a test or, at the program's
        /// start, from the readings file). The device reports it through its sensor trims (the zero
        /// trim 43 and its own lower and upper trims 134 and 135).
        /// </summary>
        public float PV
        {
            get { return _PV; }
            set { _PV = value; }
        }

        /// <summary>The primary variable as the device reports it.</summary>
        private float Reading
        {
            get { return _SensorGain * _PV + _SensorOffset; }
        }

        private float PercentOfRange
        {
            get { return (Reading - LRV) / (URV - LRV) * 100f; }
        }

        /// <summary>Whether a fixed current (command 40) holds the loop.</summary>
        private bool IsFixed
        {
            get { return _FixedCurrent != 0f; }
        }

        /// <summary>The loop current that the range gives the PV, before the output's limits.</summary>
        private float RangeCurrent
        {
            get { return 4f + PercentOfRange * 0.16f; }
        }

        private bool IsSaturated
        {
            get { return !IsFixed && LoopCurrentEnabled && (RangeCurrent < SaturationLow || RangeCurrent > SaturationHigh); }
        }

        private bool IsPVOutOfLimits
        {
            get { return Reading < SensorLowerLimit || Reading > SensorUpperLimit; }
        }

        /// <summary>
        /// The loop current the device sets (commands 2, 3): the fixed current while one is set,
        /// 4 mA with the loop current mode off, else the PV's place in the range, held within the
        /// saturation limits.
        /// </summary>
        public float LoopCurrent
        {
            get
            {
                if (IsFixed) return _FixedCurrent;
                if (!LoopCurrentEnabled) return 4f;
                return Math.Max(SaturationLow, Math.Min(SaturationHigh, RangeCurrent));
            }
        }

        /// <summary>The current that flows in the loop: the loop current through the output's trims (45, 46).</summary>
        public float AnalogOutput
        {
            get { return LoopCurrent * _DacGain + _DacOffset; }
        }

        private const float SaturationLow = 3.8f, SaturationHigh = 20.5f;
        /// <summary>The loop currents a fixed current (command 40) may take.</summary>
        private const float FixedLow = 3.6f, FixedHigh = 23f;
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
            byte command = frame[1 + addressLength];
            byte[] data = new byte[count];
            Array.Copy(frame, header - start, data, 0, count);
            // Command 11 goes to every device (the broadcast address); only the one with the tag answers.
            if (command == 11 ? !(IsMine(address) || IsBroadcast(address)) || !Packed(Tag, 8).SequenceEqual(data.Take(6)) : !IsMine(address))
                return true;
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

        private static bool IsBroadcast(byte[] address)
        {
            return address.Length == 5 && (address[0] & 0x3F) == 0 && address[1] == 0 && address[2] == 0 && address[3] == 0 && address[4] == 0;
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
                answer.AddRange(Answer(number, request, out code));
            // A command that fails answers its response code alone.
            if (code != 0)
                answer.Clear();
            if (command == 31 && code == 0)
                answer.InsertRange(0, new byte[] { (byte)(number >> 8), (byte)number });

            List<byte> body = new List<byte>();
            body.Add(delimiter);
            body.AddRange(address);
            body.Add(command);
            body.Add((byte)(answer.Count + 2));
            body.Add(code);
            body.Add(FieldDeviceStatus());
            body.AddRange(answer);
            byte check = 0;
            foreach (byte b in body) check ^= b;
            body.Add(CorruptReplies ? (byte)~check : check);
            body.InsertRange(0, new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF });
            return body.ToArray();
        }

        /// <summary>
        /// The second status byte of each reply: PV out of limits (0x01), loop current saturated
        /// (0x04) or fixed (0x08), more status available (0x10) while command 48 has some.
        /// </summary>
        private byte FieldDeviceStatus()
        {
            int status = (IsPVOutOfLimits ? 0x01 : 0) | (IsSaturated ? 0x04 : 0) | (IsFixed ? 0x08 : 0);
            if (AdditionalStatus().Any(b => b != 0)) status |= 0x10;
            return (byte)status;
        }

        /// <summary>
        /// Command 48: device-specific status 0 (maintenance required 0x01, device variable alert
        /// 0x02: the PV outside the sensor's limits; critical power failure 0x04), bytes 1-5
        /// device-specific, then the analog output's saturated and fixed flags; from revision 6
        /// byte 6 is the extended device status (the same bits as byte 0) and byte 8 standardized
        /// status 0 (0x80: configuration locked, the write protection).
        /// </summary>
        private byte[] AdditionalStatus()
        {
            byte alert = (byte)(IsPVOutOfLimits ? 0x02 : 0);
            byte saturated = (byte)(IsSaturated ? 1 : 0), fixedOutput = (byte)(IsFixed ? 1 : 0);
            if (UniversalRevision < 6)
                return new byte[] { alert, 0, 0, 0, 0, 0, 0, 0, saturated, 0, 0, fixedOutput, 0, 0 };
            return new byte[] { alert, 0, 0, 0, 0, 0, alert, 0, (byte)(WriteProtected ? 0x80 : 0), 0, saturated, 0, 0, fixedOutput };
        }

        private byte[] Identity()
        {
            List<byte> a = new List<byte>(new byte[] { 254, (byte)(DeviceType >> 8), (byte)DeviceType, 5, UniversalRevision, DeviceRevision, 1, 1 << 3, 0,
                (byte)(DeviceId >> 16), (byte)(DeviceId >> 8), (byte)DeviceId });
            if (UniversalRevision >= 7)
                a.AddRange(new byte[] { 5, 4, 0, 0, 0, (byte)(Manufacturer >> 8), (byte)Manufacturer, 0, 0, 0 });
            return a.ToArray();
        }

        /// <summary>
        /// One slot of command 9: the device variable's code, classification, unit, value and
        /// status (good 0xC0; fixed 0xB0; limited low 0x10 / high 0x20). The device has its sensor
        /// (0, also as the PV 246), the percent of range (244) and the loop current (245).
        /// </summary>
        private byte[] DeviceVariable(byte code)
        {
            List<byte> a = new List<byte> { code };
            if (code == 0 || code == 246)
            {
                a.AddRange(new byte[] { PVClassification, PVUnit });
                a.AddRange(Float(Reading));
                a.Add((byte)(IsPVOutOfLimits ? 0x40 | (Reading < SensorLowerLimit ? 0x10 : 0x20) : 0xC0));
            }
            else if (code == 244)
            {
                a.AddRange(new byte[] { 0, 57 });
                a.AddRange(Float(PercentOfRange));
                a.Add(0xC0);
            }
            else if (code == 245)
            {
                a.AddRange(new byte[] { 0, 39 });
                a.AddRange(Float(LoopCurrent));
                a.Add((byte)(IsFixed ? 0xB0 : IsSaturated ? 0xC0 | (RangeCurrent < SaturationLow ? 0x10 : 0x20) : 0xC0));
            }
            else
            {
                // A variable the device does not have: not used, no value, bad.
                a.AddRange(new byte[] { 0, 250, 0x7F, 0xA0, 0, 0, 0 });
            }
            return a.ToArray();
        }

        /// <summary>
        /// The data of the reply to a command, from the device's state, which a write changes
        /// first. A response code other than 0 fails the command: 2 invalid selection, 3/4 value
        /// too large/small, 5 too few data bytes, 9 wrong loop current mode or value (or an
        /// invalid date), 11 in multidrop mode; for the range (35) 9/10 the lower range value too
        /// high/low, 11/12 the upper one too high/low.
        /// </summary>
        private IEnumerable<byte> Answer(ushort command, byte[] request, out byte code)
        {
            List<byte> a = new List<byte>();
            int[] requestLengths = { 6, 1, 17, 24, 18, 21, 19, 3, 22, 32, 34, 4, 35, 9, 40, 4, 44, 1, 45, 4, 46, 4, 81, 1, 82, 7, 83, 1 };
            for (int i = 0; i < requestLengths.Length; i += 2)
            {
                if (requestLengths[i] == command && request.Length < requestLengths[i + 1])
                {
                    code = 5;
                    return a;
                }
            }
            code = 0;
            switch (command)
            {
                case 0:
                case 11:
                    a.AddRange(Identity());
                    break;
                case 1:
                    a.Add(PVUnit);
                    a.AddRange(Float(Reading));
                    break;
                case 2:
                    a.AddRange(Float(LoopCurrent));
                    a.AddRange(Float(PercentOfRange));
                    break;
                case 3:
                    a.AddRange(Float(LoopCurrent));
                    a.Add(PVUnit);
                    a.AddRange(Float(Reading));
                    break;
                case 6:
                    if (request[0] > (UniversalRevision < 6 ? 15 : 63))
                    {
                        code = 2;
                        break;
                    }
                    PollingAddress = request[0];
                    // Before revision 6 (or without its second byte) the address sets the mode:
                    // any address but 0 is multidrop.
                    LoopCurrentEnabled = UniversalRevision >= 6 && request.Length > 1 ? request[1] != 0 : PollingAddress == 0;
                    if (!LoopCurrentEnabled) _FixedCurrent = 0f;
                    a.Add(PollingAddress);
                    if (UniversalRevision >= 6) a.Add((byte)(LoopCurrentEnabled ? 1 : 0));
                    break;
                case 7:
                    a.Add(PollingAddress);
                    a.Add((byte)(LoopCurrentEnabled ? 1 : 0));
                    break;
                case 8:
                    a.AddRange(new byte[] { PVClassification, 250, 250, 250 });
                    break;
                case 9:
                    if (request.Length == 0)
                    {
                        code = 5;
                        break;
                    }
                    a.Add(AdditionalStatus()[0]);
                    foreach (byte variable in request.Take(UniversalRevision >= 7 ? 8 : 4))
                        a.AddRange(DeviceVariable(variable));
                    if (UniversalRevision >= 7)
                        a.AddRange(BitConverter.GetBytes((uint)(DateTime.Now.TimeOfDay.TotalMilliseconds * 32)).Reverse());
                    break;
                case 12:
                    a.AddRange(Packed(Message, 32));
                    break;
                case 13:
                    a.AddRange(Packed(Tag, 8));
                    a.AddRange(Packed(Descriptor, 16));
                    a.AddRange(new byte[] { (byte)Date.Day, (byte)Date.Month, (byte)(Date.Year - 1900) });
                    break;
                case 14:
                    a.AddRange(new byte[] { (byte)(SensorSerialNumber >> 16), (byte)(SensorSerialNumber >> 8), (byte)SensorSerialNumber, PVUnit });
                    a.AddRange(Float(SensorUpperLimit));
                    a.AddRange(Float(SensorLowerLimit));
                    a.AddRange(Float(SensorMinimumSpan));
                    break;
                case 15:
                    a.AddRange(new byte[] { 0, 0, RangeUnit });
                    a.AddRange(Float(URV));
                    a.AddRange(Float(LRV));
                    a.AddRange(Float(Damping));
                    a.AddRange(new byte[] { (byte)(WriteProtected ? 1 : 0), 250, 0 });
                    if (UniversalRevision >= 6) a.Add(0);
                    break;
                case 16:
                    a.AddRange(new byte[] { (byte)(FinalAssemblyNumber >> 16), (byte)(FinalAssemblyNumber >> 8), (byte)FinalAssemblyNumber });
                    break;
                case 17:
                    Message = Unpacked(request, 0, 32);
                    a.AddRange(request.Take(24));
                    break;
                case 18:
                    if (request[18] < 1 || request[18] > 31 || request[19] < 1 || request[19] > 12 || request[18] > DateTime.DaysInMonth(1900 + request[20], request[19]))
                    {
                        code = 9;
                        break;
                    }
                    Tag = Unpacked(request, 0, 8);
                    Descriptor = Unpacked(request, 6, 16);
                    Date = new DateTime(1900 + request[20], request[19], request[18]);
                    a.AddRange(request.Take(21));
                    break;
                case 19:
                    FinalAssemblyNumber = (uint)(request[0] << 16 | request[1] << 8 | request[2]);
                    a.AddRange(request.Take(3));
                    break;
                case 20:
                    a.AddRange(Latin1(LongTag, 32));
                    break;
                case 22:
                    LongTag = new string(request.Take(32).Select(b => (char)b).ToArray()).TrimEnd('\0', ' ');
                    a.AddRange(Latin1(LongTag, 32));
                    break;
                case 34:
                    float damping = ToFloat(request, 0);
                    if (damping < 0f)
                    {
                        code = 4;
                        break;
                    }
                    Damping = damping;
                    a.AddRange(Float(Damping));
                    break;
                case 35:
                    // Range values that are no number or outside the sensor's limits (in the PV
                    // unit, to which a range in another pressure unit is converted) are refused.
                    float upper = ToFloat(request, 1), lower = ToFloat(request, 5);
                    float toPV = Pascals.ContainsKey(request[0]) && Pascals.ContainsKey(PVUnit) ? Pascals[request[0]] / Pascals[PVUnit] : 1f;
                    if (!(lower * toPV <= SensorUpperLimit))
                        code = 9;
                    else if (!(lower * toPV >= SensorLowerLimit))
                        code = 10;
                    else if (!(upper * toPV <= SensorUpperLimit))
                        code = 11;
                    else if (!(upper * toPV >= SensorLowerLimit))
                        code = 12;
                    else
                    {
                        RangeUnit = request[0];
                        URV = upper;
                        LRV = lower;
                        a.AddRange(request.Take(9));
                    }
                    break;
                case 40:
                    float current = ToFloat(request, 0);
                    if (!LoopCurrentEnabled)
                        code = 11;
                    else if (current != 0f && current > FixedHigh)
                        code = 3;
                    else if (current != 0f && current < FixedLow)
                        code = 4;
                    else
                    {
                        // 0 leaves the fixed current mode.
                        _FixedCurrent = current;
                        a.AddRange(Float(current));
                    }
                    break;
                case 43:
                    _SensorOffset -= Reading;
                    _LowTrimPV = _PV;
                    break;
                case 44:
                    // The unit of the PV and of its range values.
                    PVUnit = RangeUnit = request[0];
                    a.Add(PVUnit);
                    break;
                case 45:
                case 46:
                    // The loop is held at 4 mA (45) or 20 mA (46); the request is the current
                    // measured in it, and the output is trimmed so that it gives the held current.
                    float measured = ToFloat(request, 0), held = command == 45 ? 4f : 20f;
                    if (!LoopCurrentEnabled)
                        code = 11;
                    else if (!IsFixed || Math.Abs(_FixedCurrent - held) > 0.001f)
                        code = 9;
                    else if (command == 45)
                        _DacOffset -= measured - held;
                    else
                    {
                        // The gain turns about the 4 mA point, which keeps its trim.
                        _DacGain -= (measured - held) / 16f;
                        _DacOffset += (measured - held) * 4f / 16f;
                    }
                    if (code == 0) a.AddRange(Float(measured));
                    break;
                case 48:
                    a.AddRange(AdditionalStatus());
                    break;
                case 81:
                    // The sensor (device variable 0): both trim points, each within its limits, at least the minimum span apart.
                    if (request[0] != 0)
                    {
                        code = 2;
                        break;
                    }
                    a.AddRange(new byte[] { 0, 3, PVUnit });
                    foreach (float limit in new[] { SensorLowerLimit, SensorUpperLimit, SensorLowerLimit, SensorUpperLimit, SensorMinimumSpan })
                        a.AddRange(Float(limit));
                    break;
                case 82:
                    // The sensor's trim (variable, trim point 1 lower / 2 upper, unit, value).
                    if (request[0] != 0 || request[1] < 1 || request[1] > 2)
                        code = 2;
                    else
                        code = Trim(request[1] == 2, ToFloat(request, 3));
                    if (code == 0) a.AddRange(request.Take(7));
                    break;
                case 83:
                    // The sensor's trim back to the factory's.
                    if (request[0] != 0)
                    {
                        code = 2;
                        break;
                    }
                    _SensorGain = 1f;
                    _SensorOffset = 0f;
                    _LowTrimPV = 0f;
                    a.Add(0);
                    break;
                case 134:
                case 135:
                    // This device's sensor trims (unit, value).
                    float value = request.Length >= 5 ? ToFloat(request, 1) : float.NaN;
                    code = float.IsNaN(value) ? (byte)5 : Trim(command == 135, value);
                    if (code == 0) a.AddRange(request);
                    break;
                default:
                    // Device-specific commands are taken as they come.
                    a.AddRange(request);
                    break;
            }
            return a;
        }

        /// <summary>
        /// A sensor trim: the applied process is to read as the value; the lower trim moves the
        /// reading, the upper one turns it about the point of the last lower or zero trim (10, the
        /// applied process too low, where that is the same point).
        /// </summary>
        private byte Trim(bool upper, float value)
        {
            if (upper && _PV == _LowTrimPV)
                return 10;
            if (!upper)
            {
                _SensorOffset += value - Reading;
                _LowTrimPV = _PV;
            }
            else
            {
                float low = _SensorGain * _LowTrimPV + _SensorOffset;
                _SensorGain = (value - low) / (_PV - _LowTrimPV);
                _SensorOffset = low - _SensorGain * _LowTrimPV;
            }
            return 0;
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

        /// <summary>ISO Latin-1 text in a field of length bytes, padded with NUL.</summary>
        private static byte[] Latin1(string text, int length)
        {
            byte[] bytes = new byte[length];
            for (int i = 0; i < length && i < (text ?? string.Empty).Length; i++)
                bytes[i] = (byte)text[i];
            return bytes;
        }

        /// <summary>The text of length characters packed from index, trailing spaces dropped.</summary>
        private static string Unpacked(byte[] data, int index, int length)
        {
            char[] text = new char[length];
            for (int i = 0; i < length; i += 4)
            {
                int word = data[index + i / 4 * 3] << 16 | data[index + i / 4 * 3 + 1] << 8 | data[index + i / 4 * 3 + 2];
                for (int j = 0; j < 4; j++)
                {
                    int c = (word >> (18 - 6 * j)) & 0x3F;
                    text[i + j] = (char)(c < 0x20 ? c + 0x40 : c);
                }
            }
            return new string(text).TrimEnd(' ');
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
