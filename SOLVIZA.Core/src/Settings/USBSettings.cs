/*
 * Holds the serial framing for the USB link as process-wide static values, starting at 115200
 * baud, 8 data bits, one stop bit and no parity. Callers read or replace them through the static
 * properties, whose setters accept any value without checks. Nothing here loads or saves them.
 */
using System.IO.Ports;

namespace SOLVIZA.Core.Settings
{
    public class UsbSettings
    {
        private const string SECTION = @"Usb";
        private static int baudRate = 115200;
        private static int dataBits = 8;
        private static StopBits stopBit = StopBits.One;
        private static Parity parity = Parity.None;

        /// <summary>
        /// Takes effect only for code that reads the property after the change.
        /// </summary>
        public static int Baudrate
        {
            get
            {
                return baudRate;
            }
            set
            {
                baudRate = value;
            }
        }

        public static int DataBits
        {
            get
            {
                return dataBits;
            }
            set
            {
                dataBits = value;
            }
        }

        public static StopBits StopBits
        {
            get
            {
                return stopBit;
            }
            set
            {
                stopBit = value;
            }
        }

        public static Parity Parity
        {
            get
            {
                return parity;
            }
            set
            {
                parity = value;
            }
        }

        static UsbSettings()
        {
            try
            {
            }
            catch
            {
            }
        }


    }
}
