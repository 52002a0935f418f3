using System;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using SOLVIZA.Documenting.DataInterface.Error;
namespace SOLVIZA.Documenting.Error
{
    /// <summary>
    /// This class sets the reading error tolerance by x% of reading + error.
    /// </summary>
    [Serializable]
    public class FixReadingErrorTolerance : Tolerance
    {
        #region Properties
        XmasCE.Application.Core.TValue _fixedValue;
        /// <summary>
        /// Gets or sets the fixed value
        /// </summary>
        public XmasCE.Application.Core.TValue FixedValue
        {
            get { return _fixedValue; }
            set { _fixedValue = value; }
        }

        XmasCE.Application.Core.TValue _paramValue;
        /// <summary>
        /// Gets or sets the percent value
        /// </summary>
        public XmasCE.Application.Core.TValue ParamValue
        {
            get { return _paramValue; }
            set { _paramValue = value; }
        }
        #endregion

        #region Ctors
        /// <summary>
        /// Constructor
        /// </summary>
        public FixReadingErrorTolerance(
            XmasCE.Application.Core.TValue fix
            , XmasCE.Application.Core.TValue param
            , XmasCE.Application.Core.Unit unit)
            : base(unit)
        {
            this.FixedValue = fix;
            this.ParamValue = param;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the decimal digit of tolerance.
        /// </summary>
        public override int GetToleranceDecimals()
        {
            // Decimals come from ParamValue only. FixedValue's decimals affect only the text from
            // GetToleranceStr.
            return this.ParamValue.Decimals;
        }

        /// <summary>
        /// Gets the string of tolerance
        /// </summary>
        public override string GetToleranceStr()
        {
            // The fixed term is left out when it is zero. For example, FixedValue 0.5 and
            // ParamValue 0.01 give "±(0.5+0.01*|t|)" followed by the unit name, while FixedValue 0
            // gives "±(0.01*|t|)".
            if (this.FixedValue == 0)
                return string.Format("±({0}*|t|){1}", TextConverter.Format((float)this.ParamValue, this.ParamValue.Decimals, false), this.ToleranceUnit.Name);
            else
                return string.Format("±({0}+{1}*|t|){2}", TextConverter.Format((float)this.FixedValue, this.FixedValue.Decimals, false)
                    , TextConverter.Format((float)this.ParamValue, this.ParamValue.Decimals, false), this.ToleranceUnit.Name);
        }
        /// <summary>
        /// Gets the maximum tolerange
        /// </summary>
        public override XmasCE.Application.Core.TValue GetTolerange()
        {
            // Returns the fixed term alone. The reading-proportional part depends on the reading,
            // so it is not included.
            return this.FixedValue;
        }

        /// <summary>
        /// Gets the absolute tolerance by an ideal value and a span
        /// </summary>
        public override void GetAbsoluteTolerance(double span, double idealValue, out double toleranceLower, out double toleranceUpper)
        {
            // Span is ignored, and ParamValue is used as a raw factor, so 0.01 means 1 % of
            // reading. Example: ParamValue 0.01, idealValue -200, FixedValue 0.5 give 0.01*200+0.5
            // = 2.5, so the bounds are -2.5 and +2.5.
            double tolerance = this.ParamValue.Value * Math.Abs(idealValue) + this.FixedValue.Value;
            toleranceLower = -tolerance;
            toleranceUpper = tolerance;
        }
        #endregion

        #region Interface Methods
        /// <summary>
        /// Rebuilds both values with their stored decimal counts, so formatting and
        /// GetToleranceDecimals match the saved tolerance.
        /// </summary>
        public FixReadingErrorTolerance(DIFixReadingErrorTolerance diInfo)
            : this(new TValue(diInfo.FixedValue, diInfo.FixedValueDecimal), new TValue(diInfo.ParamValue, diInfo.ParamValueDecimal),
            (Unit)diInfo.ToleranceUnit)
        {

        }
        public override SOLVIZA.Documenting.DataInterface.Error.DITolerance ConvertToDITolerance()
        {
            return new DIFixReadingErrorTolerance(this);
        }
        #endregion
    }
}
