/*
 * Pressure-channel transfer form. It sits outside the LDEle_Channel hierarchy, so it declares its
 * own range text, PV, over-range and enable flags under its own protobuf field numbers 1 to 9. The
 * constructor chains to the LDBaseChannel copying, then fills PV, range text, pressure type and
 * the tare, filter and statistics flags from a PressureChannel.
 */
using SOLVIZA.Module.BaseChannels;
using ProtoBuf;
using System;
using XmasCE.Application.Core;

namespace SOLVIZA.RemoteLink
{
    ///<summary>
    ///压力校验类
    ///</summary>
    [ProtoContract]
    public class LDPressure_Channel : LDBaseChannel
    {
        private string rangeText;

        [ProtoMember(1)]
        public string RangeText
        {
            get { return this.rangeText; }
            set { this.rangeText = value; }
        }

        private LDValue pv;

        [ProtoMember(2)]
        public LDValue PV
        {
            get { return this.pv; }
            set { this.pv = value; }
        }

        private int isOverRange;

        /// <summary>
        /// 0 in range, 1 over range, 2 over range with the alarm flag set.
        /// </summary>
        [ProtoMember(3)]
        public int IsOverRange
        {
            get { return this.isOverRange; }
            set { this.isOverRange = value; }
        }

        private bool isStabled;

        [ProtoMember(4)]
        public bool IsStabled
        {
            get { return this.isStabled; }
            set { this.isStabled = value; }
        }

        private string pvUnitName;

        [ProtoMember(5, IsRequired = true)]
        public string PVUintName
        {
            get { return this.pvUnitName; }
            set { this.pvUnitName = value; }
        }

        private PressureType pType;

        [ProtoMember(6)]
        public PressureType PType
        {
            get
            {
                return pType;
            }

            set
            {
                pType = value;
            }
        }

        private bool tareEnable;

        [ProtoMember(7)]
        public bool TareEnable
        {
            get
            {
                return tareEnable;
            }

            set
            {
                tareEnable = value;
            }
        }

        private bool filterEnable;

        [ProtoMember(8)]
        public bool FilterEnable
        {
            get
            {
                return filterEnable;
            }

            set
            {
                filterEnable = value;
            }
        }

        private bool statisticsEnable;

        [ProtoMember(9)]
        public bool StatisticsEnable
        {
            get
            {
                return statisticsEnable;
            }
            set
            {
                statisticsEnable = value;
            }
        }


        public LDPressure_Channel()
            : base()
        {

        }

        /// <summary>
        /// ch.PV and its Unit must be non-null, because the PV copying runs before any guard.
        /// </summary>
        public LDPressure_Channel(PressureChannel ch)
            : base(ch)
        {
            this.PV = new LDValue();

            this.PV.Value = ch.PV.Value;
            this.PV.UnitId = ch.PV.Unit.Id;
            this.PV.Digits = ch.PV.Digits;
            this.PV.Value_Decimal = ch.PV.Decimals;

            this.IsStabled = ch.Stabled;
            // The range text and the unit name are joined directly, with no separator.
            this.RangeText = ch.RangeTextWithoutUnit + ch.UnitName;
            this.IsOverRange = ch.IsOverRange ? (ch.IsOverRangeAlarm ? 2 : 1) : 0;

            this.PType = ch.PType;

            this.PVUintName = ch.UnitName;

            // A negative unit id is replaced by 2000, so the receiver never gets a negative id.
            // PVUintName still carries the channel's own unit name.
            if (this.PV.UnitId < 0)
            {
                this.PV.UnitId = 2000;
            }

            // This line is outside the try block, so a null ChannelSettings or TareConfig throws
            // out of the constructor.
            this.TareEnable = ch.ChannelSettings.TareConfig.Enable;
            // FilterConfig is null-checked but DataStatisticsConfig is not. If
            // DataStatisticsConfig is null, the exception is logged and StatisticsEnable stays
            // false.
            try
            {
                this.FilterEnable = ch.ChannelSettings.FilterConfig == null ? false : ch.ChannelSettings.FilterConfig.Enable;
                this.StatisticsEnable = ch.ChannelSettings.DataStatisticsConfig.Enable;
            }
            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(typeof(LDEle_Channel), ex.StackTrace + ex.Message);
            }
        }
    }
}
