namespace SOLVIZA.Core.Platform
{
    /// <summary>
    /// USB odd/even controll
    /// </summary>
    public static class USB
    {
        /// <summary>
        /// Set to SLAVE by the static constructor. SetMode drives the GPIOs and updates this
        /// field.
        /// </summary>
        private static USBMode usbMode;

        /// <summary>
        /// USB Odd/Even mode
        /// 
        /// Warning: When USB is configurated as host, the touch screen controlle will stop working
        /// Must always query hardware to know odd/even mode becuase this value can be modified by hardware.
        /// </summary>
        public static USBMode USBMode
        {
            get
            {
                return USB.usbMode;
            }
        }

        static USB()
        {
            usbMode = SOLVIZA.Core.Platform.USBMode.SLAVE;         // Controlled via Gpio
            USB.usbMode = SOLVIZA.Core.Platform.USBMode.SLAVE;
        }

        /// <summary>
        /// Sets USB mode
        /// </summary>
        /// <param name="mode"></param>
        public static void SetMode(USBMode mode)
        {
            if (mode == USBMode.HOST)
            {
                // Host mode enables the host function before its power. Slave mode reverses the
                // order and removes power first.
                Gpios.EnableUSBHost(true);
                Gpios.EnableUSBHostPower(true);
                usbMode = USBMode.HOST;
            }
            else if (mode == USBMode.SLAVE)
            {
                Gpios.EnableUSBHostPower(false);
                Gpios.EnableUSBHost(false);
                usbMode = USBMode.SLAVE;
            }
        }
    }
}
