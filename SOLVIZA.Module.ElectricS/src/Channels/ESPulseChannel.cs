/*
 * Models a pulse output channel whose amplitude in volts is shown as TV and whose frequency in
 * hertz is shown as SV. SetConfig reloads the hardware through Load only when amplitude,
 * frequency, wave or edge differ from the live state; otherwise it just writes the values into
 * ESChannelProfile. OnConfigChanged then refreshes the display vars and, unless noSave is set, the
 * profile. CurrentConfig is built from the live vars and ProfileConfig from the saved profile.
 * PauseOrContinuePulseOutput sends a state command and flips Paused only on success.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using System.Drawing;
using System;
using UnitUtil = XmasCE.Application.Core.Unit;

namespace SOLVIZA.Module.ElectricS.Channels
{
    public class ESPulseChannel : ElectricSChannel
    {
        public bool IsRisingEdge { get; private set; }

        private bool isStart = false;
        /// <summary>
        /// Last value received by SetProcessValues or accepted by InternalSetTargetValue.
        /// </summary>
        private double preValue = 0.0D;

        public override string ItemText
        {
            get
            {
                return this.Name;
            }
        }

        public override bool TVVisible
        {
            get { return true; }
        }

        public override string TVItemText
        {
            get { return TV.UnitName; }
        }

        public override bool SVVisible
        {
            get { return true; }
        }

        public override string SVItemText
        {
            get { return SV.UnitName; }
        }

        public TVar AmplitudeVar { get; private set; }

        public TVar FrequencyVar { get; private set; }

        public ESWaveShape Wave { get; private set; }

        public override ChannelConfig CurrentConfig
        {
            get
            {
                // Amplitude and frequency come from the live vars, but the edge is read from the
                // profile rather than from the IsRisingEdge property.
                ESPulseConfig config = new ESPulseConfig(FrequencyVar.Value, AmplitudeVar.Value,
                                                         Wave, ESChannelProfile.IsRisingEdge);
                return config;
            }
        }

        public override ChannelConfig ProfileConfig
        {
            get
            {
                ESPulseConfig config = new ESPulseConfig(ESChannelProfile.PulseFrequency, ESChannelProfile.PulseAmplitude, Wave, 
                    ESChannelProfile.IsRisingEdge);
                return config;
            }
        }

        public bool Paused { get; set; }

        /// <summary>
        /// The identity Guid carries FunctionType.Pulse in its last byte, and the channel range and
        /// inner range both span 0 to 9999999.
        /// </summary>
        public ESPulseChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, (byte)FunctionType.Pulse),
            "(0~9999999)", FunctionType.Pulse, 4,
            new TRange(string.Empty, 7, 0.0, 9999999, UnitUtil.Empty, string.Empty, 0.0, 9999999, 7),
            ImagesManager.Channel.Ch_PlusOut, ImagesManager.Channel.Ch_PlusOut_Active)
        {
            InnerRange = new TRange(string.Empty, 7, 0.0, 9999999, UnitUtil.Empty, string.Empty, 0.0, 9999999, 7);
            SlopeSupport = false;
            StepSupport = false;

            // Amplitude and frequency start from the saved profile values, so a new channel shows
            // the last stored pulse settings.
            AmplitudeVar = new TVar(ElectricUnit.V, 5, 3);
            TV = AmplitudeVar;
            TVar.SetValue(TV, ESChannelProfile.PulseAmplitude, ElectricUnit.V);
            FrequencyVar = new TVar(ElectricUnit.Hz, 6, 1);
            SV = FrequencyVar;
            TVar.SetValue(FrequencyVar, ESChannelProfile.PulseFrequency, ElectricUnit.Hz);

            TaskName = StringsManager.GetString("Pulse");
            ScaleSupport = false;
        }
        /// <summary>
        /// Set the config of the channel. The config must be a Pulse Config.
        /// </summary>
        public override bool SetConfig(ChannelConfig config)
        {
            bool result = false;
            ESPulseConfig pulseConfig = config as ESPulseConfig;
            if (pulseConfig != null)
            {
                // only when the param is different from current one, new value can be set to the chanel
                if (!TextConverter.IsEqual(AmplitudeVar.Value, Math.Round(pulseConfig.AmplitudeV, AmplitudeVar.Decimals))
                    || !TextConverter.IsEqual(FrequencyVar.Value, Math.Round(pulseConfig.FrequencyHz, FrequencyVar.Decimals))
                    || Wave != pulseConfig.Wave || IsRisingEdge != pulseConfig.IsRisingEdge)
                {
                    //for support ES2 
                    byte currentFunctionCode = ItemCode;
                    // The item code and edge are saved so a failed Load can restore them.
                    bool currentIsRisingEdge = IsRisingEdge;
                    // The item code is chosen by wave: Rectangle gives 0x04 and Triangle gives
                    // 0x0A, and any other wave keeps the current code.
                    if (isES2)
                    {
                        switch (pulseConfig.Wave)
                        {
                            case ESWaveShape.Rectangle:
                                ItemCode = 0x04;
                                break;
                            case ESWaveShape.Triangle:
                                ItemCode = 0x0A;
                                break;
                        }
                    }

                    // The requested edge is set before Load and rolled back if Load fails.
                    IsRisingEdge = pulseConfig.IsRisingEdge;
                    result = Load(SourceMode, false, pulseConfig);
                    if (!result)
                    {
                        ItemCode = currentFunctionCode;
                        IsRisingEdge = currentIsRisingEdge;
                    }
                    else
                    {
                        // Wave changes only after a successful load, so a failed load leaves the
                        // previous wave in place.
                        Wave = pulseConfig.Wave;
                    }
                }
                else
                {
                    // When nothing differs from the live state, no load is done; the values are
                    // only stored in the profile and the call reports success.
                    ESChannelProfile.PulseAmplitude = pulseConfig.AmplitudeV;
                    ESChannelProfile.PulseFrequency = pulseConfig.FrequencyHz;
                    ESChannelProfile.IsRisingEdge = pulseConfig.IsRisingEdge;
                    result = true;
                }
            }
            // Returns false when the config is not an ESPulseConfig.
            return result;
        }

        public override bool SetProcessValues(params double[] processValues)
        {
            // Only processValues[0] is used; an empty array throws IndexOutOfRangeException here.
            if (SensorRawVar != null) TVar.SetValue(SensorRawVar, processValues[0], Unit);
            if (SensorTrimmedVar != null) TVar.SetValue(SensorTrimmedVar, processValues[0], Unit);
            double target = processValues[0];
            preValue = target;
            TVar.SetValue(FilterVar, target, Unit);
            TVar.SetValue(TaredVar, target, Unit);
            // With a transfer function, the value is converted to its nominal output in
            // ScaledVar's unit; without one, the unconverted value is stored with InnerRange's
            // unit.
            TXferFunction txFunc = TxferFunc;
            if (txFunc != null)
            {
                target = txFunc.GetNominalOutput(target);
                TVar.SetValue(ScaledVar, target, ScaledVar.Unit);
            }
            else
                TVar.SetValue(ScaledVar, target, InnerRange.Unit);
            // Both events fire only after every var has been updated, so handlers see a consistent
            // state.
            TriggerOnTaredVarChanged(TaredVar);
            TriggerOnProcessValueChanged();
            return true;
        }

        protected override bool InternalSetTargetValue(double value, int delaySec, bool isRawValue, OnTargetArrivalChangedEventHandler targetDelayArrivedTick, ChannelConfig config, bool noSave)
        {
            // Only when the base call succeeds is the channel marked started, unpaused, and given
            // the new value; on failure this state is untouched.
            if (base.InternalSetTargetValue(value, delaySec, isRawValue, targetDelayArrivedTick,config,noSave))
            {
                isStart = true;
                Paused = false;
                preValue = value;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Calculate the output value of the channel in the channel display unit, according to the new setting values.
        /// </summary>
        /// <param name="outputValueInDisplayUnit">The original output value in display unit.</param>
        /// <param name="config">The optional new setting config.</param>
        /// <param name="amptitude">The new Amplitude value in V</param>
        /// <param name="frequency">The new Frequency value in Hz</param>
        /// <param name="dutyCycle">The new DutyCycle value in %</param>
        /// <returns>The new value in channel display unit</returns>
        public override double CalculateOutputValue(double outputValueInDisplayUnit, ChannelConfig config, out double amptitude, out double frequency, out double dutyCycle)
        {
            // Defaults come from the live vars and are overridden by a pulse config when one is
            // passed; duty cycle is always 0, and the display value is returned unchanged.
            amptitude = AmplitudeVar.Value;
            frequency = FrequencyVar.Value;
            dutyCycle = 0;
            ESPulseConfig pulseConfig = config as ESPulseConfig;
            if (pulseConfig != null)
            {
                amptitude = pulseConfig.AmplitudeV;
                frequency = pulseConfig.FrequencyHz;
            }
            return outputValueInDisplayUnit;
        }

        protected override void OnConfigChanged(ChannelConfig newConfig, bool noSave)
        {
            ESPulseConfig pulseConfig = newConfig as ESPulseConfig;
            if (pulseConfig != null)
            {
                int decimals;
                // Frequency digits and decimals are recomputed from the new frequency before the
                // value is set, so the display precision follows the magnitude.
                int digits = ESFrequencyChannel.GetDynamicDecimals(pulseConfig.FrequencyHz, ElectricUnit.Hz, out decimals);
                TVar.SetDigits(FrequencyVar, decimals, digits);
                TVar.SetValue(AmplitudeVar, pulseConfig.AmplitudeV, ElectricUnit.V);
                TVar.SetValue(FrequencyVar, pulseConfig.FrequencyHz, ElectricUnit.Hz);
                // With noSave, only the display vars change and the profile keeps its stored
                // values.
                if (!noSave)
                {
                    ESChannelProfile.PulseAmplitude = pulseConfig.AmplitudeV;
                    ESChannelProfile.PulseFrequency = pulseConfig.FrequencyHz;
                    ESChannelProfile.PulseWareShape = pulseConfig.Wave;
                    ESChannelProfile.IsRisingEdge = pulseConfig.IsRisingEdge;
                }

                Wave = pulseConfig.Wave;
                // The base handler runs only for pulse configs; any other config type is ignored
                // entirely.
                base.OnConfigChanged(newConfig, noSave);
            }
        }

        public bool PauseOrContinuePulseOutput()
        {
            // The state byte is 0x01 while Paused is true and 0 otherwise; Paused flips only when
            // the command reports success, so a failed send leaves it unchanged.
            if (ElectricityS.Commands.SetPulseOutPutState((byte)(Paused ? 0x01 : 0)))
            {
                Paused = !Paused;
                return true;
            }
            return false;
        }
    }
}
