/*
 * Shared base for module firmware loaders that speak CSTLoader V2 through a Dispatcher built on
 * the IComm Client. Each Cmd_ method sends one numbered command from MasterAddress to
 * SlaveAddress, reports whether the reply was OK and unpacks any returned fields. UpgradeFirmware
 * opens the link and puts the module into its loader, either by a Cppi soft reset or by the
 * subclass's PowerOff/PowerOn. It then hands over to DownloadFirmware, which reads the download
 * parameters, erases flash, writes up to three image regions in packages, checks the inner-flash
 * CRC and leaves the loader. Progress goes out through OnLoadingProgressChanged, and Open and
 * Close bracket the whole sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;

using XmasCE.Comm.Core;
using XmasCE.Conversion;
using XmasCE.Protocols.Cppi;
using XmasCE.Protocols.CSTLoaderV2;

namespace App.Updater
{
    /// <summary>
    /// During DownloadFirmware, percent climbs toward 100 as a share of all bytes to be sent.
    /// </summary>
    public delegate void OnLoadingProgressChangedEventHandler(CstV2Loader loader, float percent);

    /// <summary>
    /// Base of the module firmware loaders: the CSTLoader V2 commands on the module's link (a serial
    /// port here, I2C for ACM), and the download of a firmware image (.bin) into the module's flash.
    /// </summary>
    public abstract class CstV2Loader
    {
        /// <summary>
        /// Set by the serial constructor or by a subclass. The parameterless constructor leaves
        /// Client and Dispatcher null, so a subclass using it must assign both before Open.
        /// </summary>
        public IComm Client;
        public CSTLoaderV2Dispatcher Dispatcher;
        /// <summary>
        /// Placed in every command that Execute builds.
        /// </summary>
        public byte MasterAddress = 0;
        public byte SlaveAddress = 1;
        /// <summary>Baud rate of the loader's link while it downloads.</summary>
        public int LoaderRunningBaudRate;

        public event OnLoadingProgressChangedEventHandler OnLoadingProgressChanged;

        protected CstV2Loader()
        {
        }

        protected CstV2Loader(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            Client = new iSerialCommClient(portName, baudRate, parity, dataBits, stopBits);
            Dispatcher = new CSTLoaderV2Dispatcher(Client);
            // Only records the starting baud rate, and nothing in this class changes the port's
            // rate.
            LoaderRunningBaudRate = baudRate;
        }

        public abstract bool PowerOn();
        public abstract bool PowerOff();

        public bool Open()
        {
            // An already open client is reused rather than reconnected.
            return Client.IsOpen || Client.Connect();
        }

        public void Close()
        {
            if (Client.IsOpen)
                Client.Close();
        }

        /// <summary>Asks the running firmware (Cppi address 1, code 200) to restart into its loader.</summary>
        public virtual bool SoftReset()
        {
            // A separate Cppi dispatcher works on the same Client, and the firmware has 2 s to
            // answer before the status check fails.
            iCppiV2Dispatcher dispatcher = new iCppiV2Dispatcher(Client);
            return iCppiV2Telegram.IsStatusOk(dispatcher.Execute(new iCppiV2Telegram(1, 200), new iCppiV2Policy(2 * 1000)) as iCppiV2Telegram);
        }

        private CSTLoaderV2Response Execute(byte command, byte[] param, int responseMilliSeconds, int interval)
        {
            // The response time and interval go into the policy unchanged for each command.
            return Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, command, param), new CSTLoaderV2Policy(responseMilliSeconds, interval)) as CSTLoaderV2Response;
        }

        public virtual bool Cmd_GetDownloadParams(byte type, out CstV2LoaderParam param)
        {
            // param stays null when the command fails.
            param = null;
            CSTLoaderV2Response response = Execute(1, new byte[] { type }, 1500, 300);
            if (!response.IsOK())
                return false;
            // Reply layout: bytes 0-1 hold the package length, 2-3 the package response time and
            // 4-5 the erase time in ms. Type 0 adds six 32-bit fields at offsets 6 to 26: the
            // vector table, then the inner flash, each as start, length and offset in the .bin.
            // Any other type adds three 32-bit external-flash fields at 6, 10 and 14.
            byte[] b = response.Block;
            param = new CstV2LoaderParam();
            param.PackageLength = IBitConverter.ToUInt16(b, 0, false);
            param.PackageResponseTimeMilliSecond = IBitConverter.ToUInt16(b, 2, false);
            param.FlashEraseResponseTimeMilliSecond = IBitConverter.ToUInt16(b, 4, false);
            if (type == 0)
            {
                param.InterruptVectorTableStartAddress = IBitConverter.ToUInt32(b, 6, false);
                param.InterruptVectorTableLength = IBitConverter.ToUInt32(b, 10, false);
                param.InterruptVectorTableOffset_bin = IBitConverter.ToUInt32(b, 14, false);
                param.InnerFlashStartAddress = IBitConverter.ToUInt32(b, 18, false);
                param.InnerFlashLength = IBitConverter.ToUInt32(b, 22, false);
                param.InnerFlashOffset_bin = IBitConverter.ToUInt32(b, 26, false);
            }
            else
            {
                param.ExtFlashStartAddress = IBitConverter.ToUInt32(b, 6, false);
                param.ExtFlashLength = IBitConverter.ToUInt32(b, 10, false);
                param.ExtFlashOffset_bin = IBitConverter.ToUInt32(b, 14, false);
            }
            return true;
        }

        public virtual bool Cmd_GetFirmwareVersion(out string version)
        {
            CSTLoaderV2Response response = Execute(3, null, 1500, 300);
            // The whole reply block is taken as ASCII text, and version is empty on failure.
            version = response.IsOK() ? System.Text.Encoding.ASCII.GetString(response.Block, 0, response.Block.Length) : string.Empty;
            return response.IsOK();
        }

        public virtual bool Cmd_GetFirmwareChecksum(uint start, uint length, out ushort crc)
        {
            List<byte> param = new List<byte>();
            // The parameters are the start and then the length, four bytes each, as IBitConverter
            // writes them with false.
            param.AddRange(IBitConverter.GetBytes(start, false));
            param.AddRange(IBitConverter.GetBytes(length, false));
            CSTLoaderV2Response response = Execute(4, param.ToArray(), 1500, 300);
            // crc is 0 when the command fails.
            crc = response.IsOK() ? IBitConverter.ToUInt16(response.Block, 0, false) : (ushort)0;
            return response.IsOK();
        }

        public virtual bool Cmd_ChangeBaudRate(int baudRate)
        {
            return Execute(5, IBitConverter.GetBytes(baudRate, false), 1500, 300).IsOK();
        }

        public virtual bool Cmd_EraseFlash(int responseMilliSeconds)
        {
            // The erase timeout comes from the download parameters instead of the fixed 1.5 s the
            // other commands use.
            return Execute(10, null, responseMilliSeconds, 300).IsOK();
        }

        public virtual bool Cmd_DownloadData(uint address, byte[] data, int responseMilliSeconds)
        {
            // The parameters are four address bytes followed by the data.
            List<byte> param = new List<byte>(IBitConverter.GetBytes(address, false));
            param.AddRange(data);
            return Execute(11, param.ToArray(), responseMilliSeconds, 300).IsOK();
        }

        public virtual bool Cmd_Complete()
        {
            return Execute(12, null, 1500, 500).IsOK();
        }

        public virtual bool Cmd_ExitLoader()
        {
            // Command 15 is sent with a zero response time and a 1 s interval.
            return Execute(15, null, 0, 1000).IsOK();
        }

        /// <summary>
        /// Brings the module into its loader (soft reset, or a power cycle where the module is reset
        /// by its power line) and downloads the image.
        /// </summary>
        public virtual bool UpgradeFirmware(string fileName, bool softReset)
        {
            // A missing file or a port that will not open returns false before any reset.
            if (!File.Exists(fileName) || !Open())
                return false;
            try
            {
                if (softReset)
                {
                    if (!SoftReset())
                        throw new TallaViaException(1, "soft reset failed");
                }
                else
                {
                    // Power cycling goes through the subclass: off, a 500 ms pause, then on.
                    PowerOff();
                    Thread.Sleep(500);
                    PowerOn();
                }
                // Either way of reset is followed by a further 200 ms before the first loader
                // command.
                Thread.Sleep(200);
                return DownloadFirmware(fileName);
            }
            finally
            {
                // Runs on success, on a false return and on an exception alike.
                Close();
            }
        }

        /// <summary>
        /// Erases the flash, writes the vector table and the inner flash (and the external flash
        /// where the loader has one) from the image in packages of the loader's length, checks the
        /// inner flash's CRC, then completes and leaves the loader.
        /// </summary>
        public bool DownloadFirmware(string fileName)
        {
            // The whole .bin is read into memory, and each region is found by its offset in the
            // image, not by its flash address.
            byte[] image = File.ReadAllBytes(fileName);
            CstV2LoaderParam param, ext;
            if (!Cmd_GetDownloadParams(0, out param) || param.PackageLength == 0)
                return false;
            // When type 1 fails, the external region comes from a new CstV2LoaderParam, and
            // SegmentLength clamps it like the others.
            if (!Cmd_GetDownloadParams(1, out ext))
                ext = new CstV2LoaderParam();
            // Each row holds the flash address, the offset in the image and the length: first the
            // vector table, then the inner flash, then the external flash.
            uint[,] segments = {
                { param.InterruptVectorTableStartAddress, param.InterruptVectorTableOffset_bin, param.InterruptVectorTableLength },
                { param.InnerFlashStartAddress, param.InnerFlashOffset_bin, param.InnerFlashLength },
                { ext.ExtFlashStartAddress, ext.ExtFlashOffset_bin, ext.ExtFlashLength } };
            // total is the clamped size of all three regions, so progress is relative to every
            // byte that will be written.
            long total = 0, done = 0;
            for (int i = 0; i < 3; i++)
                total += SegmentLength(image, segments[i, 1], segments[i, 2]);
            // Flash is erased once, after the parameters are read and before any data is sent.
            if (!Cmd_EraseFlash(param.FlashEraseResponseTimeMilliSecond))
                return false;
            for (int i = 0; i < 3; i++)
            {
                uint length = SegmentLength(image, segments[i, 1], segments[i, 2]);
                for (uint at = 0; at < length; at += param.PackageLength)
                {
                    // The last package of a region is shorter: 1808 bytes with 512-byte packages
                    // go out as 512, 512, 512 and 272.
                    byte[] data = new byte[Math.Min(param.PackageLength, length - at)];
                    Array.Copy(image, segments[i, 1] + at, data, 0, data.Length);
                    if (!Cmd_DownloadData(segments[i, 0] + at, data, param.PackageResponseTimeMilliSecond))
                        return false;
                    done += data.Length;
                    if (OnLoadingProgressChanged != null)
                        OnLoadingProgressChanged(this, done * 100f / total);
                }
            }
            // Only the inner-flash region is verified. The module's CRC over the written range
            // must equal iCppiTelegram.Crc16 over the same bytes of the image.
            uint innerLength = SegmentLength(image, param.InnerFlashOffset_bin, param.InnerFlashLength);
            ushort crc;
            if (!Cmd_GetFirmwareChecksum(param.InnerFlashStartAddress, innerLength, out crc)
                || crc != iCppiTelegram.Crc16(image, (int)param.InnerFlashOffset_bin, (int)innerLength))
                return false;
            return Cmd_Complete() && Cmd_ExitLoader();
        }

        /// <summary>
        /// Clamps a region to the image. With a 10000-byte image, an offset of 8192 and a length of
        /// 4096 give 1808. An offset at or past the end gives 0, so that region sends nothing.
        /// </summary>
        private static uint SegmentLength(byte[] image, uint offset, uint length)
        {
            return offset >= image.Length ? 0 : Math.Min(length, (uint)image.Length - offset);
        }

        /// <summary>The first text in the image's file that matches the pattern; empty where none does.</summary>
        public static string GetVersion(string fileName, string pattern)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return string.Empty;
            // The whole file is decoded as ASCII and searched, so a version string embedded in the
            // binary is found.
            Match match = Regex.Match(System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(fileName)), pattern);
            return match.Success ? match.Value : string.Empty;
        }
    }
}
