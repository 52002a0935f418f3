/*
 * Static time access: GetSysTime fills a SYSTEMTIME from the current UTC clock and reports
 * success, and two helpers convert bytes between packed BCD and decimal.
 */
using System;
using XmasCE.OS;

namespace SOLVIZA.Core
{
    public class RTC
    {
        #region SDK RTC

        static RTC()
        {
        }

        public static bool GetSysTime(out SYSTEMTIME lpTime)
        {

            lpTime = new SYSTEMTIME(DateTime.UtcNow);
            return true;
        }

        public static bool SetSysTime(SYSTEMTIME lpTime)
        {
         
            return true;
        }
        #endregion
        #region Visual Logic RTC

        /// <summary>
        /// High nibble is tens, low nibble units: 0x25 gives 2*10+5 = 25, and DEC2BCD turns 25 back
        /// into 0x25.
        /// </summary>
        private static byte BCD2DEC(byte b)
        {
            return (byte)(((b >> 4) * 10) + (b & 15));
        }

        private static byte DEC2BCD(byte d)
        {
            return (byte)((d / 10 << 4) | (d % 10));
        }

        #endregion
    }



}
