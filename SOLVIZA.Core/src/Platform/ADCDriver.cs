/*
 * Reads four analog inputs through the TdxAllLibraries adc API. The static constructor calls
 * Initialize, which gets handles for ADC1 to ADC4. It sets each one to 12-bit resolution with 8
 * averaged samples, then opens it. The four handles are shared static state, and IsHandleValid
 * treats them as all-or-nothing. GetADCVoltage reads every channel twice and scales the raw counts
 * into its four outputs, while Deinitialize closes and releases the handles; both take syncObject,
 * so a read and a teardown never overlap.
 */
using System;
using System.Threading;
using SOLVIZA.Core.Platform.TdxAllLibraries;
using XmasCE.OS;

namespace SOLVIZA.Core.Platform
{
    internal static class ADCDriver
    {
        /// <summary>
        /// Handles for channels ADC1 to ADC4; IntPtr.Zero means not yet acquired or already
        /// released.
        /// </summary>
        private static IntPtr _hAdc1 = IntPtr.Zero;
        private static IntPtr _hAdc2 = IntPtr.Zero;
        private static IntPtr _hAdc3 = IntPtr.Zero;
        private static IntPtr _hAdc4 = IntPtr.Zero;
        /// <summary>
        /// Serializes GetADCVoltage and Deinitialize, so handles cannot be closed while a read is
        /// in progress.
        /// </summary>
        private static Object syncObject = new Object();

        /// <summary>
        /// True only when all four handles are neither zero nor INVALID_HANDLE_VALUE; one bad
        /// handle makes the whole driver count as invalid.
        /// </summary>
        private static bool IsHandleValid
        {
            get
            {
                return _hAdc1 != System.IntPtr.Zero && _hAdc1 != XmasCE.OS.Native.INVALID_HANDLE_VALUE
                    && _hAdc2 != System.IntPtr.Zero && _hAdc2 != XmasCE.OS.Native.INVALID_HANDLE_VALUE
                    && _hAdc3 != System.IntPtr.Zero && _hAdc3 != XmasCE.OS.Native.INVALID_HANDLE_VALUE
                    && _hAdc4 != System.IntPtr.Zero && _hAdc4 != XmasCE.OS.Native.INVALID_HANDLE_VALUE;
            }
        }

        /// <summary>
        /// Runs once, before the first member access; the status code from Initialize is dropped
        /// here, so a caller that needs it must call Initialize itself.
        /// </summary>
        static ADCDriver()
        {
            Initialize();
        }

        /// <summary>
        /// Returns 0 on success, -1 if any channel could not be obtained, -2 if any configuration
        /// value was rejected, and -3 if any channel failed to open.
        /// </summary>
        public static int Initialize()
        {
            _hAdc1 = TdxAllLibraries.adc.Adc_Init("ADC1");
            _hAdc2 = TdxAllLibraries.adc.Adc_Init("ADC2");
            _hAdc3 = TdxAllLibraries.adc.Adc_Init("ADC3");
            _hAdc4 = TdxAllLibraries.adc.Adc_Init("ADC4");

            // If any of the four Init calls failed, every handle that was obtained is released, so
            // no channel is left half set up.
            if (!IsHandleValid)
            {
                ReleaseHandle(ref _hAdc1);
                ReleaseHandle(ref _hAdc2);
                ReleaseHandle(ref _hAdc3);
                ReleaseHandle(ref _hAdc4);
                return -1;
            }

            // Combining with &= runs every configuration call even after one fails; the result is
            // false if any of the eight failed.
            bool sucess = TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc1, "BItResolution", 12, TdxCommon.ParamStorageType.StoreVolatile);
            sucess &= TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc1, "AvgSamples", 8, TdxCommon.ParamStorageType.StoreVolatile);

            sucess &= TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc2, "BItResolution", 12, TdxCommon.ParamStorageType.StoreVolatile);
            sucess &= TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc2, "AvgSamples", 8, TdxCommon.ParamStorageType.StoreVolatile);

            sucess &= TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc3, "BItResolution", 12, TdxCommon.ParamStorageType.StoreVolatile);
            sucess &= TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc3, "AvgSamples", 8, TdxCommon.ParamStorageType.StoreVolatile);

            sucess &= TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc4, "BItResolution", 12, TdxCommon.ParamStorageType.StoreVolatile);
            sucess &= TdxAllLibraries.adc.Adc_SetConfigInt(_hAdc4, "AvgSamples", 8, TdxCommon.ParamStorageType.StoreVolatile);

            if (!sucess)
                return -2;

            // The || chain stops at the first failed Open, so the channels after it are never
            // opened when -3 is returned.
            if (!TdxAllLibraries.adc.Adc_Open(_hAdc1) || !TdxAllLibraries.adc.Adc_Open(_hAdc2)
                || !TdxAllLibraries.adc.Adc_Open(_hAdc3) || !TdxAllLibraries.adc.Adc_Open(_hAdc4))
                return -3;

            return 0;
        }

        /// <summary>
        /// Deinitializes the handle only if it was obtained, then zeroes it either way, so it can
        /// be applied to every channel whichever Init calls succeeded.
        /// </summary>
        private static void ReleaseHandle(ref IntPtr handle)
        {
            if (handle != System.IntPtr.Zero && handle != XmasCE.OS.Native.INVALID_HANDLE_VALUE)
                TdxAllLibraries.adc.Adc_Deinit(handle);
            handle = IntPtr.Zero;
        }

        public static bool Deinitialize()
        {
            lock (syncObject)
            {
            // Teardown happens only when all four handles are valid; otherwise nothing is closed
            // and false is returned.
            if (IsHandleValid)
            {
                // Each channel is closed before any handle is deinitialized.
                TdxAllLibraries.adc.Adc_Close(_hAdc1);
                TdxAllLibraries.adc.Adc_Close(_hAdc2);
                TdxAllLibraries.adc.Adc_Close(_hAdc3);
                TdxAllLibraries.adc.Adc_Close(_hAdc4);
                TdxAllLibraries.adc.Adc_Deinit(_hAdc1);
                TdxAllLibraries.adc.Adc_Deinit(_hAdc2);
                TdxAllLibraries.adc.Adc_Deinit(_hAdc3);
                TdxAllLibraries.adc.Adc_Deinit(_hAdc4);
                _hAdc1 = IntPtr.Zero;
                _hAdc2 = IntPtr.Zero;
                _hAdc3 = IntPtr.Zero;
                _hAdc4 = IntPtr.Zero;
                return true;
            }
            else
                return false;
            }
        }

        /// <summary>
        /// Every output starts as NaN and stays NaN if both reads of its channel fail. Each channel
        /// is read twice with a 20 ms pause between the reads, and a successful second read
        /// replaces the first, so the call holds the lock for at least 80 ms.
        /// </summary>
        public unsafe static void GetADCVoltage(out float adc1Volt, out float adc2Volt, out float adc3Volt, out float adc4Volt)
        {
            lock (syncObject)
            {
                adc1Volt = float.NaN;
                adc2Volt = float.NaN;
                adc3Volt = float.NaN;
                adc4Volt = float.NaN;
                // A single stack variable receives every read; because adcValue is a local, its
                // address can be taken without fixed.
                uint adcValue;
                uint* ptr = &adcValue;
                float floatValue;

                // A read counts only when the driver reports exactly four bytes.
                if (TdxAllLibraries.adc.Adc_Read(_hAdc1, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    // The raw count is divided by 1,000,000 and then scaled per channel: for
                    // example, 1,500,000 gives 1.5, and times 11 that is 16.5 for ADC1.
                    floatValue = (float)(adcValue) / 1000000;
                    adc1Volt = floatValue * 11;
                }

                Thread.Sleep(20);//necessary, even for current board to keep the 1st conversion stable , need filed to validate

                if (TdxAllLibraries.adc.Adc_Read(_hAdc1, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    floatValue = (float)(adcValue) / 1000000;
                    adc1Volt = floatValue * 11;
                }

                // ADC2 and ADC4 use a factor of 22.3 instead of 11, so the same 1,500,000 count
                // gives 33.45.
                if (TdxAllLibraries.adc.Adc_Read(_hAdc2, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    floatValue = (float)(adcValue) / 1000000;
                    adc2Volt = floatValue * 22.3f;
                }

                Thread.Sleep(20);//necessary, even for current board to keep the 1st conversion stable , need filed to validate

                if (TdxAllLibraries.adc.Adc_Read(_hAdc2, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    floatValue = (float)(adcValue) / 1000000;
                    adc2Volt = floatValue * 22.3f;
                }


                if (TdxAllLibraries.adc.Adc_Read(_hAdc3, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    floatValue = (float)(adcValue) / 1000000;
                    adc3Volt = floatValue * 11;
                }

                Thread.Sleep(20);//necessary, even for current board to keep the 1st conversion stable , need filed to validate

                if (TdxAllLibraries.adc.Adc_Read(_hAdc3, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    floatValue = (float)(adcValue) / 1000000;
                    adc3Volt = floatValue * 11;
                }

                if (TdxAllLibraries.adc.Adc_Read(_hAdc4, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    floatValue = (float)(adcValue) / 1000000;
                    adc4Volt = floatValue * 22.3f;
                }

                Thread.Sleep(20);//necessary, even for current board to keep the 1st conversion stable , need filed to validate

                if (TdxAllLibraries.adc.Adc_Read(_hAdc4, new IntPtr(ptr), sizeof(UInt32)) == sizeof(uint))
                {
                    floatValue = (float)(adcValue) / 1000000;
                    adc4Volt = floatValue * 22.3f;
                }

            } // lock(syncObject)
        }
    }
}
