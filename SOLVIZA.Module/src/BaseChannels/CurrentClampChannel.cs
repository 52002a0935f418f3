/*
 * Models a measure-only current clamp channel whose type is always CurrentClamp and whose unit,
 * limits, resolution and range texts all read through to Range. The filter, tare and statistics
 * helpers are created lazily on first access from the channel settings. A SampledData buffer
 * collects measurement values. UpdateMeasureSamples rebuilds that buffer's statistics whenever the
 * dwell time and update interval give a different sample count. The Stabled flag tracks stability
 * transitions: on becoming stable it records the start time, may beep, and raises an event, and
 * StabledTimeText formats how long stability has lasted.
 */
using System;
using System.Drawing;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Core.Settings;
using SOLVIZA.Core.Stability;
using XmasCE.Application.Core;
using SOLVIZA.Module.Base;
using System.Linq;

namespace SOLVIZA.Module.BaseChannels
{
    public class CurrentClampChannel : BaseChannel
    {
        #region 属性

        /// <summary>
        /// StabledTimeText shows +OL once the stable duration goes above this many whole hours.
        /// </summary>
        private const int Max_Stabled_Hours = 100;  //最大稳定状态时间

        protected DataFilter _dataFilter = null;
        /// <summary>
        /// 数据过滤递归算法
        /// </summary>
        public virtual DataFilter Filter
        {
            get
            {
                // The filter is built once, from FilterSupport and FilterConfig as they are at
                // first access, and the same instance is returned after that.
                if (_dataFilter == null) _dataFilter = new DataFilter(this.FilterSupport, this.ChannelSettings.FilterConfig);
                return _dataFilter;
            }
        }

        protected TareFunction _tareFunction = null;
        /// <summary>
        /// 皮重功能
        /// </summary>
        public virtual TareFunction TareFunc
        {
            get
            {
                // Created lazily from TareSupport and TareConfig in the same way as Filter.
                if (_tareFunction == null) _tareFunction = new TareFunction(this.TareSupport, this.ChannelSettings.TareConfig);
                return _tareFunction;
            }
        }

        protected DataStatistics _dataStatisticFunc = null;
        /// <summary>
        /// 数据统计功能
        /// </summary>
        public override DataStatistics DataStatisticFunc
        {
            get
            {
                // Created lazily from StatisticSupport and DataStatisticsConfig in the same way as
                // Filter.
                if (_dataStatisticFunc == null) _dataStatisticFunc = new DataStatistics(this.StatisticSupport, this.ChannelSettings.DataStatisticsConfig);
                return _dataStatisticFunc;
            }
        }

        /// <summary>
        /// The one buffer shared by AddMeasureSampleData, ClearMeasureSampleData and
        /// UpdateMeasureSamples.
        /// </summary>
        private SampledData measureFuncSample = new SampledData(600);
        /// <summary>
        /// 测量采样数据
        /// </summary>
        public SampledData MeasureFuncSample
        {
            get { return measureFuncSample; }
        }

        /// <summary>
        /// 判断稳定功能是否打开运行
        /// </summary>
        public bool IsStableRunning
        {
            // True only when the channel supports stability and the stability setting is enabled.
            get { return this.StableSupport && ChannelSettings.StableConfig.Enable; }
        }

        /// <summary>
        /// Starts as the empty statistics and is replaced whenever UpdateMeasureSamples computes a
        /// new window size.
        /// </summary>
        IStatistics measureFuncStatistics = SampledData.EmptyStatistics;

        /// <summary>
        /// 更新测试统计数据
        /// </summary>
        /// <param name="updateMillSeconds"></param>
        /// <param name="dwellSeconds"></param>
        /// <param name="stability"></param>
        /// <param name="targetDeviation"></param>
        public void UpdateMeasureSamples(int updateMillSeconds, int dwellSeconds, double stability, double targetDeviation)
        {
            // The number of samples in the dwell window, using integer division. For example, 10 s
            // at 500 ms gives 20, and 10 s at 300 ms gives 33. An updateMillSeconds of 0 throws
            // DivideByZeroException.
            int count = dwellSeconds * 1000 / updateMillSeconds;
            // Statistics are rebuilt only when the window size differs from the buffer's Count, so
            // calls with unchanged timing reuse the existing statistics.
            if (count != measureFuncSample.Count)
            {
                measureFuncStatistics = SampledData.CreateStatistics(measureFuncSample, count);
                measureFuncSample.Statistics = measureFuncStatistics;
            }

            // Runs on every call, whether or not the statistics were just rebuilt.
            this.MeasureFuncSample.Statistics.UpdateStatisticInfo(stability, targetDeviation);
        }

        public void AddMeasureSampleData(double measureValue)
        {
            measureFuncSample.Add(measureValue);
        }

        public void ClearMeasureSampleData()
        {
            measureFuncSample.Clear();
        }

        /// <summary>
        /// 判断信号是否稳定
        /// </summary>
        private bool _stabled;

        /// <summary>
        /// 信号是否稳定
        /// </summary>
        public bool Stabled
        {
            get
            {
                return _stabled;
            }
            set
            {
                // Acts only on a real change, so setting the same value again neither restarts the
                // timer nor raises the event again.
                if (_stabled != value)
                {
                    _stabled = value;
                    if (_stabled)
                    {
                        // The timer starts only on a change from not stable to stable. Going
                        // unstable keeps the old start value; StabledTimeText then returns empty.
                        stableStartTicks = DateTime.Now.Ticks;
                        if (SystemSettings.StableBeepEnable) SOLVIZA.Core.Sound.Prompt();
                    }
                    // Raised for both transitions, after _stabled has been updated, so handlers
                    // that read Stabled see the new value.
                    TriggerOnStabledStatusChanged(value);
                }
            }
        }

        /// <summary>
        /// 稳定计时器起始ticks
        /// </summary>
        private long stableStartTicks = 0;

        /// <summary>
        /// 稳定状态持续ticks
        /// </summary>
        public long StabledTicks
        {
            // Ticks are 100 ns units. Until the first stable transition, stableStartTicks is 0, so
            // this counts from the DateTime minimum.
            get { return DateTime.Now.Ticks - stableStartTicks; }
        }

        /// <summary>
        /// 稳态持续时间文本，例如   +hours:minutes:seconds；超过 100 小时后显示 +OL
        /// </summary>
        public string StabledTimeText
        {
            get
            {
                if (_stabled)
                {
                    // Despite the variable name, this holds ticks until the next division converts
                    // it to seconds.
                    long stableDurationSeconds = StabledTicks;
                    string plusSign = "+";
                    // There are 10,000,000 ticks in one second.
                    stableDurationSeconds = (int)(stableDurationSeconds / 10000000);
                    int hours = (int)(stableDurationSeconds / 3600); //1h=3600
                    // For example, 101 hours shows +OL, while exactly 100 hours is still formatted
                    // as a time.
                    if (hours > Max_Stabled_Hours)
                    {
                        return string.Format("+OL");
                    }
                    else
                    {
                        int minutes = (int)((stableDurationSeconds - 3600 * hours) / 60);
                        int seconds = (int)(stableDurationSeconds % 60);
                        // Minutes and seconds are zero-padded but hours are not. For example, 3725
                        // s gives hours 1, minutes 2 and seconds 5, which shows as "+1:02:05".
                        return string.Format("{3}{0}:{1}:{2}", hours.ToString(), (minutes < 10 ? "0" + minutes.ToString() : minutes.ToString()), (seconds < 10 ? "0" + seconds.ToString() : seconds.ToString()), plusSign);
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 通道类型
        /// </summary>
        public override SOLVIZA.Module.Base.ChannelType ChannelType
        {
            get
            {
                return SOLVIZA.Module.Base.ChannelType.CurrentClamp;
            }
        }

        /// <summary>
        /// CurrentClamp 通道显示内容
        /// </summary>
        public override string ItemText
        {
            get { return this.Name; }
        }

        /// <summary>
        /// 支持测量功能
        /// </summary>
        public override bool IsCanMeasure
        {
            get { return true; }
        }

        /// <summary>
        /// 支持源功能
        /// </summary>
        public override bool IsCanSource
        {
            get { return false; }
        }

        /// <summary>
        /// 支持归零功能
        /// </summary>
        public override bool ZeroEnable
        {
            get { return true; }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public override string UnitName
        {
            // While the channel is offline, "---" is shown instead of the unit name.
            get { return IsOnline ? Unit.Name : "---"; }
        }

        /// <summary>
        /// 量程广播文本
        /// </summary>
        public override string RangeText
        {
            get { return Range.RangeText; }
        }

        /// <summary>
        /// 量程广播文本(无单位)
        /// </summary>
        public override string RangeTextWithoutUnit
        {
            get { return Range.RangeTextWithoutUnit; }
        }

        /// <summary>
        /// 量程零点
        /// </summary>
        public override double LRV
        {
            get { return Range.LRV; }
        }

        /// <summary>
        /// 量程上限
        /// </summary>
        public override double URV
        {
            get { return Range.URV; }
        }

        /// <summary>
        /// 量程单位
        /// </summary>
        public override Unit Unit
        {
            get { return Range.Unit; }
        }

        /// <summary>
        /// 量程零点范围限制
        /// </summary>
        public override double LRVLimit
        {
            get { return Range.LrvLimit; }
        }

        /// <summary>
        /// 量程上限范围限制
        /// </summary>
        public override double URVLimit
        {
            get { return Range.UrvLimit; }
        }

        /// <summary>
        /// 有效分辨率
        /// </summary>
        public override int Digits
        {
            get { return Range.Digits; }
            set
            {
                // The call is ignored when offline or when the value is unchanged. Range.Digits
                // and Range.Decimals are read again after TRange.SetDigits, so FilterVar, TaredVar
                // and the event all get whatever the range holds at that point.
                if (IsOnline && (Range.Digits != value))
                {
                    TRange.SetDigits(Range, value);
                    TVar.SetDigits(FilterVar, Range.Digits, Range.Decimals);
                    TVar.SetDigits(TaredVar, Range.Digits, Range.Decimals);
                    TriggerOnResolutionChanged(Range.Digits, Range.Decimals);
                }
            }
        }

        /// <summary>
        /// 有效精度
        /// </summary>
        public override int Decimals
        {
            get { return Range.Decimals; }
        }
        #endregion

        public CurrentClampChannel(Guid id, string name, FunctionType funcType, Image normal, Image active)
            : base(id, name, funcType, normal, active)
        {
            // Range and InnerRange are two separate TRange instances built from identical
            // arguments in ElectricUnit.mA.
            Range = new TRange("", 4, 2, -25, 25, ElectricUnit.mA, "");
            InnerRange = new TRange("", 4, 2, -25, 25, ElectricUnit.mA, "");
        }

        #region 方法

        /// <summary>
        /// The base version ignores its arguments and returns false.
        /// </summary>
        public virtual bool SetProcessValues(params double[] processValues)
        {
            return false;
        }
        #endregion
    }
}
