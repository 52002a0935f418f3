using System;
using System.Collections.Generic;
using System.IO;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// Updates the firmware of the fieldbus communication module from an image file: its 144-byte
    /// header, then blocks of 136 bytes, through the comm server. The progress (0-100) can be read
    /// while the update runs on another thread.
    /// </summary>
    public static class FieldbusFirmwareUpdate
    {
        private const int HeaderSize = 0x90, BlockSize = 0x88;

        /// <summary>The folder that holds the firmware images (*.bin), beside the program.</summary>
        public static string FileRootPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldbusFirmware");

        private static short progress;

        public static short CommModuleGetFirmwareUpdateProgress()
        {
            return progress;
        }

        public static void CommModuleSetFirmwareUpdateProgress(short value)
        {
            progress = value;
        }

        /// <summary>The images in the folder; none where it doesn't exist.</summary>
        public static List<string> GetFieldbusFirmwarePathList(string rootPath)
        {
            List<string> paths = new List<string>();
            if (Directory.Exists(rootPath))
                paths.AddRange(Directory.GetFiles(rootPath, "*.bin"));
            paths.Sort(StringComparer.OrdinalIgnoreCase);
            return paths;
        }

        /// <summary>The images by their version, the file name without extension.</summary>
        public static Dictionary<string, string> GetFieldbusFirmwareVersionInfo(List<string> paths)
        {
            Dictionary<string, string> versions = new Dictionary<string, string>();
            foreach (string path in paths)
                versions[Path.GetFileNameWithoutExtension(path)] = path;
            return versions;
        }

        /// <summary>The module's versions: all of them (FF and PA stack), and the FF stack's version.</summary>
        public static short GetFieldbusVersionInfo(ref string allVersions, ref string mainVersion)
        {
            string ff, pa = null, serialNumber = null, hardware = null;
            int rc = FieldbusIpcComm.GetFieldbusFFVersionInfo(out ff);
            if (rc == 0)
                rc = FieldbusIpcComm.GetFieldbusPAVersionInfo(ref pa, ref serialNumber, ref hardware);
            if (rc != 0)
                return (short)rc;
            allVersions = ff + "\n" + pa + "\nSN " + serialNumber + ", HW " + hardware;
            mainVersion = FieldbusIpcApi.FetchVersionInformation(ff).Trim();
            return 0;
        }

        /// <summary>
        /// Loads an image into the module on the serial port given (COM number): reset, header,
        /// blocks numbered from 1, end, reset. 0 on success, else the first failing call's code.
        /// </summary>
        public static short CommModuleFirmwareUpdate(int serialPort, string fileName)
        {
            byte[] image = File.ReadAllBytes(fileName);
            if (image.Length <= HeaderSize)
                return (short)HCI_ERR_CODE.HCI_ERR_FIRMWARE;
            if (FieldbusService.FieldbusClientIpcCreateProc() != 0 || !FieldbusService.FieldbusCommModuleInit(serialPort))
                return (short)HCI_ERR_CODE.HCI_ERR_IPC;
            FieldbusService.Entity.FieldbusModuleIsUpdate = true;
            try
            {
                short rc = FieldbusIpcApi.CommModuleReset();
                FieldbusService.FFProtocolStackConfigFlag = FieldbusService.PAProtocolStackConfigFlag = false;
                byte[] header = new byte[HeaderSize];
                Array.Copy(image, header, HeaderSize);
                if (rc == 0)
                    rc = FieldbusIpcApi.CommModuleFirmwareInitDownload(FieldbusService.fieldbusType == FieldbusType.PA ? FieldbusType.PA : FieldbusType.FF, header);
                uint number = 0;
                for (int offset = HeaderSize; rc == 0 && offset < image.Length; offset += BlockSize)
                {
                    byte[] block = new byte[Math.Min(BlockSize, image.Length - offset)];
                    Array.Copy(image, offset, block, 0, block.Length);
                    rc = FieldbusIpcApi.CommModuleFirmwareDownload(++number, block, block.Length);
                    progress = (short)Math.Min(99, (offset + block.Length) * 100L / image.Length);
                }
                if (rc == 0)
                    rc = FieldbusIpcApi.CommModuleFirmwareTermDownload(number);
                if (rc == 0)
                {
                    rc = FieldbusIpcApi.CommModuleReset();
                    progress = 100;
                }
                return rc;
            }
            finally
            {
                FieldbusService.Entity.FieldbusModuleIsUpdate = false;
            }
        }
    }
}
