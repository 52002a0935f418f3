/*
 * Static access to a 2048-byte, byte-addressed store on the "I2C2" bus through the i2c_imx7
 * wrapper, sharing one static handle. Initialize must succeed before Write or Read can reach the
 * bus; it opens the handle and sets 7-bit device addressing, 8-bit register addressing and 100
 * kHz. Every byte address is split into a 256-byte page, sent as device address 0x50 OR page, and
 * an offset, sent as the register address. Write sends one byte per transfer with a 5 ms pause
 * between bytes, while Read reads as much of each page as possible in one transfer.
 */
using System;
using XmasCE.OS;
using SOLVIZA.Core.Platform.TdxAllLibraries;
using static SOLVIZA.Core.Platform.TdxAllLibraries.TdxCommon;

namespace SOLVIZA.Core.Platform
{
    public class MP24AA16
    {
        /// <summary>
        /// PAGES times PAGE_BYTES gives the 2048-byte span that Read checks against.
        /// </summary>
        private const int PAGES = 8;

        private const int PAGE_BYTES = 256;

        private static IntPtr _Handle = IntPtr.Zero;

        public static IntPtr Handle
        {
            get { return MP24AA16._Handle; }
            private set { MP24AA16._Handle = value; }
        }

        private static bool IsHandleValid
        {
            // Both zero and INVALID_HANDLE_VALUE count as no usable handle.
            get { return Handle != IntPtr.Zero && Handle != Native.INVALID_HANDLE_VALUE; }
        }

        /// <summary>
        /// Returns 0 on success, -1 when Init gives no usable handle, -2 when Open fails and -3
        /// when any setting fails; after -2 or -3 the handle has been released and reset to zero.
        /// </summary>
        public static int Initialize()
        {
            Handle = i2c_imx7.Imx7I2c_Init("I2C2");
            if (!IsHandleValid)
            {
                return -1;
            }

            if (!i2c_imx7.Imx7I2c_Open(Handle))
            {
                ReleaseHandle(false);
                return -2;
            }

            // The &= keeps all three calls running even after one fails, and any single false
            // gives -3.
            bool result = i2c_imx7.Imx7I2c_SetConfigInt(Handle, "SlaveAddrSize", 7, ParamStorageType.StoreVolatile);
            result &= i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddrSize", 8, ParamStorageType.StoreVolatile);
            result &= i2c_imx7.Imx7I2c_SetConfigInt(Handle, "BitRateHz", 100000, ParamStorageType.StoreVolatile);

            if (!result)
            {
                ReleaseHandle(true);
                return -3;
            }
            else
                return 0;
        }

        /// <summary>
        /// Pass true only when Open succeeded, so that Close runs before Deinit; Initialize passes
        /// false after a failed Open.
        /// </summary>
        private static void ReleaseHandle(bool opened)
        {
            if (opened)
            {
                i2c_imx7.Imx7I2c_Close(Handle);
            }
            i2c_imx7.Imx7I2c_Deinit(Handle);
            Handle = IntPtr.Zero;
        }

        public static bool Write(UInt16 address, Byte[] buff)
        {
            // An empty buffer skips the loop, leaves i equal to len at 0, and returns true.
            if (buff == null) return false;

            int len = buff.Length;
            // Example: address 2040 with 10 bytes gives 2050, which is over 2048, so nothing is
            // written.
            if (address + len > 2048) return false;

            int i = 0;
            for (; i < len; i++)
            {
                // A zero count, which includes the case of no valid handle, stops the loop, so i
                // stays below len and the method returns false.
                if (Write((UInt16)(address + i), buff[i]) == 0)
                {
                    break;
                }
                System.Threading.Thread.Sleep(0x05);
            }
            if (i == len)
                return true;
            else
            return false;
        }

        /// <summary>
        /// Returns the count that Imx7I2c_Write reports, or 0 when there is no valid handle.
        /// </summary>
        private static unsafe UInt32 Write(UInt16 addr, Byte dat)
        {
            uint nByteWritten = 0;

            // Example: address 419 gives page 1 and offset 163, so the device address becomes
            // 0x51.
            Byte page = (byte)(addr / PAGE_BYTES);
            Byte offset = (byte)(addr % PAGE_BYTES);

            // Pages 0 to 7 map to device addresses 0x50 to 0x57; the public Write keeps addresses
            // below 2048, which keeps page within 0 to 7.
            page |= 0x50;

            if (IsHandleValid)
            {
                // The device and register addresses are settings on the shared handle, so they are
                // set again before every transfer.
                i2c_imx7.Imx7I2c_SetConfigInt(Handle, "SlaveAddr", page, ParamStorageType.StoreVolatile);
                i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", offset, ParamStorageType.StoreVolatile);

                // dat is a by-value parameter, so its address can be taken here without a fixed
                // block.
                byte* pSrc = &dat;
                nByteWritten = i2c_imx7.Imx7I2c_Write(Handle, (IntPtr)pSrc, 1);
            }
            return nByteWritten;
        }

        /// <summary>
        /// Reads count bytes from address on; a read that crosses a page goes on at the next
        /// page's device address. False without a handle, past byte 2047, or on a short read.
        /// </summary>
        public static unsafe bool Read(UInt16 address, int count, out Byte[] buff)
        {
            // buff stays null when the request is rejected up front.
            buff = null;
            if (!IsHandleValid || count <= 0 || address + count > PAGES * PAGE_BYTES) return false;

            buff = new byte[count];
            int done = 0;
            while (done < count)
            {
                int addr = address + done;
                Byte page = (byte)(0x50 | (addr / PAGE_BYTES));
                Byte offset = (byte)(addr % PAGE_BYTES);
                // Example: address 250 with count 10 first reads n = min(10, 6) = 6 bytes at 0x50
                // offset 250, then 4 bytes at 0x51 offset 0.
                int n = Math.Min(count - done, PAGE_BYTES - offset);

                i2c_imx7.Imx7I2c_SetConfigInt(Handle, "SlaveAddr", page, ParamStorageType.StoreVolatile);
                i2c_imx7.Imx7I2c_SetConfigInt(Handle, "RegisterAddr", offset, ParamStorageType.StoreVolatile);
                // fixed pins the array so the native read fills the right memory.
                fixed (byte* pDst = &buff[done])
                {
                    // A short read returns false, and buff keeps whatever earlier chunks already
                    // filled.
                    if (i2c_imx7.Imx7I2c_Read(Handle, (IntPtr)pDst, (uint)n) != n) return false;
                }
                done += n;
            }
            return true;
        }
    }
}
