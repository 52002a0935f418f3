/*
 * Base type for channel settings: it holds the decimal-digit count, one property for each feature
 * configuration, and the change callback. Every feature property here returns null and ignores
 * assignment, so a derived type overrides only the features it keeps and the rest always read as
 * null.
 */
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;

namespace SOLVIZA.Module.ChannelConfigs
{
    public abstract class ChannelSettings
    {
        #region 小数点位数
        private int _digits;

        /// <summary>
        /// 获取或设置 小数点位数。
        /// </summary>
        public int Digits { get => _digits; set => _digits = value; }
        #endregion

        #region 各功能相关设置
        /// <summary>
        /// 滤波
        /// </summary>
        public virtual FilterConfig FilterConfig { get => null; set { } }
        /// <summary>
        /// 稳定
        /// </summary>
        public virtual StableConfig StableConfig { get => null; set { } }
        /// <summary>
        /// 去皮
        /// </summary>
        public virtual TareConfig TareConfig { get => null; set { } }
        /// <summary>
        /// 统计数据
        /// </summary>
        public virtual DataStatisticsConfig DataStatisticsConfig { get => null; set { } }
        /// <summary>
        /// 标度
        /// </summary>
        public virtual ScaleConfig ScaleConfig { get => null; set { } }
        /// <summary>
        /// 阶跃
        /// </summary>
        public virtual StepConfig StepConfig { get => null; set { } }
        /// <summary>
        /// 斜率
        /// </summary>
        public virtual SlopeConfig SlopeConfig { get => null; set { } }
        /// <summary>
        /// 手动阶跃
        /// </summary>
        public virtual ManualStepConfig ManualStepConfig { get => null; set { } }
        #endregion

        #region Event
        // 事件
        [JsonIgnoreAttribute]
        public OnChannelFeatureSettingsChangedEventHandler OnChannelFeatureSettingsChanged = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves Digits at 0, which the derived Check methods read as "not set".
        /// </summary>
        public ChannelSettings() { }
        public ChannelSettings(int digits)
        {
            this._digits = digits;
        }
        #endregion


    }
}
