// Stand-in for a module board in its firmware loader, behind a pseudo-terminal that stands for the
// module's port (CommDevices.Pty sets SOLVIZA_<port> to it). It takes the Cppi V2 soft reset
// (address 1, code 200) and the CSTLoader V2 commands (frames as in XmasCE.Protocols.CSTLoaderV2):
// download parameters (1), firmware version (3), checksum (4), baud rate (5), erase (10), data
// (11), complete (12), exit (15), and keeps what is written in its flash.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using CommDevices;
using XmasCE.Conversion;
using XmasCE.Protocols.Cppi;
using XmasCE.Protocols.CSTLoaderV2;

namespace ModuleLoaderSim
{
    public class ModuleLoaderSim : IDisposable
    {
        public const uint VectorTableAddress = 0x08000000, VectorTableLength = 0x100;
        public const uint InnerFlashAddress = 0x08000100, InnerFlashLength = 0x10000;
        public const ushort PackageLength = 64;

        private readonly Pty pty;

        public ModuleLoaderSim(string portName)
        {
            Flash = new byte[VectorTableLength + InnerFlashLength];
            FirmwareVersion = "V1.00.00.00";
            pty = new Pty(portName);
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>The flash from VectorTableAddress on; 0xFF where erased.</summary>
        public byte[] Flash { get; private set; }
        public string FirmwareVersion { get; set; }
        public bool Reset { get; private set; }
        public bool Completed { get; private set; }
        public bool Exited { get; private set; }

        private void Serve()
        {
            List<byte> buffer = new List<byte>();
            byte[] chunk = new byte[4096];
            int n;
            while ((n = pty.Read(chunk)) > 0)
            {
                for (int i = 0; i < n; i++)
                    buffer.Add(chunk[i]);
                while (Take(buffer))
                {
                }
            }
        }

        /// <summary>Answers the first whole frame in buffer and removes it; false where none is whole.</summary>
        private bool Take(List<byte> buffer)
        {
            byte[] bytes = buffer.ToArray();
            int used;
            iCppiV2Telegram telegram = iCppiTelegram.Parse(bytes, 0, bytes.Length, out used);
            if (telegram != null)
            {
                buffer.RemoveRange(0, used);
                Reset = telegram.Code == 200;
                pty.Write(new iCppiV2Telegram(telegram.Address, telegram.Code).GetBytes());
                return true;
            }
            int start = buffer.IndexOf(CSTLoaderV2Command.Head);
            if (start < 0 || buffer.Count - start < 7)
                return false;
            int length = (buffer[start + 4] << 8) | buffer[start + 5];
            if (buffer.Count - start < 7 + length)
                return false;
            byte[] frame = buffer.GetRange(start, 7 + length).ToArray();
            buffer.RemoveRange(0, start + 7 + length);
            if (CSTLoaderV2Command.Sum(frame, 0, 6 + length) != frame[6 + length])
                return true;
            byte[] param = new byte[length];
            Array.Copy(frame, 6, param, 0, length);
            Answer(frame[1], frame[2], frame[3], param);
            return true;
        }

        private void Answer(byte master, byte slave, byte command, byte[] param)
        {
            List<byte> data = new List<byte>();
            byte status = 0;
            switch (command)
            {
                case 1:
                    data.AddRange(IBitConverter.GetBytes(PackageLength, false));
                    data.AddRange(IBitConverter.GetBytes((ushort)500, false));
                    data.AddRange(IBitConverter.GetBytes((ushort)1000, false));
                    if (param[0] == 0)
                        foreach (uint v in new uint[] { VectorTableAddress, VectorTableLength, 0, InnerFlashAddress, InnerFlashLength, VectorTableLength })
                            data.AddRange(IBitConverter.GetBytes(v, false));
                    else
                        data.AddRange(new byte[12]);
                    break;
                case 3:
                    data.AddRange(Encoding.ASCII.GetBytes(FirmwareVersion));
                    break;
                case 4:
                    uint start = IBitConverter.ToUInt32(param, 0, false) - VectorTableAddress, length = IBitConverter.ToUInt32(param, 4, false);
                    ushort crc = iCppiTelegram.Crc16(Flash, (int)start, (int)length);
                    data.AddRange(IBitConverter.GetBytes(crc, false));
                    break;
                case 10:
                    for (int i = 0; i < Flash.Length; i++)
                        Flash[i] = 0xFF;
                    break;
                case 11:
                    uint at = IBitConverter.ToUInt32(param, 0, false) - VectorTableAddress;
                    if (at + param.Length - 4 > Flash.Length)
                        status = 1;
                    else
                        Array.Copy(param, 4, Flash, at, param.Length - 4);
                    break;
                case 12:
                    Completed = true;
                    break;
                case 15:
                    Exited = true;
                    return;
            }
            List<byte> frame = new List<byte> { CSTLoaderV2Command.Head, slave, master, command, status, (byte)(data.Count >> 8), (byte)data.Count };
            frame.AddRange(data);
            frame.Add(CSTLoaderV2Command.Sum(frame, 0, frame.Count));
            pty.Write(frame.ToArray());
        }

        public void Dispose()
        {
            pty.Dispose();
        }
    }
}
