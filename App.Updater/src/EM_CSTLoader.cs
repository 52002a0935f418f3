/*
 * Loader for the EM module, with one shared instance on COM1 at 9600 baud, no parity, 8 data bits
 * and two stop bits. Power cycling during UpgradeFirmware switches the module's enable line
 * through Gpios. The static methods read firmware and hardware version strings out of a firmware
 * file.
 */
using System.IO.Ports;
using SOLVIZA.Core.Platform;

namespace App.Updater
{
    /// <summary>
    /// Loader for the EM (electric measure) module on COM1 at 9600 baud, 8 data bits, no parity and
    /// two stop bits, like the ES loader.
    /// </summary>
    public class EM_CSTLoader : CstV2Loader
    {
        private static object syncObject = new object();
        private static EM_CSTLoader entity = null;
        /// <summary>
        /// Double-checked lazy creation, with the port settings fixed here.
        /// </summary>
        internal static EM_CSTLoader Entity
        {
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                            entity = new EM_CSTLoader("COM1", 9600, Parity.None, 8, StopBits.Two);
                    }
                }
                return entity;
            }
        }
        private EM_CSTLoader(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) :
            base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        public override bool PowerOn()
        {
            // Drives the EM enable line and always reports success.
            Gpios.SetEMEnable(true);
            return true;
        }
        public override bool PowerOff()
        {
            Gpios.SetEMEnable(false);
            return true;
        }
        public static string GetFWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, @"EM-EX\s+V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10}");
        }
        public static string GetHWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, @"EM-EX\s+(?!V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10})V\d{1,3}\.\d{1,3}(_\d{1,3})*");
        }
    }
}
