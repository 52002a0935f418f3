/*
 * Holds the fixed description of one calibration item on a channel: its id, display range text,
 * unit, point-count limit, default calibration points and optional stability limits. The
 * constructors set these values. Afterwards only the three arrays can be replaced, through
 * SetCalPoints.
 */
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;
using XmasCE.Conversion;
namespace SOLVIZA.Module
{
    /// <summary>
    /// 校验项信息
    /// </summary>
    public class CalibrationItemInfo
    {
        public byte ItemId { get; private set; }

        public FunctionType FunType
        {
            // Derived on each read, so it follows the channel; a null channel gives
            // FunctionType.Unknown.
            get { return (Channel != null) ? Channel.FunctionType : FunctionType.Unknown; }
        }
        /// <summary>
        /// 通道的值域显示文本
        /// </summary>
        public string DisplayRange { get; private set; }
        /// <summary>
        /// 校验项单位
        /// </summary>
        public Unit CaliItemUnit { get; private set; }
        /// <summary>
        /// 校验项的默认校验点
        /// </summary>
        public double[] DefaultCalPoints { get; private set; }
        /// <summary>
        /// 校验项的校验点数量限制
        /// </summary>
        public double CalPointsLimit { get; private set; }

        /// <summary>
        /// 稳定性下限列表
        /// </summary>
        public double[] CalSTDLowLimits { get; private set; }
        /// <summary>
        /// 稳定性上限列表
        /// </summary>
        public double[] CalSTDHighLimits { get; private set; }
        /// <summary>
        /// 通道信息
        /// </summary>
        public BaseChannel Channel { get; private set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="channel">通道信息</param>
        /// <param name="calId">校验项编号</param>
        /// <param name="rangeText">值域文本</param>
        /// <param name="unit">单位</param>
        /// <param name="calPlimit">校验点数量限制</param>
        /// <param name="defCalPoints">默认校验点列表</param>
        public CalibrationItemInfo(BaseChannel channel, byte calId, string rangeText, Unit unit, double calPlimit, double[] defCalPoints)
        {
            // This overload leaves CalSTDLowLimits and CalSTDHighLimits null, so readers must
            // allow for missing stability limits.
            this.Channel = channel;
            this.ItemId = calId;
            this.DisplayRange = rangeText;
            this.CaliItemUnit = unit;
            this.CalPointsLimit = calPlimit;
            // The array reference is stored as given, so later changes the caller makes to that
            // array show through here.
            this.DefaultCalPoints = defCalPoints;
        }
        public CalibrationItemInfo(BaseChannel channel, byte calId, string rangeText, Unit unit, double calPlimit, double[] defCalPoints, double[] stdLowLimits, double[] stdHighLimits)
        {

            this.Channel = channel;
            this.ItemId = calId;
            this.DisplayRange = rangeText;
            this.CaliItemUnit = unit;
            this.CalPointsLimit = calPlimit;
            this.DefaultCalPoints = defCalPoints;
            // Both limit arrays are stored as passed, with no check that their lengths match each
            // other or DefaultCalPoints.
            this.CalSTDLowLimits = stdLowLimits;
            this.CalSTDHighLimits = stdHighLimits;
        }

        /// <summary>
        /// Replaces all three arrays at once; passing null for a limit array leaves it missing, as
        /// the shorter constructor does.
        /// </summary>
        public void SetCalPoints(double[] defCalPoints, double[] stdLowLimits, double[] stdHighLimits)
        {
            DefaultCalPoints = defCalPoints;
            CalSTDHighLimits = stdHighLimits;
            CalSTDLowLimits = stdLowLimits;
        }
    }
}
