/*
 * Expresses a tolerance as a percentage of the instrument's full span, with the unit fixed to "%".
 * The accuracy value object supplies both the number and its decimal count for display, and
 * GetAbsoluteTolerance turns it into a symmetric band. Conversions to and from
 * DISpanErrorTolerance go through the matching constructors.
 */
using XmasCE.Conversion;

using SOLVIZA.Module.ExternalModules;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Error;

namespace SOLVIZA.Documenting.Error
{
    public class SpanErrorTolerance : Tolerance
    {
        private TValue _accuracy;
        public TValue Accuracy
        {
            get { return _accuracy; }
            set { _accuracy = value; }
        }

        public SpanErrorTolerance(TValue accuracy)
            : base(new TextualUnit("%"))
        {
            Accuracy = accuracy;
        }

        public override int GetToleranceDecimals()
        {
            return Accuracy.Decimals;
        }

        public override string GetToleranceStr()
        {
            // The accuracy is cast to float and printed with its own decimals, giving text such as
            // ±0.5%FS for an accuracy of 0.5 with one decimal.
            return
                string.Format("±{0}%FS", TextConverter.Format((float)Accuracy, Accuracy.Decimals, false));
        }

        public override TValue GetTolerange()
        {
            return Accuracy;
        }

        /// <summary>
        /// The band is accuracy times span over 100, centred on zero, and idealValue is not used:
        /// accuracy 0.5 with span 200 gives -1 to +1.
        /// </summary>
        public override void GetAbsoluteTolerance(double span, double idealValue, out double toleranceLower, out double toleranceUpper)
        {
            double toleranceValue = (Accuracy.Value * span) / 100;

            toleranceLower = -toleranceValue;

            toleranceUpper = toleranceValue;
        }

        public SpanErrorTolerance(DISpanErrorTolerance diInfo)
            : this(new TValue(diInfo.Accuracy, diInfo.AccuracyDecimals)) { }

        public override DITolerance ConvertToDITolerance()
        {
            return new DISpanErrorTolerance(this);
        }
    }
}
