/*
 * Extends the base range with a pressure type and limits its unit to pressure units. The
 * constructors chain down to two forms that call the base and also parse the accuracy text into
 * AccuracyValue. The PType and Unit setters ignore writes on the shared Empty instance. The static
 * helpers move a range between absolute and non-absolute types by adding or subtracting 100 kPa
 * expressed in the range's unit. SetPUnitAndPType also converts the values into a new unit and
 * recomputes Decimals, rebuilding the target range from a separate source range.
 */
using System;
using System.Linq;
using System.Text;

using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Module.Common
{
    public class TPressureRange : TRange
    {
        private PressureType _pType;

        public PressureType PType
        {
            get { return _pType; }
            // Ignored when this instance is Empty, so the shared Empty range cannot be retyped;
            // the constructors write _pType directly, which bypasses this guard.
            protected set { if (!IsNullOrEmpty(this)) _pType = value; }
        }

        public override Unit Unit
        {
            get { return base.Unit; }
            // The write is dropped silently when this instance is Empty or the value is not a
            // PressureUnit.
            protected set { if (!IsNullOrEmpty(this) && value is PressureUnit) base.Unit = value; }
        }

        public PressureUnit PUnit
        {
            get { return Unit as PressureUnit; }
        }

        public bool IsAbsolute
        {
            get { return PType == PressureType.Absolute; }
        }

        public override string UnitName
        {
            // Shows "???" when the unit is not a pressure unit; an absolute range gets ".a"
            // appended, so a unit named psi reads psi.a.
            get { return (PUnit == null ? "???" : string.Format("{0}{1}", PUnit.Name, IsAbsolute ? ".a" : "")); }
        }

        /// <summary>
        /// Goes through the eight-argument constructor with no accuracy text, unbounded limits
        /// (double.MinValue to double.MaxValue) and a digits limit of 7.
        /// </summary>
        public TPressureRange(string name, double lrv, double urv, PressureUnit unit, PressureType pType, int digits)
            : this(name, digits, lrv, urv, unit, string.Empty, 7, pType) { }

        /// <summary>
        /// Uses an empty name, unbounded limits and a digits limit of 7.
        /// </summary>
        public TPressureRange(int digits, double lrv, double urv, PressureUnit unit, string accuracy, PressureType pType)
            : this("", digits, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, 7, pType) { }

        public TPressureRange(string name, int digits, double lrv, double urv, PressureUnit unit, string accuracy, int digitsLimit, PressureType pType)
            : this(name, digits, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, digitsLimit, pType) { }

        public TPressureRange(string name, int digits, double lrv, double urv, PressureUnit unit, string accuracy, double lrvLimit, double urvLimit, 
            int digitsLimit, PressureType pType)
            : base(name, digits, lrv, urv, unit, accuracy, lrvLimit, urvLimit, digitsLimit)
        {
            _pType = pType;

            // Accuracy is parsed only when it ends in %, so "0.05%" sets AccuracyValue to 0.05. A
            // parse failure is swallowed and AccuracyValue keeps whatever the base set.
            // Double.Parse uses the current culture.
            if (!string.IsNullOrEmpty(Accuracy) && Accuracy.Length > 0 && Accuracy.Substring(Accuracy.Length - 1) == "%")
            {
                try
                {
                    AccuracyValue = Double.Parse(Accuracy.TrimEnd('%'));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Copies through the constructor that takes decimals, so the source's Decimals is passed
        /// to the base as well.
        /// </summary>
        public TPressureRange(TPressureRange range)
            : this(range.Name, range.Digits, range.Decimals, range.LRV, range.URV, range.PUnit, range.Accuracy, range.LrvLimit, range.UrvLimit, 
            range.DigitsLimit, range.PType) { }

        public TPressureRange(string name, int digits, int decimals, double lrv, double urv, PressureUnit unit, string accuracy, PressureType pType)
            : this(name, digits, decimals, lrv, urv, unit, accuracy, Double.MinValue, Double.MaxValue, 7, pType) { }

        public TPressureRange(string name, int digits, int decimals, double lrv, double urv, PressureUnit unit, string accuracy,
            double lrvLimit, double urvLimit, int digitsLimit, PressureType pType)
            : base(name, digits, decimals, lrv, urv, unit, accuracy, lrvLimit, urvLimit, digitsLimit)
        {
            _pType = pType;

            // Unlike the other constructor that calls the base, this one parses any non-empty
            // accuracy after trimming a trailing %, so "0.1" and "0.1%" both give 0.1.
            if (!string.IsNullOrEmpty(Accuracy))
            {
                try
                {
                    AccuracyValue = Double.Parse(Accuracy.TrimEnd('%'));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Hides the base Empty with 6 digits, a range of 0 to 0 in kPa, no accuracy and pressure
        /// type Null.
        /// </summary>
        new public static readonly TPressureRange Empty = new TPressureRange(6, 0, 0, PressureUnit.kPa, string.Empty, PressureType.Null);

        public static bool IsNullOrEmpty(TPressureRange range)
        {
            return (range == null || range == TPressureRange.Empty);
        }

        public static bool SetPressureType(TPressureRange range, PressureType pType)
        {
            if (range != null)
            {
                // Returns false only for a null range; when the type is unchanged it returns true
                // without touching any values.
                if (range.PType == pType)
                    return true;

                double lrv = range.LRV;
                double urv = range.URV;
                double lrvLimit = range.LrvLimit;
                double urvLimit = range.UrvLimit;

                // 100 kPa, converted into the range's own unit, is the offset between the absolute
                // and non-absolute types.
                double baroPressure = PressureUnit.ConvertFromKPa(100, range.PUnit);

                // In kPa, a range of -50..200 becomes 50..300 when made absolute, while an LRV of
                // -150 would become -50 and is clamped to 0. A default LrvLimit of double.MinValue
                // also ends at 0 after the clamp.
                if (pType == PressureType.Absolute)
                {
                    lrv += baroPressure;
                    if (lrv < 0)
                        lrv = 0;
                    urv += baroPressure;
                    lrvLimit += baroPressure;
                    if (lrvLimit < 0)
                        lrvLimit = 0;
                    urvLimit += baroPressure;
                }
                else if (range.IsAbsolute)
                {
                    lrv -= baroPressure;
                    urv -= baroPressure;
                    lrvLimit -= baroPressure;
                    urvLimit -= baroPressure;
                }

                // The protected PType setter is reachable here because this is a static member of
                // the same class; on Empty the write is ignored.
                range.PType = pType;
                range.LRV = lrv;
                range.URV = urv;
                range.LrvLimit = lrvLimit;
                range.UrvLimit = urvLimit;
                return true;
            }
            return false;
        }

        private static object syncObj = new object();
        /// <summary>
        /// Reads every value from orgRange rather than from pRange, so repeated calls start from
        /// the same source and offsets or clamps do not build up.
        /// </summary>
        public static void SetPUnitAndPType(TPressureRange pRange, PressureUnit pUnit, PressureType pType, TPressureRange orgRange)
        {
            // Returns early only when a non-empty pRange already has the requested unit and type;
            // a null or Empty pRange goes on to the rebuild.
            if (!TPressureRange.IsNullOrEmpty(pRange) && pRange.Unit == pUnit && pRange.PType == pType)
                return;

            // The lock object is static, so these calls run one at a time across all ranges.
            lock (syncObj)
            {
                double lrv = orgRange.LRV;
                double urv = orgRange.URV;
                double lrvLimit = orgRange.LrvLimit;
                double urvLimit = orgRange.UrvLimit;
                PressureUnit oldUnit = orgRange.PUnit;
                PressureType oldType = orgRange.PType;

                #region Adjust the values

                // The offset is applied in the old unit before the unit conversion, with the same
                // clamping at 0 as in SetPressureType.
                if (pType == PressureType.Absolute && oldType != PressureType.Absolute)
                {
                    double baroPressure = PressureUnit.ConvertFromKPa(100, oldUnit);
                    lrv += baroPressure;
                    if (lrv < 0)
                        lrv = 0;
                    urv += baroPressure;
                    lrvLimit += baroPressure;
                    if (lrvLimit < 0)
                        lrvLimit = 0;
                    urvLimit += baroPressure;
                }
                else if (pType != PressureType.Absolute && oldType == PressureType.Absolute)
                {
                    double baroPressure = PressureUnit.ConvertFromKPa(100, oldUnit);
                    lrv -= baroPressure;
                    urv -= baroPressure;
                    lrvLimit -= baroPressure;
                    urvLimit -= baroPressure;
                }

                // Each value is converted from orgRange's unit to the requested unit after the
                // type shift.
                lrv = Unit.Convert(lrv, oldUnit, pUnit);
                urv = Unit.Convert(urv, oldUnit, pUnit);
                lrvLimit = Unit.Convert(lrvLimit, oldUnit, pUnit);
                urvLimit = Unit.Convert(urvLimit, oldUnit, pUnit);
                #endregion

                #region Adjust the limit
                // The larger magnitude of the two ends, with its fraction dropped by the cast to
                // long, goes to Integerbits. Decimals gets whatever is left of pRange.Digits after
                // that result, or 0 if nothing is left. With Digits 6 and a result of 3, Decimals
                // becomes 3.
                int limitDigits = TextConverter.Integerbits((long)Math.Max(Math.Abs(lrv), Math.Abs(urv)));
                var decimals = limitDigits < pRange.Digits ? pRange.Digits - limitDigits : 0;
                pRange.Decimals = decimals;
                #endregion

                // The values are written through pRange's setters; on an Empty pRange the PType
                // and Unit setters drop them.
                pRange.PType = pType;
                pRange.LRV = lrv;
                pRange.URV = urv;
                pRange.Unit = pUnit;
                pRange.LrvLimit = lrvLimit;
                pRange.UrvLimit = urvLimit;
            }
        }
    }
}
