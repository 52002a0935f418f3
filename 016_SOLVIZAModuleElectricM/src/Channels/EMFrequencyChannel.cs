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
    /// Frequency input of the measure board, (0.01~50000)Hz (item 3).
    /// </summary>
    public class EMFrequencyChannel : ElectricMChannel
    {
        public override string ItemText { get { return Name; } }

        public EMFrequencyChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 6), "(0.01~50000)Hz", FunctionType.Frequency, 3,
            new TRange("Hz", 8, 0.01, 50000, ElectricUnit.Hz, String.Empty, 0.01, 50000, 8),
            new TRange("Hz", 8, 0.01, 50000, ElectricUnit.Hz, String.Empty, 0.01, 50000, 8),
            ImagesManager.Channel.Input, ImagesManager.Channel.Input_Active)
        {
            InnerRange = new TRange("Hz", 8, 0.01, 50000, ElectricUnit.Hz, String.Empty, ChannelOverRangeLimitConfig.EM_Hz_LRV,
                ChannelOverRangeLimitConfig.EM_Hz_URV, 8);
            TaskName = StringsManager.GetString("Frequency");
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
                if (!noSave) EMChannelProfile.ChannelType = FunctionType.Frequency;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The duty cycle (%) the board measured with the frequency.
        /// </summary>
        public double DutyCycle { get; private set; }

        /// <summary>
        /// The third value of a reading is the duty cycle.
        /// </summary>
        public override bool SetProcessValues(params double[] processValues)
        {
            if (processValues.Length > 2)
                DutyCycle = processValues[2];
            return base.SetProcessValues(processValues);
        }
    }
}
