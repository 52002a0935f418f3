/*
 * Storage form of the process-test settings for a dial gauge. It adds a readout format and a
 * tap-enable flag to the general settings, and both are serialized with protobuf-net. Its
 * ProtoMember tags 1 and 2 are scoped to this subtype, which the base contract registers as an
 * included type. One constructor copies a business settings object into this form, and
 * ConvetToTProcessTestSettings turns it back into a TDialGaugeProcessTestSettings.
 */
using System.Collections.Generic;
using ProtoBuf;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    /// <summary>
    /// 指针压力表过程测试设置数据接口类。
    /// </summary>
    [ProtoContract]
    public class DITDialGaugeProcessTestSettings : DITProcessTestSettings
    {
        #region 指针式表专有属性

        /// <summary>
        /// 读数格式类型。
        /// </summary>
        private ReadoutFormatType _readoutFormat = ReadoutFormatType.Value;

        /// <summary>
        /// 是否使用触点。
        /// </summary>
        private bool _tapEnable;

        #endregion

        /// <summary>
        /// 读数格式类型。
        /// </summary>
        [ProtoMember(1)]
        public ReadoutFormatType ReadoutFormat
        {
            // Defaults to ReadoutFormatType.Value when neither the data nor a constructor supplies
            // a format.
            get { return _readoutFormat; }
            set { _readoutFormat = value; }
        }

        /// <summary>
        /// 是否使用触点。
        /// </summary>
        [ProtoMember(2)]
        public bool TapEnable
        {
            get { return _tapEnable; }
            set { _tapEnable = value; }
        }

        #region 构造函数

        /// <summary>
        /// 构造函数默认构造指针压力表过程测试对象。
        /// </summary>
        public DITDialGaugeProcessTestSettings()
        {
        }

        /// <summary>
        /// 构造函数，给属性赋初值。
        /// </summary>
        /// <param name="repeats">检定时循环进行的次数，默认1次。</param>
        /// <param name="processMode">检定过程类型，默认正逆隔点测试。</param>
        /// <param name="readingTimes">重复读数次数，默认1次。</param>
        /// <param name="dwellTimeSeconds">两次循环之间的待机时间。</param>
        /// <param name="readoutFormat">读数格式类型。</param>
        /// <param name="tapEnable">是否使用触点。</param>
        /// <param name="readingIntervalSeconds">两次读取之间的时间间隔。</param>
        /// <param name="testPoints">检定的目标值集合。</param>
        public DITDialGaugeProcessTestSettings(ushort repeats, DIStroke processMode, ushort readingTimes,
                                              ushort dwellTimeSeconds, ReadoutFormatType readoutFormat, bool tapEnable, ushort readingIntervalSeconds,
                                              List<DITPoint> testPoints)
            : base(repeats, processMode, readingTimes, dwellTimeSeconds, readingIntervalSeconds, testPoints)
        {
            // The base constructor has already stored the shared cycle, timing and point values,
            // so only the two gauge-specific fields remain.
            this.ReadoutFormat = readoutFormat;
            this.TapEnable = tapEnable;
        }

        /// <summary>
        /// 构造函数，初始化对象。用于从业务对象转为数据接口对象，存储到数据库使用。
        /// </summary>
        /// <param name="settings">指针压力表的测量过程的检定方案。</param>
        public DITDialGaugeProcessTestSettings(TDialGaugeProcessTestSettings settings)
            : base(settings)
        {
            // The settings argument is not null-checked; a null argument already fails in the base
            // constructor.
            this.ReadoutFormat = settings.ReadoutFormat;
            this.TapEnable = settings.TapEnable;
        }

        /// <summary>
        /// 转换成业务对象，主要用于显示。
        /// </summary>
        /// <returns>业务对象。</returns>
        public override TProcessTestSettings ConvetToTProcessTestSettings()
        {
            // This override makes the base class's implicit conversion produce the dial-gauge
            // business type instead of a plain TProcessTestSettings.
            return new TDialGaugeProcessTestSettings(this);
        }
        #endregion
    }
}
