/*
 * Defines the abstract transfer-function base shared by the standard, switch and formula
 * functions, along with the formula function and the on/off statistics config. The base stores the
 * function type, output decimals and an output range text that subclasses update when their output
 * range changes. Equality works in two ways. Equals stays reference-based, while the == and !=
 * operators compare runtime type and FunType, and for formula functions also their ranges and
 * formula text. DataStatisticsConfig's operators compare only Enable.
 */
using SOLVIZA.Module.Common;
using System;

namespace SOLVIZA.Module.Functions
{
    public abstract class TXferFunction
    {
        private bool channelSupport = false;
        protected XferFunType _funType;
        /// <summary>
        /// Starts empty. The subclasses' OutputInfo setters and the ScaleConfig constructor write
        /// it, and OutputRangeText returns it.
        /// </summary>
        protected string _outputRangeText = string.Empty;
        protected int outputDecimal;

        /// <summary>
        /// Leaves the function type at its enum default; the ScaleConfig constructor of
        /// TStandardXferFunction uses this and then assigns _funType itself.
        /// </summary>
        public TXferFunction() { }

        public TXferFunction(XferFunType functionType)
        {
            this._funType = functionType;
        }

        public XferFunType FunType
        {
            get { return _funType; }
            set { _funType = value; }
        }

        public abstract double GetNominalOutput(double input);

        public abstract double GetNominalInput(double output);

        public int OutputDecimal { get { return this.outputDecimal; } set { this.outputDecimal = value; } }

        public bool ChannelSupport { get { return this.channelSupport; } private set { this.channelSupport = value; } }

        public virtual string OutputRangeText { get { return _outputRangeText; } }

        public override string ToString()
        {
            return this._funType.ToString();
        }

        /// <summary>
        /// The hash depends only on FunType, so all functions of one type share a hash unless a
        /// subclass adds more.
        /// </summary>
        public override int GetHashCode()
        {
            return this.FunType.GetHashCode();
        }

        /// <summary>
        /// Reference equality, since the shown subclass overrides also defer to this.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Null equals only null, and an instance equals itself. Otherwise both must have the same
        /// runtime type and FunType. Only TStandardXferFunction and TFormulaXferFunction pairs are
        /// compared further; any other pair of distinct instances is unequal.
        /// </summary>
        public static bool operator ==(TXferFunction xfun1, TXferFunction xfun2)
        {
            // Object.Equals is used instead of == because comparing with == null here would call
            // this operator again.
            if (Object.Equals(xfun1, null) || Object.Equals(xfun2, null))
            {
                return Object.Equals(xfun1, xfun2);
            }
            else
            {
                if (Object.ReferenceEquals(xfun1, xfun2)) return true;
                // Differing runtime types are unequal even when FunType matches.
                if (xfun1.GetType() != xfun2.GetType()) return false;
                if (xfun1.FunType != xfun2.FunType) return false;

                if (xfun1 is TStandardXferFunction && (xfun2 is TStandardXferFunction))
                {
                    TStandardXferFunction a = xfun1 as TStandardXferFunction, b = xfun2 as TStandardXferFunction;
                    return a == b;
                }

                if (xfun1 is TFormulaXferFunction && (xfun2 is TFormulaXferFunction))
                {
                    return (TFormulaXferFunction)xfun1 == (TFormulaXferFunction)xfun2;
                }

                return false;
            }
        }

        /// <summary>
        /// Mirrors == with every result inverted: null handling, reference identity, runtime type,
        /// FunType, then the type-specific comparison.
        /// </summary>
        public static bool operator !=(TXferFunction xfun1, TXferFunction xfun2)
        {
            if (Object.Equals(xfun1, null) || Object.Equals(xfun2, null))
            {
                return !Object.Equals(xfun1, xfun2);
            }
            else
            {
                if (Object.ReferenceEquals(xfun1, xfun2)) return false;
                if (xfun1.GetType() != xfun2.GetType()) return true;
                if (xfun1.FunType != xfun2.FunType) return true;

                if (xfun1 is TStandardXferFunction && (xfun2 is TStandardXferFunction))
                {
                    TStandardXferFunction a = xfun1 as TStandardXferFunction, b = xfun2 as TStandardXferFunction;
                    return a != b;
                }

                if (xfun1 is TFormulaXferFunction && (xfun2 is TFormulaXferFunction))
                {
                    return (TFormulaXferFunction)xfun1 != (TFormulaXferFunction)xfun2;
                }

                return true;
            }
        }
    }

    /// <summary>
    /// Formula-type function that stores its input and output formulas as text along with both
    /// ranges. Both conversions return NaN for every value, so this class performs no numeric
    /// mapping.
    /// </summary>
    public class TFormulaXferFunction : TXferFunction
    {
        private TRange _inputInfo;
        private string _InputFormula = String.Empty;
        private string _OutputFormula = String.Empty;
        private TRange _outputInfo;

        public TFormulaXferFunction() : base(XferFunType.Formula)
        {
        }

        public TRange InputInfo { get { return _inputInfo; } set { _inputInfo = value; } }
        public string InputFormula { get { return _InputFormula; } set { _InputFormula = value; } }
        /// <summary>
        /// Keeps the inherited range text in step, as TStandardXferFunction does.
        /// </summary>
        public TRange OutputInfo { get { return _outputInfo; } set { _outputInfo = value; if (_outputInfo == null) this._outputRangeText = String.Empty; else this._outputRangeText = this._outputInfo.RangeText; } }
        public string OutputFormula { get { return _OutputFormula; } set { _OutputFormula = value; } }

        public override double GetNominalOutput(double input)
        {
            return double.NaN;
        }

        public override double GetNominalInput(double output)
        {
            return double.NaN;
        }

        public override int GetHashCode()
        {
            // Combines the FunType hash with the hashes of both formula strings.
            return base.GetHashCode() ^ this.InputFormula.GetHashCode() ^ this.OutputFormula.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Compares the two ranges with TRange's ==, and the formulas ignoring case under the
        /// invariant culture, so "X*2" and "x*2" match. FunType is not checked here because the
        /// base operator checks it before calling this.
        /// </summary>
        public static bool operator ==(TFormulaXferFunction xfun1, TFormulaXferFunction xfun2)
        {
            if (Object.Equals(xfun1, null) || Object.Equals(xfun2, null))
            {
                return Object.Equals(xfun1, xfun2);
            }
            else
            {
                if ((xfun1.InputInfo == xfun2.InputInfo) && (xfun1.OutputInfo == xfun2.OutputInfo) && String.Equals(xfun1.InputFormula, xfun2.InputFormula, StringComparison.InvariantCultureIgnoreCase) && String.Equals(xfun1.OutputFormula, xfun2.OutputFormula, StringComparison.InvariantCultureIgnoreCase))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Negates the same four tests, so a difference in either range or either formula makes the
        /// pair unequal.
        /// </summary>
        public static bool operator !=(TFormulaXferFunction xfun1, TFormulaXferFunction xfun2)
        {
            if (Object.Equals(xfun1, null) || Object.Equals(xfun2, null))
            {
                return !Object.Equals(xfun1, xfun2);
            }
            else
            {
                if (xfun1.InputInfo != xfun2.InputInfo || xfun1.OutputInfo != xfun2.OutputInfo || !String.Equals(xfun1.InputFormula, xfun2.InputFormula, StringComparison.InvariantCultureIgnoreCase) || !String.Equals(xfun1.OutputFormula, xfun2.OutputFormula, StringComparison.InvariantCultureIgnoreCase))
                    return true;
                else
                    return false;
            }
        }
    }

    /// <summary>
    /// On/off switch for data statistics, held among a pressure channel's advanced feature configs.
    /// </summary>
    public class DataStatisticsConfig
    {
        private bool _enable;

        public DataStatisticsConfig()
        {
        }

        public DataStatisticsConfig(bool enable)
        {
            Enable = enable;
        }

        public bool Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        /// <summary>
        /// Two configs are equal when both are null or both have the same Enable. Equals and
        /// GetHashCode are not overridden, so they remain reference-based.
        /// </summary>
        public static bool operator ==(DataStatisticsConfig config1, DataStatisticsConfig config2)
        {
            if (Object.Equals(config1, null) || Object.Equals(config2, null))
                return Object.Equals(config1, config2);

            if (config1.Enable == config2.Enable) return true;

            return false;
        }

        /// <summary>
        /// Negation of ==; PressureChannelSettings relies on it to decide whether a new statistics
        /// config replaces the old one.
        /// </summary>
        public static bool operator !=(DataStatisticsConfig config1, DataStatisticsConfig config2)
        {
            if (Object.Equals(config1, null) || Object.Equals(config2, null))
                return !Object.Equals(config1, config2);

            if (config1.Enable != config2.Enable) return true;

            return false;
        }
    }
}
