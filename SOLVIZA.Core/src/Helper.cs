using System;
using System.Threading;
using SOLVIZA.Core.Platform.BMP;
using SOLVIZA.Core.Settings;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Core
{
    /// <summary>
    /// Helpers shared by the parts: thread placement, rounding to display decimals, pressure type
    /// conversion and the language names kept in the host settings.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// Places the thread on the processor the program's work threads share. Windows CE pins
        /// it when it starts; elsewhere the system places threads itself.
        /// </summary>
        public static void SetThreadAffinity(Thread thread)
        {
        }

        /// <summary>
        /// The value rounded up at the decimals: 1.231 at 2 gives 1.24.
        /// </summary>
        public static double Ceiling(double value, int decimals)
        {
            double scale = Math.Pow(10, decimals);
            return Math.Ceiling(Math.Round(value * scale, 6)) / scale;
        }

        /// <summary>
        /// The value rounded down at the decimals: 1.239 at 2 gives 1.23.
        /// </summary>
        public static double Floor(double value, int decimals)
        {
            double scale = Math.Pow(10, decimals);
            return Math.Floor(Math.Round(value * scale, 6)) / scale;
        }

        /// <summary>
        /// The pressure given in unit as one type (gauge or absolute), in the other: absolute is
        /// gauge plus the atmosphere the barometer reads now. Types that are not gauge and
        /// absolute leave the value unchanged; NaN where the barometer can't be read.
        /// </summary>
        public static double PTypeConvert(double value, Unit unit, PressureType from, PressureType to)
        {
            bool gaugeToAbs = from == PressureType.Gauge && to == PressureType.Absolute;
            bool absToGauge = from == PressureType.Absolute && to == PressureType.Gauge;
            if (!gaugeToAbs && !absToGauge)
                return value;
            float raw, produce, multi, offset, atm, temperature;
            if (!BMP388.ReadValue(out raw, out produce, out multi, out offset, out atm, out temperature))
                return double.NaN;
            double atmosphere = Unit.Convert(atm, PressureUnit.kPa, unit);
            return gaugeToAbs ? value + atmosphere : value - atmosphere;
        }

        /// <summary>
        /// Calls function at most retries times, pausing intervalMillseconds after each false; true
        /// at the first true.
        /// </summary>
        public static bool ExecuteFunc(int retries, int intervalMillseconds, Func<bool> function)
        {
            for (int i = 0; i < retries && function != null; i++)
            {
                if (function())
                    return true;
                Thread.Sleep(Math.Max(0, intervalMillseconds));
            }
            return false;
        }

        /// <summary>
        /// True where the range (lrv to urv in rangeUnit) shown in unit needs no more integer digits
        /// than digitsLimit.
        /// </summary>
        public static bool IsAValidUnit(PressureUnit unit, PressureUnit rangeUnit, double lrv, double urv, int digitsLimit)
        {
            if (unit == null || rangeUnit == null)
                return false;
            double max = Math.Max(Math.Abs(Unit.Convert(lrv, rangeUnit, unit)), Math.Abs(Unit.Convert(urv, rangeUnit, unit)));
            return TextConverter.Integerbits((long)max) <= digitsLimit;
        }

        public static string GetCurrentLanguageName()
        {
            return SOLVIZAHost.CurrentLanguage;
        }

        public static void SetCurrentLanguageName(string name)
        {
            SOLVIZAHost.CurrentLanguage = name;
        }

        public static string GetHARTCommunicatorLanguageName()
        {
            return SOLVIZAHost.HARTCommunicatorLanguage;
        }

        public static void SetHARTCommunicatorLanguageName(string name)
        {
            SOLVIZAHost.HARTCommunicatorLanguage = name;
        }
    }
}
