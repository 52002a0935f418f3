/*
 * Holds the outcome of one error evaluation against a tolerance segment: the ideal value, the
 * absolute and real errors with their units, the tolerance limits and the deviation ratio, all
 * supplied once through the constructor. The text properties format these values on demand with
 * TextConverter, and IsOver turns the deviation ratio into the pass or fail verdict. Only the
 * tolerance limits and RealError can be changed afterwards.
 */
using XmasCE.Conversion;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Documenting.Error
{
    /// <summary>
    /// 误差结果
    /// </summary>
    public class ErrorResult
    {
        private SegmentError _segmentError;
        /// <summary>
        /// 容限段对象
        /// </summary>
        public SegmentError SegmentError
        {
            get { return _segmentError; }
        }
        /// <summary>
        /// 公差范围低侧误差
        /// </summary> 
        private double _toleranceLower;
        public double ToleranceLower
        {
            get { return _toleranceLower; }
            set { _toleranceLower = value; }
        }
        /// <summary>
        /// 公差范围高侧误差
        /// </summary>
        private double _toleranceUpper;
        public double ToleranceUpper
        {
            get { return _toleranceUpper; }
            set { _toleranceUpper = value; }
        }
        /// <summary>
        /// 误差格式化
        /// </summary>
        public string ToleranceText
        {
            // Delegates to the tolerance held by the segment, so SegmentError must not be null
            // when this is read.
            get { return this.SegmentError.Tolerace.GetToleranceStr(); }
        }
        /// <summary>
        /// 理想值
        /// </summary>
        private TValue _idealValue;
        public TValue IdealValue
        {
            get { return _idealValue; }
        }
        /// <summary>
        /// 绝对误差
        /// </summary>
        private TValue _absoluteError;
        public TValue AbsoluteError
        {
            get { return _absoluteError; }
        }
        /// <summary>
        /// 绝对误差单位
        /// </summary>
        private Unit _absoluteErrorUnit;
        public Unit AbsoluteErrorUnit
        {
            get { return _absoluteErrorUnit; }
        }
        /// <summary>
        /// 格式化绝对误差
        /// </summary>
        public string AbsoluteErrorText
        {
            // Formats as float with AbsoluteError's own decimal count and appends the unit name
            // with no space between; AbsoluteErrorUnit must be set before this is read.
            get { return string.Format("{0}{1}", TextConverter.Format((float)AbsoluteError, AbsoluteError.Decimals, false), AbsoluteErrorUnit.Name); }
        }
        /// <summary>
        /// 不带单位的绝对误差
        /// </summary>
        public string AbsoluteErrorTextWithoutUnit
        {
            get { return TextConverter.Format((float)AbsoluteError, AbsoluteError.Decimals, false); }
        }
        /// <summary>
        /// 实际误差
        /// </summary>
        private TValue _realError;
        public TValue RealError
        {
            get { return _realError; }
            set { _realError = value; }
        }
        /// <summary>
        /// 实际误差单位
        /// </summary>
        private Unit _realErrorUnit;
        public Unit RealErrorUnit
        {
            get { return _realErrorUnit; }
        }
        /// <summary>
        /// 测试结果偏差幅度
        /// </summary>
        private double _errorDeviation;
        public double ErrorDeviation
        {
            get { return _errorDeviation; }
        }
        /// <summary>
        /// 格式化实际误差
        /// </summary>        
        public string RealErrorText
        {
            // Unlike the absolute error, this goes through double and the two-argument Format
            // overload; RealErrorUnit must be set before this is read.
            get { return string.Format("{0}{1}", TextConverter.Format((double)RealError, RealError.Decimals), RealErrorUnit.Name); }
        }
        /// <summary>
        /// 不带单位的实际误差
        /// </summary>
        public string RealErrorTextWithoutUnit
        {
            get { return TextConverter.Format((double)RealError, RealError.Decimals); }
        }
        /// <summary>
        /// 当前误差结果是否超标
        /// </summary>
        public bool IsOver
        {
            // Only a deviation from 0 to 1 inclusive, or NaN, counts as not over. So 0.8 and 1.0
            // pass, 1.2 and -0.1 are over, and NaN is treated as not over rather than as a
            // failure.
            get { return !double.IsNaN(ErrorDeviation) && !(ErrorDeviation >= 0 && ErrorDeviation <= 1); }
        }

        /// <summary>
        /// 误差结果构造函数
        /// </summary>
        /// <param name="tolerance">过程段误差信息</param>
        /// <param name="toleranceLow">公差下限</param>
        /// <param name="toleranceUp">公差上限</param>
        /// <param name="idealValue">理想值</param>
        /// <param name="absoluteError">绝对误差</param>
        /// <param name="absoluteErrorUnit">绝对误差单位</param>
        /// <param name="realError">实际误差</param>
        /// <param name="realErrorUnit">实际误差单位</param>
        /// <param name="errorDeviation">误差百分比</param>
        public ErrorResult(SegmentError tolerance, double toleranceLow, double toleranceUp, TValue idealValue, TValue absoluteError, Unit absoluteErrorUnit, 
            TValue realError, Unit realErrorUnit, double errorDeviation)
        {
            // Every argument is stored exactly as given, with no range or null checks.
            _segmentError = tolerance;
            _toleranceLower = toleranceLow;
            _toleranceUpper = toleranceUp;
            _idealValue = idealValue;
            _absoluteError = absoluteError;
            _absoluteErrorUnit = absoluteErrorUnit;
            _realError = realError;
            _realErrorUnit = realErrorUnit;
            _errorDeviation = errorDeviation;
        }

    }
}
