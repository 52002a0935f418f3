/*
 * Models a millivolt measuring channel spanning -150 to 150 mV that can be shown in V or in mV.
 * Readings arrive in mV: SetProcessValues converts each one into the range's current unit, and
 * CalculateOutputValue converts a display value back to mV. The display unit is carried as a
 * channel config. SetConfig passes an ESVUnitConfig through OnConfigChanged into SetUnit, which
 * updates both ranges and the filter, tared and scaled values. Unless the change was marked not to
 * be saved, SetUnit also stores the unit id in ESChannelProfile, and the constructor reloads the
 * unit from that stored id.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Resources;
using System.Collections.Generic;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricS.Channels
{
    public class ESMillVoltageChannel : ElectricSChannel
    {
        /// <summary>
        /// Shared by every instance. Its keys, V and mV, are the only units SetUnit will accept.
        /// </summary>
        private static Dictionary<Unit, bool> unitDic;

        /// <summary>
        /// True only while OnConfigChanged is calling SetUnit with noSave set, so a config applied
        /// without saving leaves the stored unit id alone.
        /// </summary>
        private bool skipUnitSave;

        static ESMillVoltageChannel()
        {
            unitDic = new Dictionary<Unit, bool>();
            unitDic.Add(ElectricUnit.V, true);
            unitDic.Add(ElectricUnit.mV, true);
        }

        public override Dictionary<Unit, bool> UnitOptions
        {
            get
            {
                return unitDic;
            }
        }

        public override string ItemText { get { return Range.RangeTextWithoutUnit + UnitName; } }

        public ESMillVoltageChannel()
            : base(new System.Guid(0, 100, 1, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0x00, 0x18),
                "(-150~150)mV",
                FunctionType.MV,
                5,
                new TRange("mV", 6, -150, 150, ElectricUnit.mV, "", -150, 150, 7),
                ImagesManager.Channel.VOut,
                ImagesManager.Channel.VOut_Active)
        {
            InnerRange = new TRange("mV", 6, -150, 150, ElectricUnit.mV, "", -150, 150, 7);

            TaskName = StringsManager.GetString("Measure_Voltage");
            // Applies the unit saved in the profile. If the stored id resolves to null or to mV,
            // the current unit, SetUnit returns false and the range stays in mV.
            SetUnit(Units.GetUnitById(ESChannelProfile.ES150mVUnitID));
        }

        public override ChannelConfig CurrentConfig { get { return new ESVUnitConfig(this.Unit); } }
        public override ChannelConfig ProfileConfig
        {
            get
            {
                return new ESVUnitConfig(Units.GetUnitById(ESChannelProfile.ES150mVUnitID));
            }
        }

        public override bool SetConfig(ChannelConfig config)
        {
            bool ret = false;

            if (config == CurrentConfig)
            {
                return true;
            }
            else
            {
                // Null and any config type other than ESVUnitConfig are refused with false, and
                // the channel is left unchanged.
                if (config != null && config is ESVUnitConfig)
                {
                    OnConfigChanged(config, false);
                    ret = true;

                }
            }

            return ret;
        }

        protected override void OnConfigChanged(ChannelConfig newConfig, bool noSave)
        {
            // noSave is passed to SetUnit through this field, since SetUnit takes only the unit.
            // The field is cleared before the base handler runs. newConfig must be an
            // ESVUnitConfig, or reading its Unit fails.
            skipUnitSave = noSave;
            SetUnit((newConfig as ESVUnitConfig).Unit);
            skipUnitSave = false;
            base.OnConfigChanged(newConfig, noSave);
        }

        public override bool SetUnit(Unit targetUnit)
        {
            if (targetUnit == null)
                return false;

            // Returns false when the target is already the range unit or is not V or mV, so the
            // unit-changed event fires only on a real change.
            if (Range.Unit != targetUnit)
            {
                if (unitDic.ContainsKey(targetUnit))
                {
                    // Converts from the channel's Unit before the ranges switch. For example, a
                    // Target of 100 in mV gives 0.1 in V.
                    TargetInDisplayUnit = Unit.Convert(Target, Unit, targetUnit);

                    TRange.SetUnit(Range, targetUnit);
                    TRange.SetUnit(InnerRange, targetUnit);

                    // V uses 7 digits and mV uses 6, on both the display range and the inner
                    // range.
                    TRange.SetDigits(Range, targetUnit == ElectricUnit.V ? 7 : 6);
                    TRange.SetDigits(InnerRange, targetUnit == ElectricUnit.V ? 7 : 6);

                    // These take their unit, digits and decimals from Range after it was updated
                    // above, so this step must come after the range changes.
                    TVar.SetUnit(FilterVar, Range.Unit, Range.Digits, Range.Decimals);
                    TVar.SetUnit(TaredVar, Range.Unit, Range.Digits, Range.Decimals);
                    TVar.SetUnit(ScaledVar, Range.Unit, Range.Digits, Range.Decimals);

                    if (!skipUnitSave)
                        ESChannelProfile.ES150mVUnitID = targetUnit.Id;

                    TriggerOnChannelUnitChanged(targetUnit);

                    return true;
                }
                return false;
            }
            return false;
        }

        public override double CalculateOutputValue(double outputValueInDisplayUnit, ChannelConfig config, out double amptitude, out double frequency, out double dutyCycle)
        {
            dutyCycle = frequency = amptitude = 0;

            // This channel produces no pulse, so amplitude, frequency and duty cycle are zeroed.
            // The value goes from the display unit to mV: for example, 0.05 V becomes 50 mV.
            return Unit.Convert(outputValueInDisplayUnit, Range.Unit, ElectricUnit.mV);
        }

        public override bool SetProcessValues(params double[] processValues)
        {
            // The device value is in mV. For example, 75 mV becomes 0.075 when the range is in V.
            var v = Unit.Convert(processValues[0], ElectricUnit.mV, Range.Unit);

            if (SensorRawVar != null) TVar.SetValue(SensorRawVar, v, Range.Unit);
            if (SensorTrimmedVar != null) TVar.SetValue(SensorTrimmedVar, v, Range.Unit);

            TVar.SetValue(FilterVar, v, Range.Unit);
            TVar.SetValue(TaredVar, v, Range.Unit);

            // Read once into a local. When a transfer function is present, the scaled value is its
            // nominal output in ScaledVar's own unit. Otherwise the unscaled reading is stored in
            // the range unit.
            TXferFunction xferFunc = TxferFunc;
            if (xferFunc != null)
            {
                v = xferFunc.GetNominalOutput(v);
                TVar.SetValue(ScaledVar, v, ScaledVar.Unit);
            }
            else TVar.SetValue(ScaledVar, v, Range.Unit);

            TriggerOnTaredVarChanged(TaredVar);
            TriggerOnProcessValueChanged();

            return true;
        }
    }
}
