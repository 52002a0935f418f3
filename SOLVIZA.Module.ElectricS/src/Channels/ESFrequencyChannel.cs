/*
 * Drives a frequency output channel. The frequency is the target, and the amplitude, wave shape,
 * amplitude type and duty cycle form its config. The constructor loads these values from
 * ESChannelProfile. CurrentConfig packages the live fields into an ESFrequencyConfig, and
 * ProfileConfig packages the saved ones. SetConfig picks the item code for the config's wave and
 * starts output with it, restoring the old code if the start fails. OnConfigChanged copies a
 * config into the fields and, unless noSave is set, into the profile.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Resources;
using System;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Module.ElectricS.Channels
{
    /// <summary>
    /// Frequency output: the target is the frequency, the amplitude (Vpp) is the setting var (SV),
    /// the wave and the duty cycle come with the config. The first board has a square wave only
    /// (item 3); on the ES2 board the wave selects the item: square 3, triangle 9, sine 11, in the
    /// pairs of the pulse items (square 4, triangle 10).
    /// </summary>
    public class ESFrequencyChannel : ElectricSChannel
    {
        /// <summary>Digits a frequency is shown with, and its finest step, 0.01 Hz.</summary>
        const int FREQUENCY_DIGITS = 6;
        const double FREQUENCY_RESOLUTION_HZ = 0.01;

        public TVar AmplitudeVar { get; private set; }
        public ESWaveShape Wave { get; private set; }
        public ESWaveShapeAmplitudeType AmpType { get; private set; }
        public double DutyCycle { get; private set; }

        public override string ItemText { get { return Name; } }
        public override bool SVVisible { get { return true; } }
        public override string SVItemText { get { return SV.UnitName; } }
        public override bool TVVisible { get { return true; } }
        /// <summary>
        /// On the first board the TV slot shows the duty cycle. On the ES2 board it shows the wave,
        /// and the duty cycle moves to the FV slot, which is visible only there.
        /// </summary>
        public override string TVText { get { return isES2 ? Wave.ToString() : DutyCycleText; } }
        public override bool FVVisible { get { return isES2; } }
        public override string FVText { get { return DutyCycleText; } }

        string DutyCycleText
        {
            get
            {
                int decimals; double low, high;
                GetDutyCycleInfo(out decimals, out low, out high);
                return TextConverter.Format(DutyCycle, decimals) + "%";
            }
        }

        public override ChannelConfig CurrentConfig
        {
            // The other fields are live, but the unit comes from the profile, as the channel keeps
            // no unit field of its own.
            get { return new ESFrequencyConfig(FrequencyUnit, AmplitudeVar.Value, Wave, AmpType, DutyCycle); }
        }

        public override ChannelConfig ProfileConfig
        {
            get
            {
                return new ESFrequencyConfig(FrequencyUnit, ESChannelProfile.FrequencyAmplitude, ESChannelProfile.FrequencyWaveShape,
                    ESChannelProfile.AmpType, ESChannelProfile.DutyCycle);
            }
        }

        ElectricUnit FrequencyUnit
        {
            // Falls back to Hz when the lookup gives null or a unit that is not an ElectricUnit.
            get { return (Units.GetUnitById(ESChannelProfile.FrequencyUnitID) as ElectricUnit) ?? ElectricUnit.Hz; }
        }

        public ESFrequencyChannel()
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, 22), "(0.01~50000)Hz", FunctionType.FrequencyOut, 3,
            new TRange("Hz", FREQUENCY_DIGITS, 0.01, 50000, ElectricUnit.Hz, "", 0.01, 50000, 7),
            ImagesManager.Channel.Output, ImagesManager.Channel.Output_Active)
        {
            InnerRange = new TRange("Hz", FREQUENCY_DIGITS, 0.01, 50000, ElectricUnit.Hz, "", 0.01, 50000, 7);
            SlopeSupport = false;
            ScaleSupport = false;

            AmplitudeVar = new TVar(ElectricUnit.V, 5, 3);
            TVar.SetValue(AmplitudeVar, ESChannelProfile.FrequencyAmplitude, ElectricUnit.V);
            SV = AmplitudeVar;
            Wave = ESChannelProfile.FrequencyWaveShape;
            AmpType = ESChannelProfile.AmpType;
            DutyCycle = ESChannelProfile.DutyCycle;
            TaskName = StringsManager.GetString("Frequency");
        }

        internal override void RefreshItemCode(bool isEs2)
        {
            base.RefreshItemCode(isEs2);
            // The first board always uses the square item 3, whatever wave the profile holds.
            ItemCode = ItemCodeOf(isEs2 ? Wave : ESWaveShape.Square);
        }

        static byte ItemCodeOf(ESWaveShape wave)
        {
            switch (wave)
            {
                case ESWaveShape.Triangle: return 9;
                case ESWaveShape.Sine: return 11;
                default: return 3;
            }
        }

        /// <summary>
        /// A changed config is sent with the current target; the profile keeps it.
        /// </summary>
        public override bool SetConfig(ChannelConfig config)
        {
            ESFrequencyConfig frequencyConfig = config as ESFrequencyConfig;
            if (frequencyConfig == null)
                return false;

            // Kept so that a failed start leaves the item code as it was. On the first board the
            // code is not changed at all.
            byte preItemCode = ItemCode;
            if (isES2)
                ItemCode = ItemCodeOf(frequencyConfig.Wave);
            if (StartOutput(TargetInDisplayUnit, frequencyConfig, false))
                return true;
            ItemCode = preItemCode;
            return false;
        }

        public override double CalculateOutputValue(double outputValueInDisplayUnit, ChannelConfig config, out double amptitude, out double frequency, out double dutyCycle)
        {
            ESFrequencyConfig frequencyConfig = config as ESFrequencyConfig;
            // A null or non-frequency config falls back to the live amplitude and duty cycle. The
            // frequency is the display value unchanged, so an input of 1000 gives frequency 1000
            // and returns 1000.
            amptitude = frequencyConfig != null ? frequencyConfig.AmplitudeV : AmplitudeVar.Value;
            dutyCycle = frequencyConfig != null ? frequencyConfig.DutyCycle : DutyCycle;
            frequency = outputValueInDisplayUnit;
            return outputValueInDisplayUnit;
        }

        protected override void OnConfigChanged(ChannelConfig newConfig, bool noSave)
        {
            // Other config types are ignored entirely, and the base handler is not called for
            // them.
            ESFrequencyConfig frequencyConfig = newConfig as ESFrequencyConfig;
            if (frequencyConfig != null)
            {
                TVar.SetValue(AmplitudeVar, frequencyConfig.AmplitudeV, ElectricUnit.V);
                Wave = frequencyConfig.Wave;
                AmpType = frequencyConfig.AmpType;
                DutyCycle = frequencyConfig.DutyCycle;
                // With noSave only the live fields change. The frequency unit is stored only in
                // the profile, so the unit of a noSave config is not applied.
                if (!noSave)
                {
                    ESChannelProfile.FrequencyAmplitude = frequencyConfig.AmplitudeV;
                    ESChannelProfile.FrequencyUnitID = frequencyConfig.FrequencyUnit.Id;
                    ESChannelProfile.FrequencyWaveShape = frequencyConfig.Wave;
                    ESChannelProfile.AmpType = frequencyConfig.AmpType;
                    ESChannelProfile.DutyCycle = frequencyConfig.DutyCycle;
                }
                base.OnConfigChanged(newConfig, noSave);
            }
        }

        /// <summary>
        /// The duty cycle is given in % with 2 decimals, from 0.01 to 99.99.
        /// </summary>
        public static void GetDutyCycleInfo(out int decimals, out double lowLimit, out double highLimit)
        {
            decimals = 2;
            lowLimit = 0.01;
            highLimit = 99.99;
        }

        /// <summary>
        /// The decimals a frequency is shown with: down to the 0.01 Hz step in the given unit, within
        /// six digits. lengthOfIntegralPart gets the digits before the point.
        /// </summary>
        public static int GetDynamicDecimals(double value, Unit unit, out int lengthOfIntegralPart)
        {
            double integral = Math.Floor(Math.Abs(value));
            // Values below 1, NaN and infinity count as one digit. Example: 1234.5 floors to 1234,
            // log10 gives 3.09, so 4 digits.
            lengthOfIntegralPart = integral < 1 || double.IsNaN(integral) || double.IsInfinity(integral) ? 1 : (int)Math.Floor(Math.Log10(integral)) + 1;

            double step;
            // This is the 0.01 Hz step in the target unit, such as 0.00001 in kHz. A null unit, a
            // failed conversion or a non-positive step keeps 0.01.
            if (unit == null || !ElectricUnit.Hz.Convert(FREQUENCY_RESOLUTION_HZ, unit, out step) || step <= 0)
                step = FREQUENCY_RESOLUTION_HZ;
            // The decimals needed to show the step: for 0.01, -log10 gives 2, so 2. The small
            // epsilon stops a rounding error such as 2.0000000001 from rounding up to 3.
            int finest = Math.Max(0, (int)Math.Ceiling(-Math.Log10(step) - 1e-9));
            // Capped so that the integral and decimal digits fit in six. Example: 1234.5 Hz gives
            // min(2, 6-4) = 2, 50000 Hz gives min(2, 1) = 1, and 50 in kHz gives min(5, 4) = 4.
            return Math.Max(0, Math.Min(finest, FREQUENCY_DIGITS - lengthOfIntegralPart));
        }
    }
}
