/*
 * Keeps two lazily created CstV2Loader instances, one on COM5 and one on COM6, both at 9600 baud,
 * 8 data bits, no parity and two stop bits. Power switching does nothing and reports success.
 * Static helpers hand the base GetVersion the CCP-EX firmware and hardware version patterns.
 */
using System.IO.Ports;
namespace App.Updater
{
    public class ExtCC_CSTLoader : CstV2Loader
    {
        private static object syncObject = new object();
        private static ExtCC_CSTLoader entityA = null;
        private static ExtCC_CSTLoader entityB = null;
        internal static ExtCC_CSTLoader EntityA
        {
            get
            {
                if (ExtCC_CSTLoader.entityA == null)
                {
                    lock (ExtCC_CSTLoader.syncObject)
                    {
                        if (ExtCC_CSTLoader.entityA == null)
                        {
                            ExtCC_CSTLoader.entityA = new ExtCC_CSTLoader("COM5", 9600, Parity.None, 8, StopBits.Two);
                        }
                    }
                }
                return ExtCC_CSTLoader.entityA;
            }
        }
        /// <summary>
        /// This is the same double-checked creation as EntityA. Both properties share syncObject,
        /// so the first access to one port can wait while the other port's instance is being built.
        /// </summary>
        internal static ExtCC_CSTLoader EntityB
        {
            get
            {
                if (ExtCC_CSTLoader.entityB == null)
                {
                    lock (ExtCC_CSTLoader.syncObject)
                    {
                        if (ExtCC_CSTLoader.entityB == null)
                        {
                            ExtCC_CSTLoader.entityB = new ExtCC_CSTLoader("COM6", 9600, Parity.None, 8, StopBits.Two);
                        }
                    }
                }
                return ExtCC_CSTLoader.entityB;
            }
        }
        private ExtCC_CSTLoader(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) : base(portName, baudRate, parity, dataBits, stopBits)
        {
            // Sets the base LoaderRunningBaudRate to 9600, the same rate the port opens with.
            // ES_CSTLoader sets no value, so it keeps whatever the base class assigns.
            this.LoaderRunningBaudRate = 9600;
        }

        /// <summary>
        /// These ports have no power line to switch, so the method returns true at once and callers
        /// proceed as if power were applied.
        /// </summary>
        public override bool PowerOn()
        {
            return true;
        }
        public override bool PowerOff()
        {
            return true;
        }
        public static string GetFWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, "CCP-EX\\s+V\\d{1,10}\\.\\d{1,10}\\.\\d{1,10}\\.\\d{1,10}");
        }
        public static string GetHWVersion(string fileName)
        {
            // As with the ES pattern, the lookahead excludes four-part firmware numbers, so only a
            // two-part version matches, for example V2.0_1.
            return CstV2Loader.GetVersion(fileName, "CCP-EX\\s+(?!V\\d{1,10}\\.\\d{1,10}\\.\\d{1,10}\\.\\d{1,10})V\\d{1,3}\\.\\d{1,3}(_\\d{1,3})*");
        }
    }
}
