/*
 * A bipolar -15 to 15 V output channel whose displayed unit can be V or mV. The selected unit is
 * kept in ESChannelProfile.ES15VUnitID. The constructor restores the saved unit. SetConfig and
 * OnConfigChanged apply an ESVUnitConfig by calling SetUnit. SetUnit rescales the ranges and
 * variables and, unless told not to save, stores the new unit id. Output values are converted from
 * the display unit to volts. Incoming process values are converted from volts to the display unit.
 */
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Functions;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using System.Collections.Generic;
using SOLVIZA.Module.ChannelConfigs;
using System;
namespace SOLVIZA.Module.ElectricS.Channels
{
    internal class ESHugeSpanVoltageChannel : ElectricSChannel
    {
        /// <summary>
        /// The only units SetUnit accepts, shared by every instance. UnitOptions exposes this same
        /// dictionary.
        /// </summary>
        static Dictionary<Unit, bool> unitDic = new Dictionary<Unit, bool> { { ElectricUnit.V, true }, { ElectricUnit.mV, true } };

        /// <summary>
        /// Set only while OnConfigChanged runs SetUnit with noSave, so that SetUnit skips the
        /// profile write.
        /// </summary>
        private bool skipUnitSave;

        public override Dictionary<XmasCE.Application.Core.Unit, bool> UnitOptions
        {
            get
            {
                return unitDic;
            }
        }

        public override string ItemText
        {
            get
            {
                return Range.RangeTextWithoutUnit + UnitName;
            }
        }

        public ESHugeSpanVoltageChannel() : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 26), "(-15~15)V",
             FunctionType.AHughSpanVoltageOutput, 7, new TRange("V", 6, -15, 15, ElectricUnit.V, "", -15, 15, 6), ImagesManager.Channel.VOut, ImagesManager.Channel.VOut_Active)
        {
            InnerRange = new TRange("V", 6, -15, 15, ElectricUnit.V, "", -15, 15, 6);
            TaskName = StringsManager.GetString("Measure_Voltage");

            // Restores the saved unit. With the default V, Range is already in V, so SetUnit
            // returns false and nothing changes. With mV saved, writing the id back leaves the
            // profile untouched, because the setter ignores equal values.
            SetUnit(Units.GetUnitById(ESChannelProfile.ES15VUnitID));
        }

        public override ChannelConfig CurrentConfig
        {
            get
            {
                return new ESVUnitConfig(Unit);
            }
        }

        public override ChannelConfig ProfileConfig
        {
            get
            {
                // Built from the saved id, so it can differ from CurrentConfig after a change
                // applied with noSave.
                return new ESVUnitConfig(Units.GetUnitById(ESChannelProfile.ES15VUnitID));
            }
        }

        public override bool SetConfig(ChannelConfig config)
        {
            bool result = false;

            if (config == this.CurrentConfig)
                return true;

            // Any ESVUnitConfig is applied and its unit saved. Other config types return false.
            if (config != null && config is ESVUnitConfig)
            {
                OnConfigChanged(config, false);
                result = true;
            }

            return result;
        }

        protected override void OnConfigChanged(ChannelConfig newConfig, bool noSave)
        {
            // The flag carries noSave into SetUnit, which has no parameter for it. It is cleared
            // again before the base handler runs.
            skipUnitSave = noSave;
            SetUnit((newConfig as ESVUnitConfig).Unit);
            skipUnitSave = false;
            base.OnConfigChanged(newConfig, noSave);
        }



        public override bool SetUnit(XmasCE.Application.Core.Unit targetUnit)
        {
            if (targetUnit != null)
            {
                // Returns false for a null unit, for the unit already in use, and for any unit not
                // in unitDic.
                if (this.Range.Unit != targetUnit)
                {
                    if (unitDic.ContainsKey(targetUnit))
                    {
                        // Converts the target before the ranges switch unit. For example, a target
                        // of 1.2 in V becomes 1200 when mV is chosen.
                        this.TargetInDisplayUnit = XmasCE.Application.Core.Unit.Convert(this.Target, this.Unit, targetUnit);
                        TRange.SetUnit(Range, targetUnit);
                        TRange.SetUnit(InnerRange, targetUnit);
                        // Each variable takes the new unit together with the range's digits and
                        // decimals, so the values display consistently.
                        TVar.SetUnit(FilterVar, Range.Unit, Range.Digits, Range.Decimals);
                        TVar.SetUnit(TaredVar, Range.Unit, Range.Digits, Range.Decimals);
                        TVar.SetUnit(ScaledVar, Range.Unit, Range.Digits, Range.Decimals);
                        if (!skipUnitSave)
                            ESChannelProfile.ES15VUnitID = targetUnit.Id;
                        TriggerOnChannelUnitChanged(targetUnit);

                        return true;
                    }
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the display value in volts, for example 500 in mV gives 0.5. No waveform applies
        /// here, so all three out values are zero.
        /// </summary>
        public override double CalculateOutputValue(double outputValueInDisplayUnit, ChannelConfig config,
             out double amptitude, out double frequency, out double dutyCycle)
        {
            dutyCycle = frequency = amptitude = 0;
            return XmasCE.Application.Core.Unit.Convert(outputValueInDisplayUnit, Range.Unit, ElectricUnit.V);
        }


        public override bool SetProcessValues(params double[] processValues)
        {
            // processValues[0] is taken in volts and shown in the range unit, for example 0.75 V
            // gives 750 in mV. The sensor variables are written only when present.
            double rawValue = XmasCE.Application.Core.Unit.Convert(processValues[0], ElectricUnit.V, this.Range.Unit);
            if (SensorRawVar != null)
                TVar.SetValue(SensorRawVar, rawValue, this.Range.Unit);
            if (SensorTrimmedVar != null)
                TVar.SetValue(SensorTrimmedVar, rawValue, this.Range.Unit);
            TVar.SetValue(this.FilterVar, rawValue, Range.Unit);
            TVar.SetValue(this.TaredVar, rawValue, Range.Unit);
            TXferFunction xfun = this.TxferFunc;
            // Only the scaled variable goes through the transfer function. It then keeps its own
            // unit, while the filtered and tared variables keep the unconverted value.
            if (xfun != null)
            {
                rawValue = xfun.GetNominalOutput(rawValue);
                TVar.SetValue(this.ScaledVar, rawValue, this.ScaledVar.Unit);
            }
            else
                TVar.SetValue(this.ScaledVar, rawValue, Range.Unit);

            // Listeners get the tared-variable event first and the process-value event second.
            TriggerOnTaredVarChanged(TaredVar);

            TriggerOnProcessValueChanged();
            return true;
        }
    }
}
