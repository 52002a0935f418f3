/*
 * Declares the native entry points of TdxAllLibrariesDll.dll for the board's I2C bus, GPIO pins,
 * mapped memory, interrupts and PWM outputs. A port is used in a fixed order: Init returns a
 * handle, Open readies it, configuration and transfers take that handle, and Close then Deinit
 * release it. SMBusDriver and Gpios follow this order and keep their handle in one static field.
 */
using System;
using System.Runtime.InteropServices;

namespace SOLVIZA.Core.Platform.TdxAllLibraries
{
    /// <summary>
    /// I2C bus of the i.MX7 (battery gauge, barometer and EEPROM on "I2C2"). The slave and register
    /// addresses are set through SetConfigInt ("SlaveAddr", "RegisterAddr") before each transfer.
    /// </summary>
    public class i2c_imx7
    {
        /// <summary>
        /// Callers treat a zero handle or INVALID_HANDLE_VALUE as failure; SMBusDriver still stores
        /// the result and checks it afterwards.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Imx7I2c_Init(string portName);
        /// <summary>
        /// Called after Close, or alone when Open has failed, so that the handle from Init is freed
        /// in both cases.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Imx7I2c_Deinit(IntPtr hPort);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Imx7I2c_Open(IntPtr hPort);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Imx7I2c_Close(IntPtr hPort);
        /// <summary>
        /// Returns the count of bytes read into buffer.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint Imx7I2c_Read(IntPtr hPort, IntPtr buffer, uint count);
        /// <summary>
        /// The native code writes from the raw address, so the caller must pin the buffer for the
        /// whole call; SMBusDriver does this with a fixed block.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint Imx7I2c_Write(IntPtr hPort, IntPtr buffer, uint count);
        /// <summary>
        /// Here the marshaler passes the managed array itself, so no fixed block is needed.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint Imx7I2c_Write(IntPtr hPort, byte[] buffer, uint count);
        /// <summary>
        /// On success the parameter's current value comes back through value.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Imx7I2c_GetConfigInt(IntPtr hPort, string paramName, ref uint value);
        /// <summary>
        /// SMBusDriver checks the result for the bus settings and the slave address, returning -3
        /// or -4 on false, but ignores it when setting RegisterAddr before each transfer.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Imx7I2c_SetConfigInt(IntPtr hPort, string paramName, uint value, TdxCommon.ParamStorageType storageType);
    }

    /// <summary>
    /// General-purpose pins, each named by its type and number.
    /// </summary>
    public class gpio
    {
        /// <summary>
        /// The native side receives these members as integers, so their order decides the values
        /// sent.
        /// </summary>
        public enum tIoType
        {
            GPIO,
            AGPIO
        }

        /// <summary>
        /// Gpios sets its input pins to INPUT once in Initialize and sets the output pins to OUTPUT
        /// before each write.
        /// </summary>
        public enum tIoDirection
        {
            INPUT,
            OUTPUT
        }

        /// <summary>
        /// Gpios reads a pin as true only when this call returns HIGH.
        /// </summary>
        public enum tIoLevel
        {
            LOW,
            HIGH
        }

        /// <summary>
        /// The sequential layout keeps type before number, in the order the native struct expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct uIo
        {
            public tIoType type;
            public uint number;
        }

        /// <summary>
        /// Gpios passes null as the port name.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Gpio_Init(string portName);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_Deinit(IntPtr hPort);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_Open(IntPtr hPort);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_Close(IntPtr hPort);
        /// <summary>
        /// Gpios calls this before each SetDir, so a pin is switched to GPIO use before its
        /// direction changes.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_ConfigureAsGpio(IntPtr hPort, uIo io);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_SetDir(IntPtr hPort, uIo io, tIoDirection direction);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_SetLevel(IntPtr hPort, uIo io, tIoLevel level);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern tIoLevel Gpio_GetLevel(IntPtr hPort, uIo io);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_GetConfigInt(IntPtr hPort, uIo io, string paramName, ref uint value);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Gpio_SetConfigString(IntPtr hPort, uIo io, string paramName, string value, TdxCommon.ParamStorageType storageType);
    }

    /// <summary>
    /// Processor registers mapped into the program's memory.
    /// </summary>
    public class MapMem
    {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Map_Init();
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Map_Deinit(IntPtr hMap);
        /// <summary>
        /// Returns an address for the physical range; Map_UnMapMemory releases that address.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Map_MapMemory(uint physicalAddress, uint size);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Map_UnMapMemory(IntPtr address);
        /// <summary>
        /// Reads a register of the width in bits (8, 16 or 32).
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint Map_MemoryRead(IntPtr address, uint width);
        /// <summary>
        /// Takes the same widths as Map_MemoryRead.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Map_MemoryWrite(IntPtr address, uint value, uint width);
    }

    /// <summary>
    /// Interrupts of the GPIO pins, signalled to an event.
    /// </summary>
    public class Int
    {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Int_Init();
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Int_Deinit(IntPtr hIntr);
        /// <summary>
        /// The returned system interrupt number is the value that the other calls take as sysIntr.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern uint Int_RequestSysInterrupt(IntPtr hIntr, uint irq);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Int_ReleaseSysIntr(IntPtr hIntr, uint sysIntr);
        /// <summary>
        /// Binds the system interrupt to the event handle, which is then signalled when the
        /// interrupt fires.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Int_InterruptInitialize(IntPtr hIntr, uint sysIntr, IntPtr hEvent, IntPtr data, uint size);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void Int_InterruptDone(IntPtr hIntr, uint sysIntr);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern void Int_InterruptDisable(IntPtr hIntr, uint sysIntr);
    }

    /// <summary>
    /// Pulse-width outputs (the backlight on "PWM1").
    /// </summary>
    public class pwm
    {
        /// <summary>
        /// Takes a named parameter in the same style as Imx7I2c_SetConfigInt.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Pwm_SetConfigInt(IntPtr hPort, string paramName, uint value, TdxCommon.ParamStorageType storageType);
    }

    /// <summary>
    /// The port from Imx7Pwm_Init must be opened before Imx7Pwm_SetPwm is used on it.
    /// </summary>
    public class pwm_imx7
    {
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern IntPtr Imx7Pwm_Init(string portName);
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Imx7Pwm_Open(IntPtr hPort);
        /// <summary>
        /// Sets the period (ns) and the duty value of the output.
        /// </summary>
        [DllImport("TdxAllLibrariesDll.dll")]
        public static extern bool Imx7Pwm_SetPwm(IntPtr hPort, uint period, uint duty);
    }
}
