/*
 * Writes firmware into the CDP pressure core over a serial link, using the CSTLoader V2 commands
 * inherited from CstV2Loader. One shared instance starts on COM5, and setComName can move it to
 * another port by rebuilding the client and dispatcher. LoadFirmware parses the Intel HEX file
 * into contiguous segments and opens the port. It can soft-reset the module into its loader, then
 * reads the package length and timeouts and erases the flash. It sends each segment in
 * package-sized pieces while raising OnPMLoadingProgressChanged, then completes and exits the
 * loader, and the port is closed on every way out of the try.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using XmasCE.Comm.Core;
using XmasCE.Protocols.CSTLoaderV2;

namespace App.Updater
{
    /// <summary>
    /// Loader for the CDP core of the pressure modules on the external ports (A: COM5, B: COM6).
    /// Its firmware is an Intel HEX file, read into flash segments of 16-bit addresses, which are
    /// written after an erase of the flash.
    /// </summary>
    public class CDP_CSTLoader : CstV2Loader
    {
        private static object syncObject = new object();
        private static CDP_CSTLoader entity = null;
        /// <summary>
        /// Created lazily with double-checked locking. The outer null test skips the lock once the
        /// loader exists, and the inner one stops two threads that both saw null from each creating
        /// a loader. It always starts on COM5, and setComName moves it.
        /// </summary>
        internal static CDP_CSTLoader Entity
        {
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                            entity = new CDP_CSTLoader("COM5");
                    }
                }
                return entity;
            }
        }

        public event OnPMLoadingProgressChangedEventHandler OnPMLoadingProgressChanged;

        /// <summary>The last failure, set by the caller.</summary>
        public ErrorMessage Message;

        /// <summary>
        /// Uses 9600 baud, no parity, 8 data bits and two stop bits, the same settings setComName
        /// uses for a new port.
        /// </summary>
        private CDP_CSTLoader(string portName) : base(portName, 9600, Parity.None, 8, StopBits.Two)
        {
        }

        public void setComName(string portName)
        {
            // The current port is closed first so it is released before the client and dispatcher
            // are replaced, and the next Open connects on the new port. LoaderRunningBaudRate
            // keeps the value set in the base constructor.
            Close();
            Client = new iSerialCommClient(portName, 9600, Parity.None, 8, StopBits.Two);
            Dispatcher = new CSTLoaderV2Dispatcher(Client);
        }

        /// <summary>
        /// No power line is switched for this module, so PowerOn and PowerOff report success
        /// without acting. An UpgradeFirmware call without soft reset therefore only waits.
        /// </summary>
        public override bool PowerOn()
        {
            return true;
        }
        public override bool PowerOff()
        {
            return true;
        }

        /// <summary>Resets the module into its loader where reset is true, and writes the HEX file's segments.</summary>
        public bool LoadFirmware(string fileName, bool reset)
        {
            // The file is parsed before the port is opened, so a missing or malformed file throws
            // without touching the port.
            List<LSDFlashSegment> segments = ReadHex(fileName);
            if (!Open())
                return false;
            try
            {
                // A failed soft reset throws instead of returning false, and the finally still
                // closes the port.
                if (reset && !SoftReset())
                    throw new TallaViaException(1, "soft reset failed");
                CstV2LoaderParam param;
                // A zero package length is rejected because the write loop would never advance.
                // Type 0 asks for the inner-flash parameters, but only the package length and the
                // two timeouts are used here.
                if (!Cmd_GetDownloadParams(0, out param) || param.PackageLength == 0 || !Cmd_EraseFlash(param.FlashEraseResponseTimeMilliSecond))
                    return false;
                // total sums every segment's bytes first, so progress is a share of the whole
                // file. For example, 1000 bytes in 128-byte packages give 12.8 after the first
                // package and 100 after the eighth, which is 104 bytes.
                int total = 0, done = 0;
                foreach (LSDFlashSegment segment in segments)
                    total += segment.Block.Count;
                foreach (LSDFlashSegment segment in segments)
                {
                    for (int at = 0; at < segment.Block.Count; at += param.PackageLength)
                    {
                        // The last piece of a segment is shorter. A 300-byte segment with 128-byte
                        // packages goes out as 128, 128 and 44 bytes at Address, Address+128 and
                        // Address+256.
                        byte[] data = segment.Block.GetRange(at, System.Math.Min(param.PackageLength, segment.Block.Count - at)).ToArray();
                        if (!Cmd_DownloadData((uint)(segment.Address + at), data, param.PackageResponseTimeMilliSecond))
                            return false;
                        done += data.Length;
                        if (OnPMLoadingProgressChanged != null)
                            OnPMLoadingProgressChanged(done * 100f / total);
                    }
                }
                // ExitLoader is sent only if Complete succeeds.
                return Cmd_Complete() && Cmd_ExitLoader();
            }
            finally
            {
                Close();
            }
        }

        /// <summary>The data records of an Intel HEX file, consecutive records joined into one segment.</summary>
        private static List<LSDFlashSegment> ReadHex(string fileName)
        {
            List<LSDFlashSegment> segments = new List<LSDFlashSegment>();
            foreach (string line in File.ReadAllLines(fileName))
            {
                // Only data records (type 00) that start with ':' and have at least 11 characters
                // are read. Other record types, extended-address ones included, are skipped, so
                // each address is the record's own 16 bits.
                if (line.Length < 11 || line[0] != ':' || line.Substring(7, 2) != "00")
                    continue;
                // Characters 1-2 hold the byte count, 3-6 the address, 7-8 the record type, and
                // from 9 on the data as hex pairs.
                int count = int.Parse(line.Substring(1, 2), NumberStyles.HexNumber);
                ushort address = ushort.Parse(line.Substring(3, 4), NumberStyles.HexNumber);
                LSDFlashSegment last = segments.Count > 0 ? segments[segments.Count - 1] : null;
                // A record joins the last segment only if it starts right where that segment ends.
                // Records at 0x0100 with 16 bytes and then at 0x0110 form one segment, and a
                // following record at 0x0200 starts another. Records out of address order always
                // start new segments.
                if (last == null || last.Address + last.Block.Count != address)
                {
                    last = new LSDFlashSegment();
                    last.Address = address;
                    segments.Add(last);
                }
                for (int i = 0; i < count; i++)
                    last.Block.Add(byte.Parse(line.Substring(9 + 2 * i, 2), NumberStyles.HexNumber));
            }
            return segments;
        }

        public static string GetFWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, @"CDP-EX\s+V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10}");
        }
    }
}
