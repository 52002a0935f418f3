/*
 * Talks to the BMP388 chip over the i.MX7 I2C bus "I2C2" through the i2c_imx7 wrapper and returns
 * raw register contents. Initialize opens and configures the single static handle that every other
 * method uses; until it succeeds, the other methods return false or 0 without touching the bus.
 * Each register access first sets the handle's "RegisterAddr" option and then transfers bytes, and
 * it succeeds only if the full byte count moved. Turning raw counts into physical values is left
 * to the caller.
 */
using SOLVIZA.Core.Platform.TdxAllLibraries;
using System;
using XmasCE.OS;
using TdxCommon = SOLVIZA.Core.Platform.TdxAllLibraries.TdxCommon;

namespace SOLVIZA.Core.Platform.BMP
{
    public static class BMP388Driver
    {    
        #region Fields
        /// <summary>
        /// Holds the byte read from register 0x00 during Initialize, or 0 if that read failed.
        /// </summary>
        private static byte _ChipId;
        /// <summary>
        /// IntPtr.Zero means not initialized; ReleaseHandle sets it back after a failed setup.
        /// </summary>
        private static IntPtr _Handle = IntPtr.Zero;
        #endregion

        #region Propeties
        public static IntPtr Handle
        {
            get { return _Handle; }
            private set { _Handle = value; }
        }

        private static bool IsHandleValid
        {
            // Both IntPtr.Zero and the platform's invalid-handle value count as having no handle.
            get { return Handle != IntPtr.Zero && Handle != Native.INVALID_HANDLE_VALUE; }
        }

        /// <summary>
        /// 压力传感器Id
        /// </summary>
        public static byte ChipId
        {
            get => _ChipId;
            private set => _ChipId = value;
        }
        #endregion

        #region public functions

        /// <summary>
        /// 初始化BMP388
        /// I2C没有初始化成功，其它都无法执行
        /// </summary>
        /// <returns></returns>
        public static int Initialize()
        {
            // Error codes name the failing step: -1 no handle, -2 open refused, -3 a bus setting
            // refused, -4 slave address refused. The return value of 0 does not depend on the chip
            // ID read.
            Handle = i2c_imx7.Imx7I2c_Init("I2C2");
            if (!IsHandleValid) return -1;

            if (!i2c_imx7.Imx7I2c_Open(Handle)) { ReleaseHandle(false); return -2; }

            bool bOk = true;
            // &= applies all three settings (7-bit slave address, 8-bit register address, 100 kHz)
            // even if an earlier one fails, and they then fail together as -3.
            bOk &= i2c_imx7.Imx7I2c_SetConfigInt(Handle, "SlaveAddrSize", 7, TdxCommon.ParamStorageType.StoreVolatile);
            bOk &= i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddrSize", 8, TdxCommon.ParamStorageType.StoreVolatile);
            bOk &= i2c_imx7.Imx7I2c_SetConfigInt(Handle, "BitRateHz", (uint)100000, TdxCommon.ParamStorageType.StoreVolatile);

            if (!bOk) { ReleaseHandle(true); return -3; }
            if (!i2c_imx7.Imx7I2c_SetConfigInt(Handle, "SlaveAddr", 0x76, TdxCommon.ParamStorageType.StoreVolatile)) { ReleaseHandle(true); return -4; }

            ChipId = ReadID();

            return 0;
        }

        /// <summary>
        /// Closes only a handle that was opened, as after a failed open only Deinit applies.
        /// Clearing Handle makes IsHandleValid false.
        /// </summary>
        private static void ReleaseHandle(bool opened)
        {
            if (opened) i2c_imx7.Imx7I2c_Close(Handle);
            i2c_imx7.Imx7I2c_Deinit(Handle);
            Handle = IntPtr.Zero;
        }

        private static byte ReadID()
        {
            if (!IsHandleValid) return 0;

            byte value = 0;
            // The register pointer is part of the shared handle state, so every method sets it
            // right before its own transfer.
            if (i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", 0x00, TdxCommon.ParamStorageType.StoreVolatile))
            {
                var bytes = new byte[1];
                unsafe
                {
                    fixed (byte* ptr = bytes)
                    {
                        // value stays 0 unless exactly one byte arrives.
                        if (i2c_imx7.Imx7I2c_Read(Handle, (IntPtr)ptr, 1) == 1) value = bytes[0];
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 读ERR_REG寄存器，读取错误标记，读不成功返回false
        /// </summary>
        /// <param name="errFlag"></param>
        /// <returns></returns>
        public static bool ReadErrorFlag(out byte errFlag)
        {
            // errFlag is 0 both when the register holds 0 and when the read fails; only the return
            // value tells these apart.
            errFlag = 0;
            bool bOk = false;
            if (IsHandleValid)
            {
                if (i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", 0x02, TdxCommon.ParamStorageType.StoreVolatile))
                {
                    var value = new byte[1];
                    unsafe
                    {
                        fixed (byte* ptr = value)
                        {
                            if (i2c_imx7.Imx7I2c_Read(Handle, (IntPtr)ptr, (uint)value.Length) == 1)
                            {
                                errFlag = value[0];
                                bOk = true;
                            }
                        }
                    }
                }
            }
            return bOk;
        }

        /// <summary>
        /// 读STATUS寄存器，状态标记，读不成功返回false
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool ReadStatus(out byte status)
        {
            // The same single-byte pattern as ReadErrorFlag, on register 0x03.
            status = 0;
            bool bOk = false;
            if (IsHandleValid)
            {
                if (i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", 0x03, TdxCommon.ParamStorageType.StoreVolatile))
                {
                    var value = new byte[1];
                    unsafe
                    {
                        fixed (byte* ptr = value)
                        {
                            if (i2c_imx7.Imx7I2c_Read(Handle, (IntPtr)ptr, (uint)value.Length) == 1)
                            {
                                status = value[0];
                                bOk = true;
                            }
                        }
                    }
                }
            }
            return bOk;
        }

        /// <summary>
        /// 读自标区校验参数
        /// 自标校验的相关参数由厂家生产时已经标定过，转化为系数已写进了状态机，测试时状态机读AD值，通过系数可计算出温度值
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static bool ReadSelfCalibrationParam(out byte[] bytes)
        {
            bytes = null;
            bool bOk = false;
            if (IsHandleValid)
            {
                if (i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", 0x31, TdxCommon.ParamStorageType.StoreVolatile))
                {
                    // All 21 bytes must arrive. After a short read, bytes is still the allocated
                    // array but the result is false; if setting the register fails, bytes stays
                    // null.
                    bytes = new byte[21];
                    unsafe
                    {
                        fixed (byte* ptr = bytes)
                        {
                            if (i2c_imx7.Imx7I2c_Read(Handle, (IntPtr)ptr, (uint)bytes.Length) == 21) bOk = true;
                        }
                    }
                }
            }
            return bOk;
        }

        /// <summary>
        /// 读PWR_CTRL寄存器，读取电源控制，读不成功返回false
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool ReadPWRCtrlStatus(out byte status)
        {
            status = 0;
            bool bOk = false;
            if (IsHandleValid)
            {
                // The same single-byte pattern, on the register that EnableMeasurement writes.
                if (i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", 0x1B, TdxCommon.ParamStorageType.StoreVolatile))
                {
                    var value = new byte[1];
                    unsafe
                    {
                        fixed (byte* ptr = value)
                        {
                            if (i2c_imx7.Imx7I2c_Read(Handle, (IntPtr)ptr, (uint)value.Length) == 1)
                            {
                                status = value[0];
                                bOk = true;
                            }
                        }
                    }
                }
            }
            return bOk;
        }

        /// <summary>
        /// 读DATA寄存器，24位压力和温度的原始值（0x04起6字节，低字节在前），读不成功返回false
        /// </summary>
        public static bool ReadData(out uint digPress, out uint digTemp)
        {
            digPress = digTemp = 0;
            bool bOk = false;
            if (IsHandleValid)
            {
                if (i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", 0x04, TdxCommon.ParamStorageType.StoreVolatile))
                {
                    var value = new byte[6];
                    unsafe
                    {
                        fixed (byte* ptr = value)
                        {
                            if (i2c_imx7.Imx7I2c_Read(Handle, (IntPtr)ptr, (uint)value.Length) == 6)
                            {
                                // Three bytes per value, lowest first, form a 24-bit count.
                                // Example: 0x00, 0x80, 0x6B give 0x6B8000 = 7045120.
                                digPress = (uint)(value[0] | value[1] << 8 | value[2] << 16);
                                digTemp = (uint)(value[3] | value[4] << 8 | value[5] << 16);
                                bOk = true;
                            }
                        }
                    }
                }
            }
            return bOk;
        }

        /// <summary>
        /// 写PWR_CTRL寄存器：压力和温度测量开，连续(normal)模式；false时关闭测量
        /// </summary>
        public static bool EnableMeasurement(bool enable)
        {
            if (!IsHandleValid) return false;
            if (!i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", 0x1B, TdxCommon.ParamStorageType.StoreVolatile)) return false;
            // Returns true only when the single byte was accepted; Initialize ignores this result.
            var value = new byte[] { (byte)(enable ? 0x33 : 0x00) };
            return i2c_imx7.Imx7I2c_Write(Handle, value, 1) == 1;
        }
        #endregion
    }
}
