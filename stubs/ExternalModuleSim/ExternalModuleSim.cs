// Stand-in for the device on an external port (A: COM5, B: COM6), behind a pseudo-terminal that
// stands for the port (CommDevices.Pty sets SOLVIZA_COM5 or _COM6 to it). It answers what the
// program sends: the "R:OVER::" probe and the text commands of a pressure module, and the Cppi V2
// telegrams of a current clamp or a current output module, with the readings a test or a run
// sets. It computes nothing that the program shows; with Kind None it stays silent, as an empty
// port does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using CommDevices;
using XmasCE.Protocols.Cppi;

namespace ExternalModuleSim
{
    public enum ModuleKind { None, Pressure, CurrentClamp, CurrentOutput }

    public class ExternalModuleSim : IDisposable
    {
        private readonly Pty pty;
        private readonly object sync = new object();
        private volatile bool stopped;
        private int uploadMs;
        private DateTime nextUpload;

        /// <summary>The device on the port (such as "COM5"), from now on until disposed.</summary>
        public ExternalModuleSim(string portName, ModuleKind kind)
        {
            Kind = kind;
            PressureUnit = "kPa";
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
            set { kind = value; uploadMs = 0; }
        }
        public string SerialNumber { get; set; }
        /// <summary>A pressure module's reading, in PressureUnit.</summary>
        public double Pressure { get; set; }
        public string PressureUnit { get; set; }
        /// <summary>"lower:upper:A|G:accuracy", as the module answers R:ORAN.</summary>
        public string PressureRange { get; set; }
        /// <summary>A current clamp's reading (mA).</summary>
        public double Current { get; set; }
        /// <summary>The output values a current output module was told, oldest first.</summary>
        public List<float> Outputs { get; private set; } = new List<float>();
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
                if (uploadMs > 0 && DateTime.Now >= nextUpload)
                {
                    nextUpload = DateTime.Now.AddMilliseconds(uploadMs);
                    Send(new iCppiV2Telegram(1, 31, LiveData()));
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
            if (p[0] == "R" && cmd == "OVER")
                return ok + Version;
            if (Kind != ModuleKind.Pressure)
                return null;
            switch (p[0] + ":" + cmd)
            {
                case "R:OTYPE": return ok + SerialNumber;
                case "R:ORAN": return ok + PressureRange;
                case "R:MRMD": return ok + Number(Pressure) + ":" + PressureUnit;
                case "R:ORCNT": return ok + "1";
                case "R:OAUTO": return ok + "0";
                case "R:OMFR": return ok + "2024-01-15";
                case "R:OTEMP": return ok + "23.5";
                case "W:OZERO": return ok;
                case "W:OBURST":
                    return p.Length > 2 && p[2] == "0" ? ok : "001:E:OBURST:1024";
                default: return "001:E:" + cmd + ":1018";
            }
        }

        /// <summary>The answer to a Cppi telegram of a current clamp or current output module.</summary>
        private iCppiV2Telegram Answer(iCppiV2Telegram t)
        {
            byte[] block = null;
            bool ok = true;
            switch (t.Code)
            {
                case 1: block = Encoding.ASCII.GetBytes(Kind == ModuleKind.CurrentClamp ? "MCC" : "COP"); break;
                case 3: block = Encoding.ASCII.GetBytes(SerialNumber); break;
                case 6: block = Encoding.ASCII.GetBytes(Version); break;
                case 7: block = Encoding.ASCII.GetBytes("V1.00"); break;
                case 30:
                    // Auto upload: enable, one or two flags, then the period (ms, 4 bytes, high first).
                    uploadMs = t.Block.Length >= 5 && t.Block[0] == 1 ? Math.Max(20, t.Block[t.Length - 4] << 24 | t.Block[t.Length - 3] << 16 | t.Block[t.Length - 2] << 8 | t.Block[t.Length - 1]) : 0;
                    break;
                case 31: block = LiveData(); break;
                case 40:
                    // A current output module takes its output value (0x00, type, value as a float, high first).
                    if (Kind == ModuleKind.CurrentOutput && t.Length >= 6)
                        lock (sync)
                            Outputs.Add(BitConverter.ToSingle(new byte[] { t.Block[5], t.Block[4], t.Block[3], t.Block[2] }, 0));
                    break;
                case 43: case 60: case 120: break;
                default: ok = false; break;
            }
            iCppiV2Telegram answer = new iCppiV2Telegram(t.Address, t.Code, block);
            answer.Status = ok ? iCppiV2TelegramStatus.Ok : iCppiV2TelegramStatus.Failed;
            return answer;
        }

        /// <summary>Flags (normal mode, constant source), item 0, the value as a float, high first.</summary>
        private byte[] LiveData()
        {
            float value;
            lock (sync)
                value = Kind == ModuleKind.CurrentOutput ? (Outputs.Count > 0 ? Outputs[Outputs.Count - 1] : 0f) : (float)Current;
            byte[] v = BitConverter.GetBytes(value);
            return new byte[] { 0x00, 0x00, v[3], v[2], v[1], v[0] };
        }

        public void Dispose()
        {
            stopped = true;
            pty.Dispose();
        }
    }
}
