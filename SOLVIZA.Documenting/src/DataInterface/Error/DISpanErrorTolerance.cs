/*
 * Protobuf form of a span-percentage error tolerance. It stores the accuracy as a bare double with
 * its decimal count beside it, while the unit is handed to the DITolerance base. Building from a
 * SpanErrorTolerance splits its Accuracy into Value and Decimals and casts its unit to DIUnit.
 * ConvertToTolerance goes back the other way.
 */
using ProtoBuf;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Error;

namespace SOLVIZA.Documenting.DataInterface.Error
{
    /// <summary>
    /// DI 量程百分数误差容差
    /// </summary>
    [ProtoContract]
    public class DISpanErrorTolerance : DITolerance
    {
        #region Declarations
        /// <summary>
        /// The number and its decimal count travel separately, so a value of 0.25 with 2 decimals
        /// keeps both the figure and the number of decimal places.
        /// </summary>
        private double _accuracy;
        private int _accuracyDecimals;
        #endregion


        #region Property
        /// <summary>
        /// 准确度
        /// </summary>
        [ProtoMember(1)]
        public double Accuracy
        {
            get { return _accuracy; }
            set { _accuracy = value; }
        }

        /// <summary>
        /// 准确度小数位数
        /// </summary>
        [ProtoMember(2)]
        public int AccuracyDecimals
        {
            get { return _accuracyDecimals; }
            set { _accuracyDecimals = value; }
        }

        #endregion    //Property

        #region Constructors
        /// <summary>
        /// DI 量程百分数误差容差
        /// </summary>
        public DISpanErrorTolerance()
        {

        }
        /// <summary>
        /// DI 量程百分数误差容差
        /// </summary>
        /// <param name="accuracy">准确度</param>
        /// <param name="accuracyDecimals">准确度小数位数</param>
        /// <param name="unit">误差单位</param>
        public DISpanErrorTolerance(
            double accuracy,    //准确度
            int accuracyDecimals,   //准确度小数位数
            DIUnit unit     //误差单位
        )
            : base(unit)
        {
            // The base constructor has already stored the unit before these two assignments run,
            // so all three parts are set once construction ends.
            this.Accuracy = accuracy;
            this.AccuracyDecimals = accuracyDecimals;
        }
        /// <summary>
        /// DI 量程百分数误差容差
        /// </summary>
        /// <param name="info"></param>
        public DISpanErrorTolerance(SpanErrorTolerance info)
            : this(info.Accuracy.Value, info.Accuracy.Decimals, (DIUnit)info.ToleranceUnit)
        {

        }
        #endregion    //Constructors

        #region Convertors
        /// <summary>
        /// 转换获取 量程百分数误差容差
        /// </summary>
        /// <returns>量程百分数误差容差</returns>
        public override SOLVIZA.Documenting.Error.Tolerance ConvertToTolerance()
        {
            // Each call builds a new SpanErrorTolerance from this object, so repeated calls return
            // separate instances.
            return new SpanErrorTolerance(this);
        }
        #endregion
    }
}
