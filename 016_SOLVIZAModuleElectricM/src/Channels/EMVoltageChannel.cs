using System;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Resources;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// Voltage input of the measure board, (-30~30)V (item 0).
    /// </summary>
    public class EMVoltageChannel : ElectricMChannel
    {
        public override string ItemText { get { return Name; } }

        public EMVoltageChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 1), "(-30~30)V", FunctionType.Voltage, 0,
            new TRange("V", 8, -30, 30, ElectricUnit.V, String.Empty, -30, 30, 8),
            new TRange("V", 8, -30, 30, ElectricUnit.V, String.Empty, -30, 30, 8),
            ImagesManager.Channel.Input, ImagesManager.Channel.Input_Active)
        {
            InnerRange = new TRange("V", 8, -30, 30, ElectricUnit.V, String.Empty, ChannelOverRangeLimitConfig.EM_V_LRV,
                ChannelOverRangeLimitConfig.EM_V_URV, 8);
            TaskName = StringsManager.GetString("Measure_Voltage");
        }

        /// <summary>
        /// The board measures the item from now on; the profile keeps the channel unless noSave.
        /// </summary>
        public override bool Load(bool noSave, ChannelConfig config)
        {
            bool withloop = false;
            if (OnGetLoopPowerEnabled != null) withloop = OnGetLoopPowerEnabled();
            if (ElectricityM.Commands.SetMeasureItem(ItemCode, false, withloop))
            {
                if (!noSave) EMChannelProfile.ChannelType = FunctionType.Voltage;
                return true;
            }
            return false;
        }
    }
}
