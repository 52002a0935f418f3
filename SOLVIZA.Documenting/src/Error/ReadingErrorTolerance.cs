using System;

using XmasCE.Conversion;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.DataInterface.Error;

namespace SOLVIZA.Documenting.Error
{
    /// <summary>
    /// 读数公差误差计算
    /// </summary>
    public class ReadingErrorTolerance : Tolerance
    {
        private TValue _accuracy;

        public TValue Accuracy
        {
            get { return _accuracy; }
            set { _accuracy = value; }
        }

        public ReadingErrorTolerance(TValue accuracy)
            : base(new TextualUnit("%"))
        {
            Accuracy = accuracy;
        }

        public override int GetToleranceDecimals()
        {
            return Accuracy.Decimals;
        }

        /// <summary>
        /// Formatted with as many decimals as Accuracy carries and marked %RD.
        /// </summary>
        public override string GetToleranceStr()
        {
            return string.Format("±{0}%RD", TextConverter.Format((float)Accuracy, Accuracy.Decimals, false));
        }

        public override TValue GetTolerange()
        {
            return Accuracy;
        }

        /// <summary>
        /// The band scales with the reading, and span does not enter. Accuracy.Value is a percent,
        /// so 1 with an ideal value of -50 gives -0.5 and +0.5. An ideal value of
        /// zero gives a band of zero width.
        /// </summary>
        public override void GetAbsoluteTolerance(double span, double idealValue, out double toleranceLower, out double toleranceUpper)
        {
            double absoluteTolerance = Accuracy.Value / 100.0 * Math.Abs(idealValue);
            toleranceLower = -absoluteTolerance;
            toleranceUpper = absoluteTolerance;
        }

        #region convert
        /// <summary>
        /// Restores the accuracy together with its decimal count from the stored form.
        /// </summary>
        public ReadingErrorTolerance(DIReadingErrorTolerance diInfo)
            : this(new TValue(diInfo.Accuracy, diInfo.AccuracyDecimals))
        {
        }

        public override DITolerance ConvertToDITolerance()
        {
            return new DIReadingErrorTolerance(this);
        }

        #endregion
    }
}
