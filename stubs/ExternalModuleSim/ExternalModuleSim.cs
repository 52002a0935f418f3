// Stand-in for the device on an external port (A: COM5, B: COM6), behind a pseudo-terminal that
// stands for the port (CommDevices.Pty sets SOLVIZA_COM5 or _COM6 to it). It answers what the
// program sends: the "R:OVER::" probe and the text commands of a pressure module, and the Cppi V2
// telegrams of a current clamp or a current output module, with the readings a test or a run
// sets; with Kind None it stays silent, as an empty port does. Each module keeps what it is told
// and reports by it: the pressure module its zero, work mode (absolute/gauge), range (chosen or
// automatic), reading rate and calibrations (points kept by role, applied once submitted); the
// current clamp its range, zero, calibrations, linear correction and refresh rate (around the
// source board's loop, it reads what the board puts out); the current
// output module its calibrations, which shape the output it puts out. A fieldbus communication
// module (Fieldbus) answers the program's online test frame at 115200 baud; the comm server
// stand-in (stubs/FieldbusCommServer) is its stack and segment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CommDevices;
using ElectricBoards;
using XmasCE.Application.Core;
using XmasCE.Protocols.Cppi;

namespace ExternalModuleSim
{
    public enum ModuleKind { None, Pressure, CurrentClamp, CurrentOutput, Fieldbus }

    public class ExternalModuleSim : IDisposable
    {
        private readonly Pty pty;
        private readonly object sync = new object();
        private volatile bool stopped;
        private int uploadMs;
        // By the board's own clock: the device's clock may be set.
        private readonly System.Diagnostics.Stopwatch uptime = System.Diagnostics.Stopwatch.StartNew();
        private long nextUpload;
        private bool uploadOriginal;

        // The pressure module's state.
        private double zero_kPa;
        private string mode;
        private int rangeIndex, rate = 3;
        /// <summary>The calibration points kept by role ("L", "M", "H", or "1".."n" of a multi-range module): reference and reading, kPa.</summary>
        private readonly Dictionary<string, Dictionary<string, float[]>> calPoints = new Dictionary<string, Dictionary<string, float[]>>();
        /// <summary>The points of a calibration begun (OCAL:START) and not yet submitted, by role.</summary>
        private readonly Dictionary<string, Dictionary<string, float[]>> calSession = new Dictionary<string, Dictionary<string, float[]>>();
        private readonly Dictionary<string, string> calDates = new Dictionary<string, string>();

        // The current clamp's and the current output module's state.
        private readonly CalibrationMemory calibration = new CalibrationMemory();
        private readonly float[] clampZero = new float[2];
        private byte clampRange, refreshPeriod, refreshCount;
        private bool linearCorrecting;

        /// <summary>The device on the port (such as "COM5"), from now on until disposed.</summary>
        public ExternalModuleSim(string portName, ModuleKind kind)
        {
            Kind = kind;
            PressureUnit = "kPa";
            Temperature = 23.5;
            Barometer = 101.325;
            PressureRange = "0KPA:700KPA:G:0.02%";
            SerialNumber = "SIM0001";
            pty = new Pty(portName);
            new Thread(Serve) { IsBackground = true }.Start();
            new Thread(Upload) { IsBackground = true }.Start();
        }

        private ModuleKind kind;

        /// <summary>The device plugged in; a new one sends nothing on its own until told to.</summary>
        public ModuleKind Kind
        {
            get { return kind; }
            set { kind = value; uploadMs = 0; uploadOriginal = false; }
        }
        public string SerialNumber { get; set; }
        /// <summary>A pressure module's reading, in PressureUnit, of the type of its range (gauge or absolute).</summary>
        public double Pressure { get; set; }
        public string PressureUnit { get; set; }
        /// <summary>"lower:upper:A|G:accuracy", as the module answers R:ORAN; a module of several ranges lists them separated by ';'.</summary>
        public string PressureRange { get; set; }
        /// <summary>The pressure module's temperature (°C).</summary>
        public double Temperature { get; set; }
        /// <summary>The atmosphere (kPa) between a gauge and an absolute reading.</summary>
        public double Barometer { get; set; }
        /// <summary>The pressure module picks its range by the reading itself (R:OAUTO).</summary>
        public bool AutoRange { get; set; }
        /// <summary>A current clamp's reading (mA).</summary>
        public double Current { get; set; }
        /// <summary>The source board whose output loop the clamp is around: its output is then the clamp's current.</summary>
        public SourceBoardSim Loop { get; set; }

        private double Measured
        {
            get { return Loop != null ? Loop.Reading : Current; }
        }
        /// <summary>The output values a current output module was told, oldest first.</summary>
        public List<float> Outputs { get; private set; } = new List<float>();
        /// <summary>What a current output module puts out: the last value told, through its calibration.</summary>
        public float Output { get; private set; }
        /// <summary>The text commands received, oldest first.</summary>
        public List<string> Commands { get; private set; } = new List<string>();

        private string Version
        {
            get { return Kind == ModuleKind.CurrentClamp ? "MCC V1.00" : Kind == ModuleKind.CurrentOutput ? "COP V1.00" : "DPI150 V2.01"; }
        }

        private void Serve()
        {
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[1024];
            int n;
            while ((n = pty.Read(chunk)) > 0)
            {
                for (int i = 0; i < n; i++)
                    buffer.Add(chunk[i]);
                Handle(buffer);
            }
        }

        /// <summary>Sends the live data every period that the program asked for (auto upload).</summary>
        private void Upload()
        {
            while (!stopped)
            {
                if (uploadMs > 0 && uptime.ElapsedMilliseconds >= nextUpload)
                {
                    nextUpload = uptime.ElapsedMilliseconds + uploadMs;
                    Send(new iCppiV2Telegram(1, 31, LiveData(uploadOriginal)));
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>Answers every whole Cppi telegram or text line in buffer and removes it.</summary>
        private void Handle(List<byte> buffer)
        {
            while (buffer.Count > 0)
            {
                if (buffer[0] == iCppiTelegram.Head)
                {
                    int used;
                    iCppiV2Telegram t = iCppiTelegram.Parse(buffer.ToArray(), 0, buffer.Count, out used);
                    if (t == null)
                        return;
                    buffer.RemoveRange(0, used);
                    if (Kind == ModuleKind.CurrentClamp || Kind == ModuleKind.CurrentOutput)
                        Send(Answer(t));
                    continue;
                }
                if (Kind == ModuleKind.Fieldbus && buffer[0] == 0x05)
                {
                    // The online test: 05 04, its length (8), the data; the answer is 12 bytes.
                    if (buffer.Count < 3 || buffer.Count < buffer[2])
                        return;
                    byte[] request = buffer.GetRange(0, buffer[2]).ToArray();
                    buffer.RemoveRange(0, request.Length);
                    pty.Write(FieldbusAnswer(request));
                    continue;
                }
                int end = buffer.FindIndex(b => b == '\r' || b == '\n');
                if (end < 0)
                    return;
                string line = Encoding.ASCII.GetString(buffer.GetRange(0, end).ToArray());
                buffer.RemoveRange(0, end + 1);
                if (line.Length == 0 || Kind == ModuleKind.None)
                    continue;
                lock (sync)
                    Commands.Add(line);
                string answer = Answer(line);
                if (answer != null)
                {
                    pty.Write(Encoding.ASCII.GetBytes(answer + "\r\n"));
                }
            }
        }

        /// <summary>The module's answer to a frame: its head and data, the length 12, the FF and PA stacks' versions (2.01.004), a sum.</summary>
        private static byte[] FieldbusAnswer(byte[] request)
        {
            byte[] answer = { request[0], request[1], 12, 0, request.Length > 4 ? request[4] : (byte)0, 0, 2, 1, 4, 2, 1, 0 };
            for (int i = 0; i < 11; i++)
                answer[11] += answer[i];
            return answer;
        }

        private void Send(iCppiV2Telegram t)
        {
            if (t != null && !stopped)
                pty.Write(t.GetBytes());
        }

        private static string Number(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>The answer line to a text command; null where a module would not answer.</summary>
        private string Answer(string line)
        {
            string[] p = line.Split(':');
            string cmd = p.Length > 1 ? p[1] : string.Empty;
            string ok = "001:F:" + cmd + ":";
            if (p[0] == "R" && cmd == "OVER" && Kind != ModuleKind.Fieldbus)
                return ok + Version;
            if (Kind != ModuleKind.Pressure)
                return null;
            string refused = "001:E:" + cmd + ":1017";
            string a2 = p.Length > 2 ? p[2] : string.Empty, a3 = p.Length > 3 ? p[3] : string.Empty;
            lock (sync)
            {
                string[] ranges = Ranges;
                int index;
                switch (p[0] + ":" + cmd)
                {
                    case "R:OTYPE": return ok + SerialNumber;
                    case "R:ORAN":
                        if (a2.Length == 0)
                            return ok + WithMode(ranges[RangeIndex]);
                        return int.TryParse(a2, out index) && index >= 0 && index < ranges.Length ? ok + WithMode(ranges[index]) : refused;
                    case "R:MRMD": return ok + Number(Reading()) + ":" + PressureUnit;
                    case "R:ORCNT": return ok + ranges.Length;
                    case "R:OAUTO": return ok + (AutoRange ? "1" : "0");
                    case "W:OAUTO":
                        if (a2 != "0" && a2 != "1")
                            return refused;
                        AutoRange = a2 == "1";
                        return ok;
                    case "R:ORIDX": return ok + RangeIndex;
                    case "W:ORIDX":
                        if (!int.TryParse(a2, out index) || index < 0 || index >= ranges.Length)
                            return refused;
                        rangeIndex = index;
                        return ok;
                    case "R:OMODE": return ok + Mode;
                    case "W:OMODE":
                        if (a2 != "A" && a2 != "G")
                            return refused;
                        mode = a2;
                        return ok;
                    case "R:ORATE": return ok + rate;
                    case "W:ORATE":
                        if (!int.TryParse(a2, out index) || index <= 0)
                            return refused;
                        rate = index;
                        return ok;
                    case "R:OMFR": return ok + "2024-01-15";
                    case "R:OTEMP": return ok + Number(Temperature);
                    case "W:OZERO":
                        // The present reading becomes the standard value given (kPa); CANCEL takes the zero back.
                        double standard;
                        if (a2 == "CANCEL")
                            zero_kPa = 0;
                        else if (double.TryParse(a2, NumberStyles.Float, CultureInfo.InvariantCulture, out standard))
                            zero_kPa += ToKPa(Reading()) - standard;
                        else
                            return refused;
                        return ok;
                    case "W:OBURST":
                        return p.Length > 2 && p[2] == "0" ? ok : "001:E:OBURST:1024";
                    case "W:OCAL": case "W:OMCAL":
                        return Session(a2, a3, p.Length > 4 ? p[4] : string.Empty) ? ok : refused;
                    case "W:OCALP":
                        return Point(a3, a2, p) ? ok : refused;
                    case "W:OMCALP":
                        return int.TryParse(a2, out index) && index >= 1 && Point(a3, a2, p) ? ok : refused;
                    case "R:OCALP": case "R:OMCALP":
                        Dictionary<string, float[]> points;
                        float[] point;
                        if (!calPoints.TryGetValue(a3, out points) || !points.TryGetValue(a2, out point))
                            return refused;
                        return ok + Number(point[0]) + ":" + Number(point[1]);
                    case "R:OCALS": case "R:OMCALS":
                        return ok + (HasPoints("1") ? "1" : "0") + ":" + (HasPoints("0") ? "1" : "0") + ":" + (Applied() == null ? 0 : Applied().Count);
                    case "W:OCALD": case "W:OQCALD":
                        calDates[a2] = string.Join(":", p.Skip(3));
                        return ok;
                    case "R:OCALD":
                        string date;
                        return calDates.TryGetValue(a2, out date) ? ok + date : refused;
                    case "W:ORESTORE": case "W:OMRESTORE":
                        calPoints.Remove(a2);
                        calDates.Remove(a2);
                        return ok;
                    default: return "001:E:" + cmd + ":1018";
                }
            }
        }

        private string[] Ranges
        {
            get { return (PressureRange ?? string.Empty).Split(';'); }
        }

        /// <summary>The type the module reads in: the one set with W:OMODE, else its range's.</summary>
        public string Mode
        {
            get { return mode ?? RangeField(Ranges[0], 2); }
        }

        private static string RangeField(string range, int field)
        {
            string[] f = range.Split(':');
            return f.Length > field ? f[field].Trim().ToUpperInvariant() : string.Empty;
        }

        private string WithMode(string range)
        {
            string[] f = range.Split(':');
            if (f.Length > 2)
                f[2] = Mode;
            return string.Join(":", f);
        }

        /// <summary>The range read in: the one chosen, or with AutoRange the smallest whose upper value holds the reading.</summary>
        private int RangeIndex
        {
            get
            {
                string[] ranges = Ranges;
                if (!AutoRange)
                    return Math.Min(rangeIndex, ranges.Length - 1);
                double reading = Math.Abs(ToKPa(Reading()));
                for (int i = 0; i < ranges.Length; i++)
                    if (reading <= UpperKPa(ranges[i]))
                        return i;
                return ranges.Length - 1;
            }
        }

        private static double UpperKPa(string range)
        {
            Match m = Regex.Match(RangeField(range, 1), @"^([-+0-9.eE]+)\s*(.+)$");
            double upper;
            Unit unit = m.Success ? Units.GetUnitByName(m.Groups[2].Value) : null;
            if (unit == null || !double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out upper))
                return double.MaxValue;
            return Units.Convert(upper, unit, XmasCE.Application.Core.PressureUnit.kPa);
        }

        private double ToKPa(double value)
        {
            return Units.Convert(value, Units.GetUnitByName(PressureUnit), XmasCE.Application.Core.PressureUnit.kPa);
        }

        private double FromKPa(double kPa)
        {
            return Units.Convert(kPa, XmasCE.Application.Core.PressureUnit.kPa, Units.GetUnitByName(PressureUnit));
        }

        /// <summary>
        /// What the module reads, in PressureUnit: the pressure in the work mode's type, through the
        /// calibration kept (the user's, else the maker's), less the zero. While a calibration is
        /// begun and not submitted it reads the pressure as it is.
        /// </summary>
        private double Reading()
        {
            double kPa = ToKPa(Pressure);
            string native = RangeField(Ranges[0], 2);
            if (Mode == "A" && native == "G")
                kPa += Barometer;
            else if (Mode == "G" && native == "A")
                kPa -= Barometer;
            if (calSession.Count > 0)
                return FromKPa(kPa);
            Dictionary<string, float[]> points = Applied();
            if (points != null)
                kPa = Map(kPa, points.Values.OrderBy(v => v[1]).ToArray());
            return FromKPa(kPa - zero_kPa);
        }

        private bool HasPoints(string role)
        {
            Dictionary<string, float[]> points;
            return calPoints.TryGetValue(role, out points) && points.Count > 0;
        }

        private Dictionary<string, float[]> Applied()
        {
            return HasPoints("0") ? calPoints["0"] : HasPoints("1") ? calPoints["1"] : null;
        }

        /// <summary>The reading (kPa) mapped from the readings of the points onto their references.</summary>
        private static double Map(double kPa, float[][] points)
        {
            if (points.Length == 1)
                return kPa + points[0][0] - points[0][1];
            int k = 0;
            while (k < points.Length - 2 && kPa > points[k + 1][1])
                k++;
            float[] a = points[k], b = points[k + 1];
            if (a[1] == b[1])
                return kPa + a[0] - a[1];
            return a[0] + (kPa - a[1]) * (b[0] - a[0]) / (b[1] - a[1]);
        }

        /// <summary>OCAL/OMCAL START, COUNT, SUBMIT and ABORT of a role.</summary>
        private bool Session(string step, string role, string count)
        {
            switch (step)
            {
                case "START":
                    calSession[role] = new Dictionary<string, float[]>();
                    return true;
                case "COUNT":
                    int n;
                    return calSession.ContainsKey(role) && int.TryParse(count, out n) && n > 0;
                case "SUBMIT":
                    Dictionary<string, float[]> points;
                    if (!calSession.TryGetValue(role, out points) || points.Count == 0)
                        return false;
                    calPoints[role] = points;
                    calSession.Remove(role);
                    return true;
                case "ABORT":
                    calSession.Remove(role);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>A point (reference and reading, kPa: the last two fields) of the calibration begun for the role.</summary>
        private bool Point(string role, string name, string[] p)
        {
            Dictionary<string, float[]> points;
            float reference, reading;
            if (p.Length < 6 || !calSession.TryGetValue(role, out points)
                || !float.TryParse(p[4], NumberStyles.Float, CultureInfo.InvariantCulture, out reference)
                || !float.TryParse(p[5], NumberStyles.Float, CultureInfo.InvariantCulture, out reading))
                return false;
            points[name] = new[] { reference, reading };
            return true;
        }

        /// <summary>The answer to a Cppi telegram of a current clamp or current output module.</summary>
        private iCppiV2Telegram Answer(iCppiV2Telegram t)
        {
            byte[] block = null;
            bool ok = true;
            bool clamp = Kind == ModuleKind.CurrentClamp;
            byte item = t.Length >= 1 ? t.Block[0] : (byte)0;
            lock (sync)
            {
                switch (t.Code)
                {
                    case 1: block = Encoding.ASCII.GetBytes(clamp ? "MCC" : "COP"); break;
                    case 3: block = Encoding.ASCII.GetBytes(SerialNumber); break;
                    case 6: block = Encoding.ASCII.GetBytes(Version); break;
                    case 7: block = Encoding.ASCII.GetBytes("V1.00"); break;
                    case 30:
                        // Auto upload: enable, the clamp's diagnosis and original flags (the output
                        // module's original flag), then the period (ms, 4 bytes, high first).
                        uploadMs = t.Length >= 5 && t.Block[0] == 1 ? Math.Max(20, t.Block[t.Length - 4] << 24 | t.Block[t.Length - 3] << 16 | t.Block[t.Length - 2] << 8 | t.Block[t.Length - 1]) : 0;
                        uploadOriginal = clamp && t.Length >= 7 && t.Block[2] == 1;
                        break;
                    case 31: block = LiveData(clamp && t.Length >= 1 && (t.Block[0] & 0x02) != 0); break;
                    case 40:
                        if (clamp)
                        {
                            // The clamp's range: 0 (25 mA) or 1 (100 mA).
                            ok = t.Length >= 1 && item <= 1;
                            if (ok)
                                clampRange = item;
                        }
                        else if (t.Length >= 6)
                        {
                            // The output value: item, type, value as a float, high first.
                            float target = BitConverter.ToSingle(new byte[] { t.Block[5], t.Block[4], t.Block[3], t.Block[2] }, 0);
                            Outputs.Add(target);
                            Output = (float)calibration.Apply(target, item, true, 71, 72);
                        }
                        else
                            ok = false;
                        break;
                    case 43:
                        // The clamp's zero of its range: 1 zeroes, 0 takes the zero back.
                        ok = clamp && t.Length >= 1;
                        if (ok)
                            clampZero[clampRange] = item == 1 ? ClampValue() + clampZero[clampRange] : 0;
                        break;
                    case 71: case 72:
                        ok = calibration.Set(t.Code, t.Block, true);
                        break;
                    case 73:
                        // The clamp's linear correction; the output module has none.
                        ok = clamp && calibration.Set(t.Code, t.Block, false);
                        break;
                    case 78: case 79: case 81: case 82:
                        // The clamp clears with 78/79 and reads with 81/82, the output module the other way round.
                        bool read = clamp ? t.Code >= 81 : t.Code <= 79;
                        ushort setCode = (ushort)(t.Code == 78 || t.Code == 81 ? 71 : 72);
                        ok = t.Length >= 1;
                        if (ok && read)
                            ok = (block = calibration.Get(setCode, item)) != null;
                        else if (ok)
                            calibration.Clear(setCode, item);
                        break;
                    case 74: case 80: case 83: case 100: case 101:
                        ok = clamp && ClampOnly(t, item, ref block);
                        break;
                    case 60: case 120: break;
                    default: ok = false; break;
                }
            }
            iCppiV2Telegram answer = new iCppiV2Telegram(t.Address, t.Code, block);
            answer.Status = ok ? iCppiV2TelegramStatus.Ok : iCppiV2TelegramStatus.Failed;
            return answer;
        }

        /// <summary>The clamp's linear correction (74 clears, 80 begins or ends one, 83 reads) and refresh rate (100 sets, 101 reads).</summary>
        private bool ClampOnly(iCppiV2Telegram t, byte item, ref byte[] block)
        {
            switch (t.Code)
            {
                case 74:
                    calibration.Clear(73, item);
                    return t.Length >= 1;
                case 80:
                    linearCorrecting = t.Length >= 1 && item == 1;
                    return t.Length >= 1;
                case 83:
                    return t.Length >= 1 && (block = calibration.Get(73, item)) != null;
                case 100:
                    if (t.Length < 2)
                        return false;
                    refreshPeriod = t.Block[0];
                    refreshCount = t.Block[1];
                    return true;
                default:
                    block = new byte[] { refreshPeriod, refreshCount };
                    return true;
            }
        }

        /// <summary>The clamp's reading in its range: through its calibration, then its linear correction (not while one is being made), less its zero.</summary>
        private float ClampValue()
        {
            double value = calibration.Apply(Measured, clampRange, true, 71, 72);
            if (!linearCorrecting)
                value = calibration.Apply(value, clampRange, false, 73);
            return (float)value - clampZero[clampRange];
        }

        /// <summary>Flags (normal mode, constant source; bit 1: a raw value follows), the item (the clamp's range), the value and the raw value, floats high first.</summary>
        private byte[] LiveData(bool original)
        {
            var data = new List<byte>();
            lock (sync)
            {
                bool clamp = Kind == ModuleKind.CurrentClamp;
                data.Add((byte)(clamp && original ? 0x02 : 0x00));
                data.Add(clamp ? clampRange : (byte)0);
                data.AddRange(HighFirst(clamp ? ClampValue() : Output));
                if (clamp && original)
                    data.AddRange(HighFirst((float)Measured));
            }
            return data.ToArray();
        }

        private static byte[] HighFirst(float value)
        {
            byte[] v = BitConverter.GetBytes(value);
            Array.Reverse(v);
            return v;
        }

        public void Dispose()
        {
            stopped = true;
            pty.Dispose();
        }
    }
}
