/*
 * Provides one lazily created CstV2Loader on COM3 at 9600 baud, 8 data bits, no parity and two
 * stop bits. Its power switching drives the ES enable GPIO line, and static helpers pass the base
 * GetVersion a firmware or hardware version pattern.
 */
using System.IO.Ports;
using SOLVIZA.Core.Platform;

namespace App.Updater
{
    public class ES_CSTLoader : CstV2Loader
    {
        private static object syncObject = new object();
        private static ES_CSTLoader entity = null;
        internal static ES_CSTLoader Entity
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once built, and the inner
                // test stops two threads that both saw null from each creating an instance.
                if (ES_CSTLoader.entity == null)
                {
                    lock (ES_CSTLoader.syncObject)
                    {
                        if (ES_CSTLoader.entity == null)
                        {
                            ES_CSTLoader.entity = new ES_CSTLoader("COM3", 9600, Parity.None, 8, StopBits.Two);
                        }
                    }
                }
                return ES_CSTLoader.entity;
            }
        }
        private ES_CSTLoader(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits) :
            base(portName, baudRate, parity, dataBits, stopBits)
        {
        }

        public override bool PowerOn()
        {
            Gpios.SetESEnable(true);
            return true;
        }
        public override bool PowerOff()
        {
            Gpios.SetESEnable(false);

            return true;
        }
        public static string GetFWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, "ES-EX\\s+V\\d{1,10}\\.\\d{1,10}\\.\\d{1,10}\\.\\d{1,10}");
        }
        public static string GetHWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, "ES-EX\\s+(?!V\\d{1,10}\\.\\d{1,10}\\.\\d{1,10}\\.\\d{1,10})V\\d{1,3}\\.\\d{1,3}(_\\d{1,3})*");
        }
    }
}
