/*
 * Edits pulse source settings on a form: amplitude, frequency, wave shape and trigger edge. The
 * constructor builds a new ESPulseConfig from the passed one's values, so edits reach callers only
 * through the ESPulseConfig property. Taps on amplitude and frequency open numeric boxes. The
 * shared frequencyDecimals field is recomputed from a frequency value before that frequency is
 * rounded or formatted. The wave combo appears only for ES2, and the edge options only for a
 * square wave.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Module.Base;
using XmasCE.IO.Log;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.ElectricS;
using XmasCE.Conversion;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Base.SettingForms
{
    public partial class ESPulseSettingForm : SOLVIZA.Windows.Forms.ucForm
    {
        /// <summary>
        /// Decimal count for frequency display and rounding, set only by UpdateFrequencyDecimals.
        /// </summary>
        int frequencyDecimals;
        private ESPulseConfig _ESPluseConfig;
        public ESPulseConfig ESPulseConfig
        {
            get { return _ESPluseConfig; }
        }

        public ESPulseSettingForm(ESPulseConfig config,bool isES2)
        {
            InitializeComponent();
            ucTitleBar.Title = StringsManager.GetString("Setup");
            _ESPluseConfig = new ESPulseConfig(config.FrequencyHz, config.AmplitudeV, config.Wave, config.IsRisingEdge);
            AmplitudeItem.TailText = TextConverter.Format(_ESPluseConfig.AmplitudeV, 3) + "V";
            // The decimals must be computed before the frequency text is formatted on the next
            // line.
            UpdateFrequencyDecimals(_ESPluseConfig.FrequencyHz);
            FrequencyItem.TailText = TextConverter.Format(_ESPluseConfig.FrequencyHz, frequencyDecimals) + "Hz";
            FrequencyItem.Tapped += new EventHandler(FrequencyItem_Tapped);
            AmplitudeItem.Tapped += new EventHandler(AmplitudeItem_Tapped);
            liWave.Visible = isES2;
            // Assumes the combo's option order (SquareWave, Sine) matches the enum's integer
            // values.
            liWave.SelectedIndex = (int)config.Wave;
            // The designer places this item at y=120, over the amplitude row. It moves below the
            // wave combo (270) for ES2, or takes the combo's slot otherwise.
            IsRisingEdgeOptionsItem.Location = isES2 ? new Point(0, 345) : new Point(0, 270);
            // Option 0 is RisingEdge and option 1 is FallingEdge, per the designer's option list.
            IsRisingEdgeOptionsItem.SelectedIndex = config.IsRisingEdge ? 0 : 1;
            IsRisingEdgeOptionsItem.Visible = config.Wave == ESWaveShape.SquareWave;
        }

        private void AmplitudeItem_Tapped(object sender, EventArgs e)
        {
            // Limits input to 1–15 V with 3 decimals.
            using (NewNumericBox newNBox = new NewNumericBox(1, 15, 3, "V"))
            {
                newNBox.Title = StringsManager.GetString("Amplitude");

                newNBox.Value = _ESPluseConfig.AmplitudeV;
                newNBox.Title = StringsManager.GetString("Amplitude");
                if (newNBox.ShowDialog() == DialogResult.OK)
                {
                    // Stored rounded to 3 decimals and narrowed to float. For example, 4.12345
                    // becomes 4.123.
                    _ESPluseConfig.AmplitudeV = (float)Math.Round(newNBox.Value, 3);
                    AmplitudeItem.TailText = TextConverter.Format(newNBox.Value, 3) + "V";
                }
            }
        }

        private void FrequencyItem_Tapped(object sender, EventArgs e)
        {
            UpdateFrequencyDecimals(_ESPluseConfig.FrequencyHz);
            // Accepts 0.01–50000 Hz with up to 7 digits shown in the box.
            using (NewNumericBox fNBox = new NewNumericBox(0.01, 50000, 7, "Hz"))
            {
                fNBox.Title = StringsManager.GetString("Applications_PowerQuality_Frequency");
                fNBox.Value = _ESPluseConfig.FrequencyHz;
                fNBox.Title = StringsManager.GetString("Applications_PowerQuality_Frequency");


                if (fNBox.ShowDialog() == DialogResult.OK)
                {
                    // Decimals follow the newly entered value's magnitude, so the stored rounding
                    // and the displayed text use the same precision.
                    UpdateFrequencyDecimals(fNBox.Value);
                    _ESPluseConfig.FrequencyHz = Math.Round(fNBox.Value, frequencyDecimals);
                    FrequencyItem.TailText = TextConverter.Format(fNBox.Value, frequencyDecimals, false) + "Hz";
                }
            }
        }

        public void UpdateFrequencyDecimals(double value)
        {
            int currentDecimals;
            // Only the returned count is kept; the out value is discarded.
            frequencyDecimals = ESFrequencyChannel.GetDynamicDecimals(value, ElectricUnit.Hz, out currentDecimals);
        }

        private void liWave_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            _ESPluseConfig.Wave = (ESWaveShape)liWave.SelectedIndex;
            // Choosing Sine only hides the edge option; IsRisingEdge keeps its last value.
            if (_ESPluseConfig.Wave == ESWaveShape.SquareWave)
            {
                IsRisingEdgeOptionsItem.Visible = true;
            }
            else
            {
                IsRisingEdgeOptionsItem.Visible = false;
            }
        }

        private void IsRisingEdgeOptionsItem_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Selection index 0 (RisingEdge) maps to true; any other index maps to false.
            _ESPluseConfig.IsRisingEdge = IsRisingEdgeOptionsItem.SelectedIndex == 0;
        }
    }
}
