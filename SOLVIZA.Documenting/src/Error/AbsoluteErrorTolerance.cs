/*
 * A tolerance given as a fixed absolute band of ± AbsoluteValue, the same at every point whatever
 * the span or ideal value. The value is kept as a TValue, so its decimal count carries through to
 * formatting and to GetToleranceDecimals. One constructor rebuilds the tolerance from a
 * DIAbsoluteErrorTolerance, and ConvertToDITolerance creates that storage form.
 */
using System;
using XmasCE.Conversion;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Error;


namespace SOLVIZA.Documenting.Error
{
    /// <summary>
    /// 绝对误差容差类，包含一个绝对值，代表最大误差值。
    /// </summary>
    public class AbsoluteErrorTolerance : Tolerance
    {
        /// <summary>
        /// Holds both the number and its decimal count; the text formatting and the decimals method
        /// both read it.
        /// </summary>
        private TValue _absoluteValue;

        /// <summary>
        /// 绝对值。
        /// </summary>
        public TValue AbsoluteValue
        {
            get { return _absoluteValue; }
            set { _absoluteValue = value; }
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="absoluteValue">绝对值。</param>
        /// <param name="unit">容差单位。</param>
        public AbsoluteErrorTolerance(TValue absoluteValue, Unit unit)
            : base(unit)
        {
            this.AbsoluteValue = absoluteValue;
        }

        /// <summary>
        /// 获取被测量的数值的小数点位数。
        /// </summary>
        /// <returns>被测量的数值的小数点位数。</returns>
        public override int GetToleranceDecimals()
        {
            // Reports the decimals stored in the TValue itself, not a value computed from the
            // tolerance unit.
            return this.AbsoluteValue.Decimals;
        }

        /// <summary>
        /// 获取文本格式的容差，单位一起显示。
        /// </summary>
        /// <returns>文本格式的容差，单位一起显示。</returns>
        public override string GetToleranceStr()
        {
            // Builds "±", then the number formatted to its own decimal count, then the unit name,
            // with no separator between them. The value is narrowed to float before formatting.
            return String.Format("±{0}{1}", TextConverter.Format((float)this.AbsoluteValue, this.AbsoluteValue.Decimals, false), this.ToleranceUnit.Name);
        }

        /// <summary>
        /// 获取容差。
        /// </summary>
        /// <returns>容差。</returns>
        public override TValue GetTolerange()
        {
            // The same TValue instance is returned each time.
            return this.AbsoluteValue;
        }

        /// <summary>
        /// 根据源量程、目标量程、理想值及当前被测值计算容差。
        /// 计算其间的理论值、容差上限及容差下限。
        /// </summary>
        /// <param name="span">源量程。</param>
        /// <param name="idealValue">理想值。</param>
        /// <param name="toleranceLower">下限容差。</param>
        /// <param name="toleranceUpper">上限容差。</param>
        public override void GetAbsoluteTolerance(double span, double idealValue, out double toleranceLower, out double toleranceUpper)
        {
            // Span and ideal value are ignored: for an absolute value of 0.2, every point gets
            // -0.2 as its lower bound and +0.2 as its upper bound.
            toleranceLower = -this.AbsoluteValue.Value;
            toleranceUpper = this.AbsoluteValue.Value;
        }

        /// <summary>
        /// 构造函数,用于从数据接口对象转换还原成对象。
        /// </summary>
        /// <param name="diInfo">数据接口对象。</param>
        public AbsoluteErrorTolerance(DIAbsoluteErrorTolerance diInfo)
            : this(new TValue(diInfo.AbsoluteValue, diInfo.AbsoluteDecimals), diInfo.ToleranceUnit)
        {
        }

        /// <summary>
        /// 将本身转换成数据接口对象。
        /// </summary>
        /// <returns>数据接口对象。</returns>
        public override DITolerance ConvertToDITolerance()
        {
            // The DIAbsoluteErrorTolerance constructor reads this object to produce the storage
            // form.
            return new DIAbsoluteErrorTolerance(this);
        }

    }//class end
}
