/*
 * Sets up the electrical module for millivolt measurement over -300 to 300 mV and lets the reading
 * be zeroed. Load sends the measure-item command with the loop-power state read from the host.
 * Unless told not to save, it also records the mV type in the persisted profile. Zero refuses to
 * send the zero command when the trimmed reading is too far from zero.
 */
using System;
using SOLVIZA.Module.Base;
using System.Text;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using SOLVIZA.Resources;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.ElectricM.Channels
{
    public class EMMilliVoltageChannel : ElectricMChannel
    {
        #region Properties
        public override bool ZeroEnable
        {
            get
            {
                return true;
            }
        }
        public override string ItemText
        {
            get
            {
                // With a transfer function set, the item text shows the scaled output range with
                // the configured output decimals; otherwise it falls back to the channel name.
                if (_tXferFunction != null)
                {
                    return TextConverter.FormatRange
                            ((float)ChannelSettings.ScaleConfig.OutputLrv, (float)ChannelSettings.ScaleConfig.OutputUrv
                             , ChannelSettings.ScaleConfig.OutputDecimals);
                }
                else
                {
                    return Name;
                }
            }
        }

        #endregion

        public EMMilliVoltageChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 2), "(-300~300)mV", FunctionType.mV, 1,
            new TRange("mV", 8, -300, 300, ElectricUnit.mV, String.Empty, -310, 310, 8),
            new TRange("mV", 8, -300, 300, ElectricUnit.mV, String.Empty, -310, 310, 8),
                ImagesManager.Channel.mVIn, ImagesManager.Channel.mVIn_Active)
        {
            // The inner range keeps -300 to 300 but takes its over-range limits from the shared
            // limit configuration, rather than the fixed -310 and 310 passed to the base.
            InnerRange = new TRange("mV", 8, -300, 300, ElectricUnit.mV, String.Empty, ChannelOverRangeLimitConfig.EM_mV_LRV
                    , ChannelOverRangeLimitConfig.EM_mV_URV, 8);
            TaskName = StringsManager.GetString("Measure_Millivolt");
            Digits = 8;
            // Decimals come from the channel settings, which this cast expects to be
            // electrical-module settings.
            Decimals = (ChannelSettings as ElectricMChannelSettings).Decimals;
        }

        public override bool Load(bool noSave, ChannelConfig config)
        {
            bool withloop = false;
            // Loop power stays off when no provider delegate is attached. The config argument is
            // not used, and the second flag is always false here, whereas the pulse channel puts
            // its edge there.
            if (OnGetLoopPowerEnabled != null) withloop = OnGetLoopPowerEnabled();
            if (ElectricityM.Commands.SetMeasureItem(ItemCode, false, withloop))
            {
                // With noSave true the device is switched without changing the stored channel
                // type; a failed command leaves the profile untouched.
                if (!noSave) EMChannelProfile.ChannelType = FunctionType.mV;
                return true;
            }
            else return false;
        }
        public override bool Zero()
        {
            // Zeroing is refused without sending any command when the trimmed reading exceeds 6 in
            // magnitude: 5.5 proceeds, while -6.2 returns false.
            if (Math.Abs(SensorTrimmedVar.Value) > 6)
            {
                return false;
            }
            return ElectricityM.Commands.Zero(false);
        }
        public override bool CancelZero()
        {
            // Cancelling uses the same device command with the flag set to true.
            return ElectricityM.Commands.Zero(true);
        }
    }
}
