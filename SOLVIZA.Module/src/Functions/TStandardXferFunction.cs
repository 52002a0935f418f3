/*
 * Converts values between an input range and an output range using a linear, square, square-root,
 * 1.5-power or 2.5-power curve chosen by the function type. Each range is kept both as a TRange
 * object and as separate LRV, URV and unit fields. The conversions read only the separate fields,
 * which the public constructors fill either from two ranges or from a ScaleConfig.
 * GetNominalOutput maps input to output through PowerN, and GetNominalInput applies the inverse
 * through AntiPowerN.
 */
using System;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using SOLVIZA.Module.BaseChannels;

namespace SOLVIZA.Module.Functions
{
    public class TStandardXferFunction : TXferFunction
    {
        private TRange _inputInfo;
        private TRange _outputInfo;

        private Unit inputUnit;
        private double inputLrv;
        private double inputUrv;

        private Unit outputUnit;
        private double outputLrv;
        private double outputUrv;


        public TRange InputInfo
        {
            get { return _inputInfo; }
            set { _inputInfo = value; }
        }

        public TRange OutputInfo
        {
            get { return _outputInfo; }
            // Keeps the inherited range text in step with the range: null clears it, otherwise it
            // takes the range's RangeText.
            set { _outputInfo = value; if (_outputInfo == null) this._outputRangeText = String.Empty; else this._outputRangeText = this._outputInfo.RangeText; }
        }

        public Unit InputUnit
        {
            get { return inputUnit; }
            set { inputUnit = value; }
        }

        /// <summary>
        /// Setting InputLrv, InputUrv or InputUnit does not update InputInfo, so the two can differ
        /// after construction.
        /// </summary>
        public double InputLrv
        {
            get { return inputLrv; }
            set { inputLrv = value; }
        }

        public double InputUrv
        {
            get { return inputUrv; }
            set { inputUrv = value; }
        }

        public Unit OutputUnit
        {
            get { return outputUnit; }
            private set { outputUnit = value; }
        }

        /// <summary>
        /// Output bounds and unit can be set only inside the class, by the constructors.
        /// </summary>
        public double OutputLrv
        {
            get { return outputLrv; }
            private set { outputLrv = value; }
        }

        public double OutputUrv
        {
            get { return outputUrv; }
            private set { outputUrv = value; }
        }

        /// <summary>
        /// Negative when the range is reversed; for example, LRV 20 and URV 4 give -16.
        /// </summary>
        public double InputSpan
        {
            get { return this.inputUrv - this.inputLrv; }
        }

        public double OutputSpan
        {
            get { return this.outputUrv - this.outputLrv; }
        }


        protected TStandardXferFunction(XferFunType functionType) : base(functionType)
        {
        }

        /// <summary>
        /// Both ranges must be non-null. Their bounds and units, plus the output range's decimals,
        /// are copied into the fields the conversions use.
        /// </summary>
        public TStandardXferFunction(XferFunType functionType, TRange inRange, TRange outRange)
            : base(functionType)
        {
            this.InputInfo = inRange;
            this.OutputInfo = outRange;
            this.inputLrv = inRange.LRV;
            this.inputUrv = inRange.URV;
            this.inputUnit = inRange.Unit;
            this.outputLrv = outRange.LRV;
            this.outputUrv = outRange.URV;
            this.outputUnit = outRange.Unit;
            this.OutputDecimal = outRange.Decimals;
        }

        /// <summary>
        /// With a null config every field keeps its default, including the function type. Units are
        /// looked up by id, and a textual unit has its Name set from the name stored in the config.
        /// </summary>
        public TStandardXferFunction(ScaleConfig config)
        {
            if (config != null)
            {
                this._funType = config.XferFuncType;
                this.inputLrv = config.InputLrv;
                this.inputUrv = config.InputUrv;
                this.inputUnit = Units.GetUnitById(config.InputUnitID);
                if (this.inputUnit is TextualUnit)
                {
                    this.inputUnit.Name = config.InputUnitName;
                }
                this.outputLrv = config.OutputLrv;
                this.outputUrv = config.OutputUrv;
                this.outputUnit = Units.GetUnitById(config.OutputUnitID);
                if (this.outputUnit is TextualUnit)
                {
                    this.outputUnit.Name = config.OutputUnitName;
                }
                this.outputDecimal = config.OutputDecimals;
                this._outputRangeText = String.Format("({0}~{1}){2}", TextConverter.Format(this.outputLrv, this.outputDecimal, false),
                    TextConverter.Format(this.outputUrv, this.outputDecimal, false), this.outputUnit != null ? this.outputUnit.Name : config.OutputUnitName);

                this.InputInfo = new TRange(config.InputDigits, this.inputLrv, InputUrv, InputUnit, String.Empty);
                this.OutputInfo = new TRange(config.OutputDigits, this.OutputLrv, this.OutputUrv, this.OutputUnit, String.Empty);
            }
        }

        /// <summary>
        /// Takes the non-task path, so square-root inputs outside the input range go through the
        /// curve rather than linear extrapolation.
        /// </summary>
        public override double GetNominalOutput(double input)
        {
            return GetNominalOutput(input, false);
        }

        public double GetNominalOutput(double input, bool isTask)
        {
            // m and k are the input and output spans; p is 1 when the input range runs upward and
            // -1 when it runs downward.
            double n = 0, m = this.InputUrv - this.InputLrv, k = this.OutputUrv - this.OutputLrv;

            int p = this.InputUrv > this.InputLrv ? 1 : -1;
            if (_funType == XferFunType.Linear)
            {
                // Example: input 4..20, output 0..100, input 12 gives 0 + 8 * 100 / 16 = 50. A
                // zero-width input range returns 0 instead of dividing by zero.
                if (m != 0) return this.OutputLrv + (input - this.InputLrv) * k / m;
                else return 0;
            }
            else
            {
                // With isTask set, a square-root input outside the input range is extrapolated
                // linearly instead of going through the curve.
                if (isTask && this._funType == XferFunType.SquareRoot)
                {
                    if (input < this.InputLrv || input > this.InputUrv)
                    {
                        if (m != 0) return this.OutputLrv + (input - this.InputLrv) * k / m;
                        else return 0;
                    }
                }

                // n stays 0 for a zero-width input range, so the result is OutputLrv.
                if (m != 0)
                    n = PowerN((input - this.InputLrv) / m, this._funType);

                double temp = n * k;
                // PowerN receives the fraction of the span, and the sign is then reapplied: below
                // LRV the curve value is negated, and p flips it for reversed ranges. Square root,
                // 4..20 to 0..100: input 8 gives sqrt(0.25) = 0.5, so 50; input 0 gives -50.
                // Reversed 20..4 with Square, input 16: fraction 0.25, squared 0.0625, temp 6.25,
                // and since 16 < 20 with p = -1 the result is +6.25.
                return this.OutputLrv + (input < this.InputLrv ? -temp * p : temp * p);
            }
        }

        public override double GetNominalInput(double output)
        {
            return GetNominalInput(output, false);
        }

        /// <summary>
        /// Inverse of GetNominalOutput, with the spans swapped and p taken from the output range.
        /// Square root, 4..20 to 0..100: output 50 gives fraction 0.5, squared 0.25, times 16 is 4,
        /// so the result is 8.
        /// </summary>
        public double GetNominalInput(double output, bool isTask)
        {
            double n = 0, m = this.InputUrv - this.InputLrv, k = this.OutputUrv - this.OutputLrv;

            int p = this.OutputUrv > this.OutputLrv ? 1 : -1;

            if (_funType == XferFunType.Linear)
            {
                if (k != 0) return this.InputLrv + (output - this.OutputLrv) * m / k;
                else return 0;
            }
            else
            {
                if (isTask && this._funType == XferFunType.SquareRoot)
                {
                    if (output < this.OutputLrv || output > this.OutputUrv)
                    {
                        if (k != 0) return this.InputLrv + (output - this.OutputLrv) * m / k;
                        else return 0;
                    }
                }

                if (k != 0)
                    n = AntiPowerN((output - this.OutputLrv) / k, this._funType);

                double temp = n * m;
                return this.InputLrv + (output < this.OutputLrv ? -temp * p : temp * p);
            }
        }

        /// <summary>
        /// Maps a span fraction to the curve value. Square root takes the absolute value, so
        /// negative fractions still give a number. Math.Pow with the 1.5 and 2.5 exponents returns
        /// NaN for a negative fraction, so those curves yield NaN whenever the fraction is
        /// negative.
        /// </summary>
        protected double PowerN(double x, XferFunType funcType)
        {
            switch (funcType)
            {
                case XferFunType.Linear:
                    return x;
                case XferFunType.Square:
                    return x * x;
                case XferFunType.SquareRoot:
                    return Math.Sqrt(Math.Abs(x));
                case XferFunType.Pow3SquareRoot:
                    return Math.Pow(x, 1.5);
                case XferFunType.Pow5SquareRoot:
                    return Math.Pow(x, 2.5);
                default:
                    return x;
            }
        }

        /// <summary>
        /// Inverse of PowerN for each type. Square loses the sign through Math.Abs and square root
        /// through squaring; the caller restores it from the side of OutputLrv. The 2/3 and 2/5
        /// powers return NaN for a negative fraction.
        /// </summary>
        protected double AntiPowerN(double x, XferFunType funcType)
        {
            switch (funcType)
            {
                case XferFunType.Linear:
                    return x;
                case XferFunType.Square:
                    return Math.Sqrt(Math.Abs(x));
                case XferFunType.SquareRoot:
                    return x * x;
                case XferFunType.Pow3SquareRoot:
                    return Math.Pow(x, 2.0 / 3);
                case XferFunType.Pow5SquareRoot:
                    return Math.Pow(x, 2.0 / 5);
                default:
                    return x;
            }
        }

        /// <summary>
        /// Defers to object equality, so Equals compares references while the == operator compares
        /// function types.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
    }
}
