/*
 * A 0–25 mA current source channel with two modes. Common mode stops output and uses the full 0–25
 * mA range. Valve mode narrows the range to 3.8–21 mA and keeps the requested output inside it.
 * Output_mA_Value clamps every write to that valve window. A battery-status handler, attached or
 * detached by CheckStatus, tracks the reported battery current in batteryCurrentValue.
 */
using SOLVIZA.Core;
using SOLVIZA.Core.Power;
using SOLVIZA.Diagnosis;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Resources;
using System;
using XmasCE.Application;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Module.ElectricS.Channels
{
    public class ESCurrentChannel : ElectricSChannel
    {
        /// <summary>
        /// Upper end of the inner range and of the Common-mode range, in mA.
        /// </summary>
        private const double BATTERY_CURRENT_URV = 25;
        private const double BATTERY_CURRENT_LRV = 18;

        public override string ItemText
        {
            get
            {
                // When a transfer function is set, the list text is the scaled output range,
                // formatted with the configured decimals, plus the output unit name. Otherwise it
                // is just the channel name.
                if (_tXferFunction != null)
                    return TextConverter.FormatRange((float)ChannelSettings.ScaleConfig.OutputLrv,
                  (float)ChannelSettings.ScaleConfig.OutputUrv, ChannelSettings.ScaleConfig.OutputDecimals) + ChannelSettings.ScaleConfig.OutputUnitName;
                else
                    return Name;
            }
        }

        public double Output_mA_Value
        {
            get { return _output_mA_Value; }
            // Clamps into the valve window: 2 becomes 3.8, 22 becomes 21, and 12 is kept as is.
            set
            {
                if (value < 3.8)
                    _output_mA_Value = 3.8;
                else if (value > 21)
                    _output_mA_Value = 21.0;
                else
                    _output_mA_Value = value;
            }
        }

        private double _output_mA_Value = 3.8;

        private CurrentMode _Mode = CurrentMode.Common;

        /// <summary>
        /// The displayed range and the inner range both span 0–25 mA with 6 digits. Mode starts as
        /// Common, matching this range.
        /// </summary>
        public ESCurrentChannel() : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 20), "(0~25)mA",
             FunctionType.mAOutput, 1, new TRange("mA", 6, 0, 25, ElectricUnit.mA, "", 0, 25, 6), ImagesManager.Channel.mAOut, ImagesManager.Channel.mAOut_Active)
        {
            InnerRange = new TRange("mA", 6, 0, BATTERY_CURRENT_URV, ElectricUnit.mA, "", 0, BATTERY_CURRENT_URV, 6);
            TaskName = SOLVIZA.Resources.StringsManager.GetString("Measure_Current");
        }

        public CurrentMode Mode
        {
            get { return _Mode; }
            // Only a real change does anything. Each change, of any mode, ends by raising the
            // config-changed event with CurrentConfig.
            set
            {
                if (_Mode != value)
                {
                    _Mode = value;
                    switch (value)
                    {
                        case CurrentMode.Valve:
                            {
                                // If the present value lies outside 3.8–21, output restarts at the
                                // stored clamped Output_mA_Value. Otherwise that value is adopted
                                // as the output value, so switching into Valve does not jump the
                                // output.
                                if (PV.Value < 3.8 || PV.Value > 21)
                                    StartOutput(Output_mA_Value);
                                else
                                    Output_mA_Value = PV.Value;
                                Range = new TRange("mA", 6, 3.8, 21, ElectricUnit.mA, "", 3.8, 21, 6);
                            }
                            break;
                        case CurrentMode.Common:
                            // Stops output before widening the range back to 0–25 mA.
                            StopAllOutputs();
                            Range = new TRange("mA", 6, 0, BATTERY_CURRENT_URV, ElectricUnit.mA, "", 0, BATTERY_CURRENT_URV, 6);
                            break;
                        default:
                            break;
                    }
                    TriggerOnChannelConfigChanged(CurrentConfig);
                }
            }
        }
        private int batteryCurrentValue = 0;
        private bool offStatus = false;
        void CheckStatus(bool isCheck)
        {
            // Always detaches first, so calling this twice with true still leaves exactly one
            // subscription.
            PowerManager.OnBatteryStatusInfoChanged -= PowerManager_OnBatteryStatusInfoChanged;
            if (isCheck)
                PowerManager.OnBatteryStatusInfoChanged += PowerManager_OnBatteryStatusInfoChanged;
        }

        /// <summary>
        /// Stores the battery current. A sign change against the stored value replaces it: stored 5
        /// with reading -3 gives -3. With nothing stored yet (0), it stores the magnitude: reading
        /// -4 gives 4. Otherwise the stored value stays: stored 4 with reading 6 keeps 4.
        /// </summary>
        private void PowerManager_OnBatteryStatusInfoChanged(object sender, BatteryStatusInfo batInfo)
        {
            var current = batInfo.Current;

            if ((current > 0 && batteryCurrentValue < 0) || (current < 0 && batteryCurrentValue > 0))
                batteryCurrentValue = current;
            else
            {
                int tempCurrent = Math.Abs(batInfo.Current);
                if (batteryCurrentValue == 0)
                    batteryCurrentValue = tempCurrent;
            }

        }
    }
}
