// Stand-in for an electric board of the calibrator on its serial port, behind a pseudo-terminal
// that stands for the port (CommDevices.Pty sets SOLVIZA_COMn to it). It answers the Cppi V2
// telegrams the program sends, with the device information and the readings a test or a run
// sets, and uploads its live data at the period the program asks for (auto upload, code 30).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using CommDevices;
using XmasCE.Protocols.Cppi;

namespace ElectricBoards
{
    public abstract class BoardSim : IDisposable
    {
        private readonly Pty pty;
        private volatile bool stopped;
        private int uploadMs;
        // By the board's own clock: the device's clock may be set.
        private readonly System.Diagnostics.Stopwatch uptime = System.Diagnostics.Stopwatch.StartNew();
        private long nextUpload;
        protected readonly object sync = new object();

        protected BoardSim(string portName, string deviceType, string firmware)
        {
            DeviceType = deviceType;
            FirmwareVersion = firmware;
            HardwareVersion = "V1.00";
            SerialNumber = "SIM0001";
            pty = new Pty(portName);
            new Thread(Serve) { IsBackground = true }.Start();
            new Thread(Upload) { IsBackground = true }.Start();
        }

        public string DeviceType { get; set; }
        /// <summary>"V1.00" and the like: the program reads the board generation from it.</summary>
        public string FirmwareVersion { get; set; }
        public string HardwareVersion { get; set; }
        public string SerialNumber { get; set; }
        /// <summary>The codes of the telegrams received, oldest first.</summary>
        public List<ushort> Codes { get; private set; } = new List<ushort>();

        private void Serve()
        {
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[1024];
            int n;
            while ((n = pty.Read(chunk)) > 0)
            {
                for (int i = 0; i < n; i++)
                    buffer.Add(chunk[i]);
                while (buffer.Count > 0)
                {
                    if (buffer[0] != iCppiTelegram.Head)
                    {
                        buffer.RemoveAt(0);
                        continue;
                    }
                    int used;
                    iCppiV2Telegram t = iCppiTelegram.Parse(buffer.ToArray(), 0, buffer.Count, out used);
                    if (t == null)
                        break;
                    buffer.RemoveRange(0, used);
                    lock (sync)
                        Codes.Add(t.Code);
                    Send(Reply(t));
                }
            }
        }

        private void Upload()
        {
            while (!stopped)
            {
                if (uploadMs > 0 && uptime.ElapsedMilliseconds >= nextUpload)
                {
                    nextUpload = uptime.ElapsedMilliseconds + uploadMs;
                    Send(new iCppiV2Telegram(1, 31, LiveData()));
                }
                Thread.Sleep(5);
            }
        }

        private void Send(iCppiV2Telegram t)
        {
            if (t != null && !stopped)
                pty.Write(t.GetBytes());
        }

        private iCppiV2Telegram Reply(iCppiV2Telegram t)
        {
            byte[] block = null;
            bool ok = true;
            switch (t.Code)
            {
                case 1: block = Encoding.ASCII.GetBytes(DeviceType); break;
                case 3: block = Encoding.ASCII.GetBytes(SerialNumber); break;
                case 6: block = Encoding.ASCII.GetBytes(FirmwareVersion); break;
                case 7: block = Encoding.ASCII.GetBytes(HardwareVersion); break;
                case 30:
                    // Enable and one or two flags, then the period (ms, 4 bytes, high first).
                    uploadMs = t.Length >= 6 && t.Block[0] == 1 ? Math.Max(20, ToInt(t.Block, t.Length - 4)) : 0;
                    break;
                case 31: block = LiveData(); break;
                case 60: case 110: case 120: break;
                case 111: block = new byte[] { 0 }; break;
                default: ok = Answer(t, out block); break;
            }
            iCppiV2Telegram answer = new iCppiV2Telegram(t.Address, t.Code, block);
            answer.Status = ok ? iCppiV2TelegramStatus.Ok : iCppiV2TelegramStatus.Failed;
            return answer;
        }

        /// <summary>The board's own commands: true with the answer's block where it takes the command.</summary>
        protected abstract bool Answer(iCppiV2Telegram t, out byte[] block);

        /// <summary>The live data block, as the board uploads it under code 31.</summary>
        protected abstract byte[] LiveData();

        protected static int ToInt(byte[] b, int i)
        {
            return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        }

        protected static float ToFloat(byte[] b, int i)
        {
            return BitConverter.ToSingle(new byte[] { b[i + 3], b[i + 2], b[i + 1], b[i] }, 0);
        }

        /// <summary>A value's bytes, high first.</summary>
        protected static byte[] HighFirst(byte[] littleEndian)
        {
            Array.Reverse(littleEndian);
            return littleEndian;
        }

        public void Dispose()
        {
            stopped = true;
            pty.Dispose();
        }
    }
}
