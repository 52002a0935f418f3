/*
 * Process test settings for tests that run with a power supply, adding the supply type, the target
 * supply value and a loop power flag to the shared process settings. Like the other process
 * settings types, it makes a round trip with a data interface class. One constructor reads from
 * DITWithSupplyProcessTestSettings, and ConvertToDITProcessTestSettings builds one from this
 * object, so a new field needs handling on both sides and in the value constructor.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.Base.TestInfo
{
    public class TWithSupplyProcessTestSettings : TProcessTestSettings
    {
        private SupplyType _runningSupplyType;
        public SupplyType RunningSupplyType
        {
            get { return _runningSupplyType; }
            set { _runningSupplyType = value; }
        }
        /// <summary>
        /// <para>When the Running_Supply_Type is specified,</para>
        /// <para>this parameter specifies the target value of the power supply.</para>
        /// </summary>
        private Double _runningSupplyValue;
        public Double RunningSupplyValue
        {
            get { return _runningSupplyValue; }
            set { _runningSupplyValue = value; }
        }
        private Boolean _eSourceLoopPower;
        public Boolean ESourceLoopPower
        {
            get { return _eSourceLoopPower; }
            set { _eSourceLoopPower = value; }
        }
        /// <summary>
        /// supplyType, supplyValue and eSourceLoop map to RunningSupplyType, RunningSupplyValue and
        /// ESourceLoopPower. The shared settings and test points go to the base constructor first.
        /// </summary>
        public TWithSupplyProcessTestSettings(ushort repeats, Module.Common.Stroke processMode, ushort readingTimes, 
            ushort dwellTimeSeconds, ushort readingIntervalSeconds, List<TPoint> testPoints, 
            SupplyType supplyType, Double supplyValue, Boolean eSourceLoop)
            : base(repeats, processMode, readingTimes, dwellTimeSeconds, readingIntervalSeconds, testPoints)
        {
            RunningSupplyType = supplyType;
            RunningSupplyValue = supplyValue;
            ESourceLoopPower = eSourceLoop;
        }
        /// <summary>
        /// The base copies the shared settings from diSetting before the three supply fields are
        /// read here.
        /// </summary>
        public TWithSupplyProcessTestSettings(DITWithSupplyProcessTestSettings diSetting)
            : base(diSetting)
        {
            RunningSupplyType = diSetting.RunningSupplyType;
            RunningSupplyValue = diSetting.RunningSupplyValue;
            ESourceLoopPower = diSetting.ESourceLoopPower;
        }
        /// <summary>
        /// Overrides the base conversion, so the supply fields survive when the settings are
        /// converted through the base type.
        /// </summary>
        public override DITProcessTestSettings ConvertToDITProcessTestSettings()
        {
            return new DITWithSupplyProcessTestSettings(this);
        }
    }
}
