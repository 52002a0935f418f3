/*
 * Storage form of a process-test plan: repeat count, stroke mode, readings per point, dwell and
 * interval times, and the list of target points. It is serialized with protobuf-net, and three
 * subtypes are registered through ProtoInclude so they round-trip as their own types. The two
 * implicit operators convert between this class and TProcessTestSettings by calling virtual
 * conversion methods, so each subtype chooses its counterpart. A null input converts to null. The
 * time and count fields are ushort, which limits them to 0–65535.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using XmasCE.Application.Core;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    /// <summary>
    /// 测量过程数据接口参数。
    /// </summary>
    [ProtoContract]
    [ProtoInclude(601, typeof(SOLVIZA.Documenting.DataInterface.Base.TestInfo.DITTransmitterProcessTestSettings))]
    [ProtoInclude(600, typeof(DITDialGaugeProcessTestSettings))]
    [ProtoInclude(602, typeof(DITWithSupplyProcessTestSettings))]
    public class DITProcessTestSettings
    {
        #region 一般循环误差测试属性
        /// <summary>
        /// 检定时循环进行的次数，默认1次。
        /// </summary>
        private ushort _repeats = 1;
        /// <summary>
        /// 检定过程类型，默认正逆隔点测试。
        /// </summary>
        private DIStroke _processMode = DIStroke.NUpNDown;
        /// <summary>
        /// 重复读数次数，默认1次。
        /// </summary>
        private ushort _readingTimes = 1;
        /// <summary>
        /// 两次循环之间的待机时间。
        /// </summary>
        private ushort _dwellTimeSeconds;
        /// <summary>
        /// 两次读取之间的时间间隔。
        /// </summary>
        private ushort _readingIntervalSeconds;
        /// <summary>
        /// 检定的目标值集合。
        /// </summary>
        private List<DITPoint> _testPointList = new List<DITPoint>();
        #endregion

        /// <summary>
        /// 检定时循环进行的次数，默认1次。
        /// </summary>
        [ProtoMember(1)]
        public ushort Repeats
        {
            // Starts at 1 cycle; a value of 0 is stored as is.
            get { return _repeats; }
            set { _repeats = value; }
        }
        /// <summary>
        /// 检定过程类型，默认正逆隔点测试。
        /// </summary>
        [ProtoMember(2)]
        public DIStroke ProcessMode
        {
            get { return _processMode; }
            set { _processMode = value; }
        }

        /// <summary>
        /// 重复读数次数，默认1次。
        /// </summary>
        [ProtoMember(3)]
        public ushort ReadingTimes
        {
            get { return _readingTimes; }
            set { _readingTimes = value; }
        }

        /// <summary>
        /// 两次循环之间的待机时间。
        /// </summary>
        [ProtoMember(4)]
        public ushort DwellTimeSeconds
        {
            get { return _dwellTimeSeconds; }
            set { _dwellTimeSeconds = value; }
        }

        /// <summary>
        /// 两次读取之间的时间间隔。
        /// </summary>
        [ProtoMember(5)]
        public ushort ReadingIntervalSeconds
        {
            get { return _readingIntervalSeconds; }
            set { _readingIntervalSeconds = value; }
        }

        /// <summary>
        /// 检定的目标值集合。
        /// </summary>
        [ProtoMember(6, OverwriteList = true)]
        public List<DITPoint> TestPointList
        {
            // OverwriteList makes protobuf-net replace this list on deserialization instead of
            // appending to the empty list created by the field initializer. The setter accepts
            // null.
            get { return _testPointList; }
            set { _testPointList = value; }
        }

        #region 构造函数

        /// <summary>
        /// 构造函数默认构造过程测试对象。
        /// </summary>
        public DITProcessTestSettings()
        {
        }

        /// <summary>
        /// 构造函数，给属性赋初值。
        /// </summary>
        /// <param name="repeats">检定时循环进行的次数，默认1次。</param>
        /// <param name="processMode">检定过程类型，默认正逆隔点测试。</param>
        /// <param name="readingTimes">重复读数次数，默认1次。</param>
        /// <param name="dwellTimeSeconds">两次循环之间的待机时间。</param>
        /// <param name="readingIntervalSeconds">两次读取之间的时间间隔。</param>
        /// <param name="testPoints">检定的目标值集合。</param>
        public DITProcessTestSettings(ushort repeats, DIStroke processMode, ushort readingTimes, ushort dwellTimeSeconds, ushort readingIntervalSeconds, List<DITPoint> testPoints)
        {
            this.Repeats = repeats;
            this.ProcessMode = processMode;
            this.ReadingTimes = readingTimes;
            this.DwellTimeSeconds = dwellTimeSeconds;
            this.ReadingIntervalSeconds = readingIntervalSeconds;
            // Stores the caller's list reference itself rather than a copy, so later changes to
            // that list show up here; null is kept as null.
            this.TestPointList = testPoints;
        }

        /// <summary>
        /// 构造函数，初始化对象。用于从业务对象转为数据接口对象，存储到数据库使用。
        /// </summary>
        /// <param name="setting">测量过程的检定方案。</param>
        public DITProcessTestSettings(TProcessTestSettings setting)
        {
            // The setting argument is not null-checked, so reading its properties throws on null.
            this.Repeats = setting.Repeats;
            this.ProcessMode = setting.ProcessMode;
            this.ReadingTimes = setting.ReadingTimes;
            this.DwellTimeSeconds = setting.DwellTimeSeconds;
            this.ReadingIntervalSeconds = setting.ReadingIntervalSeconds;
            // The business points are turned into storage points by the static helper on
            // TProcessTestSettings.
            this.TestPointList = TProcessTestSettings.ConvertToDIPoints(setting.TestPointList);
        }

        /// <summary>
        /// 转换成业务对象，主要用于显示。
        /// </summary>
        /// <returns>业务对象。</returns>
        public virtual TProcessTestSettings ConvetToTProcessTestSettings()
        {
            // Base version returns a plain TProcessTestSettings; subtypes override it to build
            // their own business type.
            return new TProcessTestSettings(this);
        }
        /// <summary>
        /// 数据接口点集合转为检定点集合。
        /// </summary>
        /// <param name="diPoints">数据接口点样本。</param>
        /// <returns>检定点集合。</returns>
        public static List<TPoint> ConvertToPoints(List<DITPoint> diPoints)
        {
            // Returns a new empty list for null or empty input, so callers never get null back.
            if (diPoints == null || diPoints.Count == 0)
                return new List<TPoint>();

            // Capacity is preset to the input count, since each element adds exactly one entry.
            List<TPoint> points = new List<TPoint>(diPoints.Count);

            foreach (DITPoint point in diPoints)
            {
                // Each element is cast to TPoint in the original order.
                points.Add((TPoint)point);
            }
            return points;
        }

        /// <summary>
        /// 转换运算符。
        /// </summary>
        /// <param name="setting">业务对象。</param>
        /// <returns>数据接口对象。</returns>
        public static implicit operator DITProcessTestSettings(TProcessTestSettings setting)
        {
            // Dispatches through the business object's own method, so the resulting storage type
            // matches its concrete subtype.
            return setting == null ? null : setting.ConvertToDITProcessTestSettings();
        }

        /// <summary>
        /// 转换运算符。
        /// </summary>
        /// <param name="diSetting">数据接口对象。</param>
        /// <returns>业务对象。</returns>
        public static implicit operator TProcessTestSettings(DITProcessTestSettings diSetting)
        {
            // ConvetToTProcessTestSettings is virtual, so a dial-gauge settings object comes back
            // as its dial-gauge business type.
            return diSetting == null ? null : diSetting.ConvetToTProcessTestSettings();
        }
        #endregion

    }
}
