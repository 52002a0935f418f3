/*
 * Wraps the controller "I2C2" through the i2c_imx7 API for register-style transfers to one device
 * at slave address 11. Initialize gets and opens the handle, then sets 7-bit slave addressing,
 * 8-bit register addresses and 100 kHz. Read and Write each set RegisterAddr on the shared handle
 * and then move the buffer, returning the driver's byte count or 0. Nothing here locks, so SMBus
 * serializes its calls under its own syncObject.
 */
using System;
using SOLVIZA.Core.Platform.TdxAllLibraries;
using SOLVIZA.Core.Platform;

namespace SOLVIZA.Core.Platform 
{
    internal sealed class SMBusDriver
    {
        /// <summary>
        /// The single shared bus handle; it is zero whenever the driver is not initialized.
        /// </summary>
        private static IntPtr _Handle = IntPtr.Zero;

        public static IntPtr Handle
        {
            get { return _Handle; }
            private set { _Handle = value; }
        }

        private static bool IsHandleValid
        {
            get 
            { 
                return Handle != System.IntPtr.Zero && Handle != XmasCE.OS.Native.INVALID_HANDLE_VALUE;
            }
        }

        public static int Initialize()
        {
            // The handle is stored even when Init fails, and IsHandleValid keeps Read, Write and
            // Uninitialize off it. On -2 to -4 it is released and cleared.
            Handle = i2c_imx7.Imx7I2c_Init("I2C2");

            if (!IsHandleValid)
                return -1;

            if (!i2c_imx7.Imx7I2c_Open(Handle))
            {
                i2c_imx7.Imx7I2c_Deinit(Handle);
                _Handle = IntPtr.Zero;
                return -2;
            }

            // If we got here, it means the SMBus device was successfully initialized
            bool sucess1 = TdxAllLibraries.i2c_imx7.Imx7I2c_SetConfigInt(Handle, "SlaveAddrSize", 7, TdxCommon.ParamStorageType.StoreVolatile);
            sucess1 &= TdxAllLibraries.i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddrSize", 8, TdxCommon.ParamStorageType.StoreVolatile);
            sucess1 &= TdxAllLibraries.i2c_imx7.Imx7I2c_SetConfigInt(Handle, "BitRateHz", 100000, TdxCommon.ParamStorageType.StoreVolatile);
            
            if (!sucess1)
            {
                Uninitialize();
                return -3; // failed to configure the Imx7 i2c Line
            }

            // The slave address is set in a separate step, so its failure is reported as -4
            // instead of -3.
            if (!TdxAllLibraries.i2c_imx7.Imx7I2c_SetConfigInt(Handle, "SlaveAddr", 11, TdxCommon.ParamStorageType.StoreVolatile))
            {
                Uninitialize();
                return -4; // failed to set the i2c address
            }

            return 0;
        }

        /// <summary>
        /// Closes, then deinitializes; clearing the handle turns a second call into a no-op.
        /// </summary>
        public static void Uninitialize()
        {
            if (IsHandleValid)
            {
                i2c_imx7.Imx7I2c_Close(Handle);
                i2c_imx7.Imx7I2c_Deinit(Handle);
                _Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns the driver's byte count, or 0 without touching the bus when the handle is
        /// invalid or count is 0. A null or too-short buff is replaced by a new array of count
        /// bytes, which the caller sees through ref.
        /// </summary>
        internal static uint Read(byte address, byte count, ref byte[] buff)
        {
            uint res = 0;

            if (IsHandleValid && count > 0)
            {
                if (buff == null || buff.Length < count)
                    buff = new byte[count];

                // The read call takes no address, so the register to read is chosen through
                // RegisterAddr on the handle before the transfer.
                TdxAllLibraries.i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", address, TdxCommon.ParamStorageType.StoreVolatile);

                unsafe
                {
                    // fixed pins buff so the garbage collector cannot move it while the native
                    // call fills it.
                    fixed (byte* pBuff = buff)
                    {
                        res = TdxAllLibraries.i2c_imx7.Imx7I2c_Read(Handle, new IntPtr(pBuff), count);
                    }
                }
            }

            return res;
        }

        internal static uint Write(byte address, byte[] buff)
        {
            uint res = 0;

            if (IsHandleValid && buff != null && buff.Length > 0)
            {
                TdxAllLibraries.i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", address, TdxCommon.ParamStorageType.StoreVolatile);

                unsafe
                {
                    fixed (byte* pBuff = buff)
                    {
                        res = TdxAllLibraries.i2c_imx7.Imx7I2c_Write(Handle, new IntPtr(pBuff), (uint)buff.Length);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Works like the byte overload but accepts a 16-bit register address, while Initialize
        /// configures 8-bit register addresses.
        /// </summary>
        internal static uint Write(UInt16 addr, byte[] buff)
        {
            uint res = 0;
            if (IsHandleValid && buff != null && buff.Length > 0)
            {
                TdxAllLibraries.i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", addr, TdxCommon.ParamStorageType.StoreVolatile);

                unsafe
                {
                    fixed (byte* pBuff = buff)
                    {
                        res = TdxAllLibraries.i2c_imx7.Imx7I2c_Write(Handle, new IntPtr(pBuff), (uint)buff.Length);
                    }
                }
            }

            return res;
        }
    }
}
