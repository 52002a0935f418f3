using System;
using SOLVIZA.Core.Platform.TdxAllLibraries;
using XmasCE.OS;

namespace SOLVIZA.Core.Platform
{
    /// <summary>
    /// The main board's control pins: power key and adapter inputs, power latch, and the enables
    /// of the boards and modules. The port is opened on first use; without it every input reads
    /// low and every output call does nothing.
    /// </summary>
    public static class Gpios
    {
        #region Pins (GPIO numbers)
        private const uint PIN_ADAPTER_ONLINE = 1;
        private const uint PIN_POWER_ON = 2;
        private const uint PIN_POWER_WILL_OFF = 3;
        private const uint PIN_FORCE_ON = 4;
        private const uint PIN_KILL = 5;
        private const uint PIN_USB_HOST = 6;
        private const uint PIN_USB_HOST_POWER = 7;
        private const uint PIN_EM_ENABLE = 8;
        private const uint PIN_ES_ENABLE = 9;
        private const uint PIN_ES_POWER_ENABLE = 10;
        private const uint PIN_ES_MODULE_GOOD = 11;
        private const uint PIN_TMS_ENABLE = 12;
        private const uint PIN_EXT_AB_ENABLE = 13;
        private const uint PIN_BT_ENABLE = 14;
        #endregion

        private static readonly object syncObject = new object();
        private static IntPtr _Handle = IntPtr.Zero;

        private static bool IsHandleValid
        {
            get { return _Handle != IntPtr.Zero && _Handle != Native.INVALID_HANDLE_VALUE; }
        }

        /// <summary>
        /// Opens the GPIO port and sets the inputs; true once it is open.
        /// </summary>
        public static bool Initialize()
        {
            lock (syncObject)
            {
                if (IsHandleValid)
                    return true;
                IntPtr handle = gpio.Gpio_Init(null);
                if (handle == IntPtr.Zero || handle == Native.INVALID_HANDLE_VALUE)
                    return false;
                if (!gpio.Gpio_Open(handle))
                {
                    gpio.Gpio_Deinit(handle);
                    return false;
                }
                _Handle = handle;
                foreach (uint pin in new[] { PIN_ADAPTER_ONLINE, PIN_POWER_ON, PIN_POWER_WILL_OFF, PIN_ES_MODULE_GOOD })
                {
                    gpio.Gpio_ConfigureAsGpio(_Handle, Io(pin));
                    gpio.Gpio_SetDir(_Handle, Io(pin), gpio.tIoDirection.INPUT);
                }
                return true;
            }
        }

        private static gpio.uIo Io(uint pin)
        {
            gpio.uIo io = new gpio.uIo();
            io.type = gpio.tIoType.GPIO;
            io.number = pin;
            return io;
        }

        private static bool Read(uint pin)
        {
            return Initialize() && gpio.Gpio_GetLevel(_Handle, Io(pin)) == gpio.tIoLevel.HIGH;
        }

        private static void Write(uint pin, bool high)
        {
            if (!Initialize())
                return;
            gpio.Gpio_ConfigureAsGpio(_Handle, Io(pin));
            gpio.Gpio_SetDir(_Handle, Io(pin), gpio.tIoDirection.OUTPUT);
            gpio.Gpio_SetLevel(_Handle, Io(pin), high ? gpio.tIoLevel.HIGH : gpio.tIoLevel.LOW);
        }

        /// <summary>
        /// 电源适配器在线
        /// </summary>
        public static bool IsAdapterOnline { get { return Read(PIN_ADAPTER_ONLINE); } }

        /// <summary>
        /// 电源键按下
        /// </summary>
        public static bool IsPowerOn { get { return Read(PIN_POWER_ON); } }

        /// <summary>
        /// 电源键长按，即将关机
        /// </summary>
        public static bool IsPowerWillOFF { get { return Read(PIN_POWER_WILL_OFF); } }

        /// <summary>
        /// ES板电源正常
        /// </summary>
        public static bool IsESmoduleGood { get { return Read(PIN_ES_MODULE_GOOD); } }

        /// <summary>
        /// Holds the power on after the key is released.
        /// </summary>
        public static void EnableForceOn(bool enable) { Write(PIN_FORCE_ON, enable); }

        /// <summary>
        /// 关机: releases the power latch and cuts the power.
        /// </summary>
        public static void Kill(bool kill)
        {
            if (kill)
                EnableForceOn(false);
            Write(PIN_KILL, kill);
        }

        public static void EnableUSBHost(bool enable) { Write(PIN_USB_HOST, enable); }
        public static void EnableUSBHostPower(bool enable) { Write(PIN_USB_HOST_POWER, enable); }
        public static void SetEMEnable(bool enable) { Write(PIN_EM_ENABLE, enable); }
        public static void SetESEnable(bool enable) { Write(PIN_ES_ENABLE, enable); }
        public static void SetESPowerEnable(bool enable) { Write(PIN_ES_POWER_ENABLE, enable); }
        public static void SetTMSEnable(bool enable) { Write(PIN_TMS_ENABLE, enable); }
        public static void SetExtABEnable(bool enable) { Write(PIN_EXT_AB_ENABLE, enable); }
        public static void SetBTEnable(bool enable) { Write(PIN_BT_ENABLE, enable); }

        /// <summary>
        /// 板卡上电: latches the power and enables the measure and source boards, their power, the
        /// temperature board and the external ports.
        /// </summary>
        public static void InitializeBoardCard()
        {
            EnableForceOn(true);
            SetEMEnable(true);
            SetESPowerEnable(true);
            SetESEnable(true);
            SetTMSEnable(true);
            SetExtABEnable(true);
        }
    }
}
