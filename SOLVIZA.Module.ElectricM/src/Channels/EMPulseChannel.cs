/*
 * Sets up the electrical module for pulse counting over 0 to 9999999, with the counting edge as
 * the channel's only setting. The edge is held in two places: IsRisingEdge on the instance,
 * reported by CurrentConfig, and the persisted static profile value, reported by ProfileConfig.
 * SetConfig accepts only pulse configs and hands them to Load. Load sends the edge to the device
 * and, only after the command succeeds, commits it to the instance and, unless noSave is set, to
 * the profile.
 */
using System;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.ElectricM.Channels
{
    public class EMPulseChannel : ElectricMChannel
    {
        #region Properties

        #region ChannelConfig
        public bool IsRisingEdge { get; private set; }
        public override ChannelConfig CurrentConfig
        {
            get
            {
                // A new config object is built on each read, so changing it does not change the
                // channel's edge.
                return new EMPulseConfig(IsRisingEdge);
            }
        }
        public override ChannelConfig ProfileConfig
        {
            get
            {
                return new EMPulseConfig(EMChannelProfile.IsRisingEdge);
            }
        }
        #endregion
        public override string ItemText
        {
            get
            {
                return Name;
            }
        }
        public override bool ZeroEnable
        {
            get
            {
                return true;
            }
        }
        #endregion

        public EMPulseChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 4), "(0~9999999)", FunctionType.Pulse, 5,
                new TRange(String.Empty, 7, 0, 9999999, Unit.Empty, String.Empty, 0, 9999999, 7),
                new TRange(String.Empty, 7, 0, 9999999, Unit.Empty, String.Empty, 0, 9999999, 7),
                ImagesManager.Channel.Ch_PlusIn, ImagesManager.Channel.Ch_PlusIn_Active)
        {
            // Statistics, filtering and scaling are turned off for this channel, and the edge
            // starts from the persisted profile value.
            StatisticSupport = FilterSupport = ScaleSupport = false;
            InnerRange = new TRange(String.Empty, 7, 0, 9999999, Unit.Empty, String.Empty, ChannelOverRangeLimitConfig.EM_Pulse_LRV
                        , ChannelOverRangeLimitConfig.EM_Pulse_URV, 7);
            IsRisingEdge = EMChannelProfile.IsRisingEdge;
            TaskName = StringsManager.GetString("Pulse");
        }

        public override bool SetConfig(ChannelConfig config)
        {
            // This override always persists; a caller that must leave the profile alone uses the
            // two-argument form with noSave true.
            return SetConfig(false, config);
        }
        public bool SetConfig(bool noSave, ChannelConfig config)
        {
            bool isok = false;
            EMPulseConfig newconfig = config as EMPulseConfig;
            // A config of any other type, or null, returns false without any device command.
            if (newconfig != null)
            {
                isok = Load(noSave, newconfig);
            }
            return isok;
        }

        public override bool Load(bool noSave, ChannelConfig config)
        {
            var newconfig = config as EMPulseConfig;
            // A null or non-pulse config re-sends the current edge; a pulse config supplies the
            // new one.
            bool pulse = newconfig == null ? IsRisingEdge : newconfig.IsRisingEdge;
            bool withloop = false;
            if (OnGetLoopPowerEnabled != null) withloop = OnGetLoopPowerEnabled();
            if (ElectricityM.Commands.SetMeasureItem(ItemCode, pulse, withloop))
            {
                // The instance edge changes only after the device accepts it, so a failed command
                // keeps the old edge.
                IsRisingEdge = pulse;
                if (!noSave)
                {
                    EMChannelProfile.ChannelType = FunctionType.Pulse;
                    EMChannelProfile.IsRisingEdge = IsRisingEdge;
                }
                // The change event fires only for an explicit pulse config, not for a reload with
                // the current edge.
                if (newconfig != null) TriggerOnChannelConfigChanged(config);
                return true;
            }
            else return false;
        }
        public override bool Zero()
        {
            // Unlike the millivolt channel, zeroing here sends the command without checking the
            // current reading.
            return ElectricityM.Commands.Zero(false);
        }
    }
}
