/*
 * Value containers that pair a reading with its unit and display format: digits, decimals and
 * digit limit. The value, unit and format change only through protected setters or the static
 * helpers. Those helpers convert the stored value when the unit or pressure type changes, so the
 * reading keeps its physical meaning. Text output maps NaN and the infinities to fixed markers
 * before normal formatting. TPressureVar adds a pressure type, a .a suffix for absolute readings,
 * and gauge/absolute shifting by an atmosphere given in kPa.
 */
using System;
using System.Text;
using XmasCE.Application.Core;
using SOLVIZA.Core;
using XmasCE.Conversion;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Base;

namespace SOLVIZA.Module.Common
{
    public class TVar
    {
        private double _value;
        private int _digits;
        private int _decimals;
        private Unit _unit;
        private int _digitsLimit;

        public double Value
        {
            get { return _value; }
            protected set { _value = value; }
        }
        public int Digits
        {
            get { return _digits; }
            protected set { _digits = value; }
        }
        public int Decimals
        {
            get { return _decimals; }
            protected set { _decimals = value; }
        }
        public Unit Unit
        {
            get { return _unit; }
            protected set { _unit = value; }
        }
        public int DigitsLimit
        {
            get { return _digitsLimit; }
            // Unlike the other members, this has a public setter, so callers can change the digit
            // limit without touching value or unit.
            set { _digitsLimit = value; }
        }


        /// <summary>
        /// Truncates the magnitude to long before counting, so -123.9 is counted as 123.
        /// </summary>
        public int Integerbits { get { return TextConverter.Integerbits((long)Math.Abs(this.Value)); } }
        public string ValueText
        {
            get
            {
                // NaN is the unset state left by the range and unit constructors and shows as
                // ----. Negative infinity shows as -OL and positive infinity as +OL; only finite
                // values reach TextFormat.
                if (double.IsNaN(this.Value))
                    return "----";
                else if (double.IsNegativeInfinity(this.Value))
                    return "-OL";
                else if (double.IsPositiveInfinity(this.Value))
                    return "+OL";
                else
                {
                    return TextFormat.Format(this.Value, this.Digits, this.Decimals);
                }
            }
        }
        public virtual string UnitName
        {
            get
            {
                if (this.Unit == null)
                    return "???";
                else
                    return string.Format("{0}", this.Unit.Name);
            }
        }

        /// <summary>
        /// Starts unset (NaN) and takes the unit and format from the range.
        /// </summary>
        public TVar(TRange range)
            : this(Double.NaN, range.Unit, range.Digits, range.Decimals, range.DigitsLimit)
        {
        }
        /// <summary>
        /// Starts unset, with the digit limit fixed at 7.
        /// </summary>
        public TVar(Unit unit, int digits, int decimals)
            : this(Double.NaN, unit, digits, decimals, 7)
        {
        }

        public TVar(double value, Unit unit, int digits, int decimals, int digitsLimit)
        {
            _value = value;
            _unit = unit;
            _digits = digits;
            _decimals = decimals;
            _digitsLimit = digitsLimit;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", ValueText, UnitName);

        }

        #region static Methods
        //公共方法
        public static void SetUnit( TVar var, Unit unit, int digits, int decimals )
        {
            // Does nothing if either argument is null. The value is converted from the old unit
            // before the unit is replaced; swapping these two steps would convert from the new
            // unit to itself.
            if ( var != null && unit != null )
            {
                var.Value = Unit.Convert( var.Value, var.Unit, unit );
                var.Unit = unit;
                var.Digits = digits;
                var.Decimals = decimals;
            }
        }
        public static void SetValue( TVar var, double srcValue, Unit srcUnit )
        {
            // Converts the source value into var's current unit, leaving var's unit and format
            // untouched; a null srcUnit leaves var unchanged.
            if ( var != null && srcUnit != null )
                var.Value = Unit.Convert( srcValue, srcUnit, var.Unit );
        }
        public static void SetDigits( TVar var, int digits, int decimals )
        {
            if ( var != null )
            {
                var.Digits = digits;
                var.Decimals = decimals;
            }
        }

        #endregion
    }

    public class TPressureVar : TVar
    {
        private PressureType _pType;

        public PressureType PType
        {
            get { return _pType; }
            protected set { _pType = value; }
        }

        public override string UnitName
        {
            get
            {
                if (this.Unit == null)
                    return "???";
                else
                    return string.Format("{0}{1}", this.Unit.Name,PType == PressureType.Absolute ? ".a" : "");
            }
        }
        #region Constructors
        public TPressureVar(PressureType pType, Unit unit, int digits, int decimals)
            : this(Double.NaN,  unit, pType, digits, decimals, 7)
        {
        }
        public TPressureVar(TPressureRange range)
            : this(Double.NaN, range.Unit, range.PType, range.Digits, range.Decimals, range.DigitsLimit)
        {
        }
        public TPressureVar(double value, Unit unit, PressureType pType, int digits, int decimals, int digitsLimit)
            :base(value,unit,digits,decimals, digitsLimit)
        {
            PType = pType;
        }
        #endregion

        #region static Methods
        /// <summary>
        /// Converts the atmosphere into the source unit first, so it can be added or subtracted
        /// before the unit conversion. Example: 50 kPa gauge into an absolute var with 101.325 kPa
        /// gives 151.325 kPa, then converts it to var's unit. When the types match, no offset is
        /// applied, and var's own type is never changed.
        /// </summary>
        public static void SetTypeAndValue( TPressureVar var,  double srcValue, PressureUnit srcUnit, PressureType srcPType,double atmospherekPa)
        {
            if (var != null && srcUnit != null)
            {
                PressureType dstPType = var.PType;
                Unit dstUnit = var.Unit;

                if (dstPType == PressureType.Absolute && srcPType != PressureType.Absolute)//g-->a
                {
                    double atmosphere = PressureUnit.ConvertFromKPa(atmospherekPa, srcUnit);
                    srcValue = srcValue + atmosphere;
                }
                else if (dstPType != PressureType.Absolute && srcPType == PressureType.Absolute)//a-->g
                {
                    double atmosphere = PressureUnit.ConvertFromKPa(atmospherekPa, srcUnit);
                    srcValue = srcValue - atmosphere;
                }
                
                var.Value = Unit.Convert(srcValue, srcUnit, dstUnit);
            }
        }

        public static void SetPType(TPressureVar var, PressureType targetPType, double atmospherekPa)
        {
            // Non-pressure units leave var untouched. Example with var in kPa: 200 absolute to
            // gauge at 101.3 kPa gives 98.7. Same-kind targets only update the type.
            if (var != null && var.Unit is PressureUnit)
            {
                if (var.PType == PressureType.Absolute && targetPType != PressureType.Absolute)//a-->g
                {
                    double atmosphere = PressureUnit.ConvertFromKPa(atmospherekPa, (PressureUnit)var.Unit);
                    var.Value = var.Value - atmosphere;
                }
                else if (var.PType != PressureType.Absolute && targetPType == PressureType.Absolute)//g-->a
                {
                    double atmosphere = PressureUnit.ConvertFromKPa(atmospherekPa, (PressureUnit)var.Unit);
                    var.Value = var.Value + atmosphere;
                }

                var.PType = targetPType;
            }
        }
        #endregion
    }
}
