/*
 * Builds the protobuf-net transfer form of an electrical channel by copying values out of a live
 * module channel when it is constructed. The BaseChannel constructor does the shared copying. The
 * measure and source constructors chain into it and then only set IsSource. Sensor, frequency and
 * pulse subtypes extend this class and are registered through ProtoInclude, so deserializing as
 * this type yields the concrete subtype. The parameterless constructor leaves every field at its
 * default.
 */
using SOLVIZA.RemoteLink;
using ProtoBuf;
using System;

namespace SOLVIZA.RemoteLink
{
    /// <summary>
    /// Subtype tags 6 and 11 to 13 share one number space with this class's own members 1 to 5 and
    /// 7 to 10, so a new member or subtype needs a number not used in either list.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(6, typeof(LDSensor_Channel))]
    [ProtoInclude(11, typeof(LDHzMeasure_Channel))]
    [ProtoInclude(12, typeof(LDHzOutput_Channel))]
    [ProtoInclude(13, typeof(LDPulseOutput_Channel))]
    public class LDEle_Channel : LDBaseChannel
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
        /// A three-state code rather than a flag: 0 in range, 1 over range, 2 over range with the
        /// alarm flag set.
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


        private bool isSource;

        /// <summary>
        /// IsRequired makes protobuf-net write the value even when it is false, so a measure
        /// channel is sent explicitly as not a source.
        /// </summary>
        [ProtoMember(5, IsRequired = true)]
        public bool IsSource
        {
            get { return this.isSource; }
            set { this.isSource = value; }
        }

        private bool scaleEnable;

        [ProtoMember(7)]
        public bool ScaleEnable
        {
            get
            {
                return scaleEnable;
            }
            set
            {
                scaleEnable = value;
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

        /// <summary>
        /// Filled only when scaling is enabled at construction, otherwise it stays null.
        /// </summary>
        private ScaleConfig scaleCfg;

        [ProtoMember(10)]
        public ScaleConfig ScaleCfg
        {
            get
            {
                return scaleCfg;
            }
            set
            {
                scaleCfg = value;
            }
        }

        public LDEle_Channel()
            : base()
        {

        }

        public LDEle_Channel(SOLVIZA.Module.BaseChannels.BaseChannel channel)
            : base(channel)
        {
            this.RangeText = channel.RangeText;
            this.PV = new LDValue();

            this.PV.Value = channel.PV.Value;
            this.PV.UnitId = channel.PV.Unit.Id;
            this.PV.Value_Decimal = channel.PV.Decimals;
            this.PV.Digits = channel.PV.Digits;

            // Example: over range with the alarm flag gives 2, over range without it gives 1, and
            // in range gives 0 whatever the alarm flag says.
            this.IsOverRange = channel.IsOverRange ? (channel.IsOverRangeAlarm ? 2 : 1) : 0;

            // Anything thrown while reading the settings is logged and swallowed, so settings not
            // yet assigned keep their defaults; the range and PV copying above is outside this
            // guard, and its exceptions propagate.
            try
            {
                // A missing config counts as disabled.
                this.FilterEnable = channel.ChannelSettings.FilterConfig == null ? false : channel.ChannelSettings.FilterConfig.Enable;
                this.ScaleEnable = channel.ChannelSettings.ScaleConfig == null ? false : channel.ChannelSettings.ScaleConfig.ScaleEnable;
                this.StatisticsEnable = channel.ChannelSettings.DataStatisticsConfig == null ? false : channel.ChannelSettings.DataStatisticsConfig.Enable;
                if (this.ScaleEnable)
                {
                    this.ScaleCfg = new ScaleConfig(channel.ChannelSettings.ScaleConfig, channel.FilterVar.Value, channel.FilterVar.UnitName);
                }
            }
            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(typeof(LDEle_Channel), ex.StackTrace + ex.Message);
            }
        }

        public LDEle_Channel(SOLVIZA.Module.ElectricM.Channels.ElectricMChannel channel)
            : this((SOLVIZA.Module.BaseChannels.BaseChannel)channel)
        {
            this.IsSource = false;
        }

        public LDEle_Channel(SOLVIZA.Module.ElectricS.Channels.ElectricSChannel channel)
            : this((SOLVIZA.Module.BaseChannels.BaseChannel)channel)
        {
            this.IsSource = true;
        }
    }
}
