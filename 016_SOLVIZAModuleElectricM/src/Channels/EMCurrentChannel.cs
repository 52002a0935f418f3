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
    /// Current input of the measure board, (-30~30)mA (item 2).
    /// </summary>
    public class EMCurrentChannel : ElectricMChannel
    {
        public override string ItemText { get { return Name; } }

        public EMCurrentChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 3), "(-30~30)mA", FunctionType.Current, 2,
            new TRange("mA", 8, -30, 30, ElectricUnit.mA, String.Empty, -30, 30, 8),
            new TRange("mA", 8, -30, 30, ElectricUnit.mA, String.Empty, -30, 30, 8),
            ImagesManager.Channel.Input, ImagesManager.Channel.Input_Active)
        {
            InnerRange = new TRange("mA", 8, -30, 30, ElectricUnit.mA, String.Empty, ChannelOverRangeLimitConfig.EM_mA_LRV,
                ChannelOverRangeLimitConfig.EM_mA_URV, 8);
            TaskName = StringsManager.GetString("Measure_Current");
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
                if (!noSave) EMChannelProfile.ChannelType = FunctionType.Current;
                return true;
            }
            return false;
        }
    }
}
