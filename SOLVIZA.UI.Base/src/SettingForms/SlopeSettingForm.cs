/*
 * A settings screen that edits a copy of a slope configuration: a lower and upper range, rise and
 * fall times, lower and upper dwell times, and a repeat count. The constructor adapts the incoming
 * config to the input range, copies it, and converts its bounds from the config's unit into the
 * input range's unit for display. Tapping a list item opens a numeric dialog. On OK, the handler
 * writes the value into Config and refreshes that item's text. Range values are held in the
 * display unit and converted back before being stored, so callers read finished settings from
 * Config.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricS.Channels;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Base.SettingForms
{
    public class SlopeSettingForm : ucForm
    {
        /// <summary>
        /// The setter stores a newly constructed TRange built from the given value rather than
        /// keeping the caller's instance.
        /// </summary>
        public TRange InputRange
        {
            get
            {
                return inputRange;
            }
            set
            {
                inputRange = new TRange(value);
            }
        }
        public SlopeConfig Config
        {
            get;
            set;
        }

        /// <summary>
        /// config is adapted against inputRange through ref before anything is copied, so Config
        /// and the displayed bounds both start from the adapted values.
        /// </summary>
        public SlopeSettingForm(SlopeConfig config, TRange inputRange, bool isFrequencyChannel)
        {
            InitializeComponent();

            //Init Range item.
            SlopeConfig.CheckAndAdapt(ref config, inputRange);

            // All edits go to this separate SlopeConfig instance, which callers read back after
            // the dialog closes.
            Config = new SlopeConfig(config);
            InputRange = inputRange;
            _isFrequencyChannel = isFrequencyChannel;
            _SourceUnit = Units.GetUnitById(Config.UnitID);
            _ShowUnit = InputRange.Unit;
            // _LRV and _URV hold the bounds in the input range's unit, while Config keeps them in
            // its own UnitID unit.
            _LRV = Units.Convert(Config.Lower, _SourceUnit, _ShowUnit);
            _URV = Units.Convert(Config.Upper, _SourceUnit, _ShowUnit);
            // This must run before the range text is formatted below, because it sets the decimal
            // counts that the formatting uses.
            UpdateDecimals();
            RangeItem.TailText = string.Format("({0}~{1}){2}", TextConverter.Format(_LRV, _LRVDisplayDecimals, false), TextConverter.Format(_URV, _URVDisplayDecimals, false), inputRange.UnitName);
            RiseTimeLI.TailText = Config.RiseTime.ToString() + "s";
            FallTimeLI.TailText = Config.FallTime.ToString() + "s";
            UpperDwellTimeLI.TailText = Config.UpperDwellTime.ToString() + "s";
            LowDwellTimeLI.TailText = Config.LowerDwellTime.ToString() + "s";
            RepeatsLI.TailText = Config.CycleTime.ToString();
        }

        /// <summary>
        /// Releases the designer container when disposing, then lets the base form finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the seven controls and wires each list item's Tapped handler. The tail
        /// texts set here are placeholders that the constructor overwrites.
        /// </summary>
        private void InitializeComponent()
        {
            this.RangeItem = new ucListItem();
            this.ucTitleBar = new ucTitleBar();
            this.RiseTimeLI = new ucListItem();
            this.FallTimeLI = new ucListItem();
            this.LowDwellTimeLI = new ucListItem();
            this.UpperDwellTimeLI = new ucListItem();
            this.RepeatsLI = new ucListItem();
            this.SuspendLayout();
            // 
            // RangeItem
            // 
            this.RangeItem.LocalizableHeadTextKeyword = "Model_Range";
            this.RangeItem.Location = new Point(5, 125);
            this.RangeItem.Name = "RangeItem";
            this.RangeItem.Size = new Size(470, 70);
            this.RangeItem.TabIndex = 2;
            this.RangeItem.TailText = "(-200-850)℃";
            this.RangeItem.Tapped += new EventHandler(this.RangeItem_Tapped);
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.LocalizableTitleKeyword = "Slope_Settings";
            this.ucTitleBar.Location = new Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = TitleBarStyle.BackOk;
            this.ucTitleBar.TabIndex = 3;
            this.ucTitleBar.Title = "Slope_Settings";
            // 
            // RiseTimeLI
            // 
            this.RiseTimeLI.LocalizableHeadTextKeyword = "Slope_RiseTime";
            this.RiseTimeLI.Location = new Point(5, 200);
            this.RiseTimeLI.Name = "RiseTimeLI";
            this.RiseTimeLI.Size = new Size(470, 70);
            this.RiseTimeLI.TabIndex = 4;
            this.RiseTimeLI.TailText = "10s";
            this.RiseTimeLI.Tapped += new EventHandler(this.RiseTimeLI_Tapped);
            // 
            // FallTimeLI
            // 
            this.FallTimeLI.LocalizableHeadTextKeyword = "Slope_FallTime";
            this.FallTimeLI.Location = new Point(5, 275);
            this.FallTimeLI.Name = "FallTimeLI";
            this.FallTimeLI.Size = new Size(470, 70);
            this.FallTimeLI.TabIndex = 5;
            this.FallTimeLI.TailText = "10s";
            this.FallTimeLI.Tapped += new EventHandler(this.FallTimeLI_Tapped);
            // 
            // LowDwellTimeLI
            // 
            this.LowDwellTimeLI.LocalizableHeadTextKeyword = "Slope_DwellTime_Lower";
            this.LowDwellTimeLI.Location = new Point(5, 350);
            this.LowDwellTimeLI.Name = "LowDwellTimeLI";
            this.LowDwellTimeLI.Size = new Size(470, 70);
            this.LowDwellTimeLI.TabIndex = 6;
            this.LowDwellTimeLI.TailText = "1s";
            this.LowDwellTimeLI.Tapped += new EventHandler(this.LowDwellTimeLI_Tapped);
            // 
            // UpperDwellTimeLI
            // 
            this.UpperDwellTimeLI.LocalizableHeadTextKeyword = "Slope_DwellTime_Upper";
            this.UpperDwellTimeLI.Location = new Point(5, 425);
            this.UpperDwellTimeLI.Name = "UpperDwellTimeLI";
            this.UpperDwellTimeLI.Size = new Size(470, 70);
            this.UpperDwellTimeLI.TabIndex = 7;
            this.UpperDwellTimeLI.TailText = "1s";
            this.UpperDwellTimeLI.Tapped += new EventHandler(this.UpperDwellTimeLI_Tapped);
            // 
            // RepeatsLI
            // 
            this.RepeatsLI.LocalizableHeadTextKeyword = "Slope_Repeats";
            this.RepeatsLI.Location = new Point(5, 500);
            this.RepeatsLI.Name = "RepeatsLI";
            this.RepeatsLI.Size = new Size(470, 70);
            this.RepeatsLI.TabIndex = 8;
            this.RepeatsLI.TailText = "0";
            this.RepeatsLI.Tapped += new EventHandler(this.RepeatsLI_Tapped);
            // 
            // SlopeSettingForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.RepeatsLI);
            this.Controls.Add(this.UpperDwellTimeLI);
            this.Controls.Add(this.LowDwellTimeLI);
            this.Controls.Add(this.FallTimeLI);
            this.Controls.Add(this.RiseTimeLI);
            this.Controls.Add(this.ucTitleBar);
            this.Controls.Add(this.RangeItem);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SlopeSettingForm";
            this.Text = "SlopeSettingForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Frequency channels pass the dialog pre-formatted bound strings with per-value decimals.
        /// Other channels pass one fixed decimal count. In both cases, input is limited to
        /// InputRange.LRV through InputRange.URV in the display unit.
        /// </summary>
        private void RangeItem_Tapped(object sender, EventArgs e)
        {
            if (_isFrequencyChannel)
            {
                using (var settingForm = new NewNumericRangeBox(StringsManager.GetString("Model_Range"), _LRV, _URV,
                    TextConverter.Format(_LRV, _LRVDisplayDecimals, false),
                    TextConverter.Format(_URV, _URVDisplayDecimals, false),
                    InputRange.LRV, InputRange.URV, InputRange.Decimals,
                    InputRange.Decimals, false, InputRange.Unit, false, null))
                {
                    if (settingForm.ShowDialog() == DialogResult.OK)
                    {
                        _LRV = settingForm.Lower;
                        _URV = settingForm.Upper;
                        // For frequency channels, the decimal count depends on the new values, so
                        // it is recomputed before the text is rebuilt.
                        UpdateDecimals();
                        // The bounds are converted from the display unit back to the config's
                        // unit, so Config stays in the unit given by its UnitID.
                        Config.Lower = Units.Convert(_LRV, _ShowUnit, _SourceUnit);
                        Config.Upper = Units.Convert(_URV, _ShowUnit, _SourceUnit);
                        RangeItem.TailText = string.Format("({0}~{1}){2}", TextConverter.Format(_LRV, _LRVDisplayDecimals, false), TextConverter.Format(_URV, _URVDisplayDecimals, false), inputRange.UnitName);
                    }
                }
            }
            else
            {
                using (var settingForm = new NewNumericRangeBox(StringsManager.GetString("Model_Range"), _LRV, _URV, InputRange.Decimals,
                    InputRange.LRV, InputRange.URV, false, InputRange.Unit, false, null))
                {
                    if (settingForm.ShowDialog() == DialogResult.OK)
                    {
                        _LRV = settingForm.Lower;
                        _URV = settingForm.Upper;
                        UpdateDecimals();
                        Config.Lower = Units.Convert(_LRV, _ShowUnit, _SourceUnit);
                        Config.Upper = Units.Convert(_URV, _ShowUnit, _SourceUnit);
                        RangeItem.TailText = string.Format("({0}~{1}){2}", TextConverter.Format(_LRV, _LRVDisplayDecimals, false), TextConverter.Format(_URV, _URVDisplayDecimals, false), inputRange.UnitName);
                    }
                }
            }
        }

        /// <summary>
        /// Rise time accepts whole seconds from 1 to 999999. The dialog value is cast to uint when
        /// stored.
        /// </summary>
        private void RiseTimeLI_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox settingForm = new NewNumericBox(1, 999999, 0, "s"))
            {
                settingForm.Title = StringsManager.GetString("Slope_RiseTime");
                settingForm.Style = TextStyle.Value;
                settingForm.Value = Config.RiseTime;
                // The return value of ShowDialog is not used; the dialog's DialogResult property
                // is checked afterward instead. Cancel leaves Config unchanged.
                settingForm.ShowDialog();
                if (settingForm.DialogResult == DialogResult.OK)
                {
                    Config.RiseTime = (uint)settingForm.Value;
                    RiseTimeLI.TailText = Config.RiseTime.ToString() + "s";
                }
            }
        }

        /// <summary>
        /// Fall time uses the same 1 to 999999 second limits as rise time.
        /// </summary>
        private void FallTimeLI_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox settingForm = new NewNumericBox(1, 999999, 0, "s"))
            {
                settingForm.Title = StringsManager.GetString("Slope_FallTime");
                settingForm.Style = TextStyle.Value;
                settingForm.Value = Config.FallTime;
                settingForm.ShowDialog();
                if (settingForm.DialogResult == DialogResult.OK)
                {
                    Config.FallTime = (uint)settingForm.Value;
                    FallTimeLI.TailText = Config.FallTime.ToString() + "s";
                }
            }
        }

        /// <summary>
        /// Unlike rise and fall times, a dwell time may be 0, giving a range of 0 to 999999
        /// seconds.
        /// </summary>
        private void LowDwellTimeLI_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox settingForm = new NewNumericBox(0, 999999, 0, "s"))
            {
                settingForm.Title = StringsManager.GetString("Slope_DwellTime_Lower");
                settingForm.Style = TextStyle.Value;
                settingForm.Value = Config.LowerDwellTime;
                settingForm.ShowDialog();
                if (settingForm.DialogResult == DialogResult.OK)
                {
                    Config.LowerDwellTime = (uint)settingForm.Value;
                    LowDwellTimeLI.TailText = Config.LowerDwellTime.ToString() + "s";
                }
            }
        }

        /// <summary>
        /// Upper dwell time uses the same 0 to 999999 second range as lower dwell.
        /// </summary>
        private void UpperDwellTimeLI_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox settingForm = new NewNumericBox(0, 999999, 0, "s"))
            {
                settingForm.Title = StringsManager.GetString("Slope_DwellTime_Upper");
                settingForm.Style = TextStyle.Value;
                settingForm.Value = Config.UpperDwellTime;
                settingForm.ShowDialog();
                if (settingForm.DialogResult == DialogResult.OK)
                {
                    Config.UpperDwellTime = (uint)settingForm.Value;
                    UpperDwellTimeLI.TailText = Config.UpperDwellTime.ToString() + "s";
                }
            }
        }

        /// <summary>
        /// Repeats accepts 0 to 100 with no unit suffix. It is stored as int in CycleTime and shown
        /// without the "s" used by the time items.
        /// </summary>
        private void RepeatsLI_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox settingForm = new NewNumericBox(0, 100, 0, null))
            {
                settingForm.Title = StringsManager.GetString("Slope_Repeats");
                settingForm.Style = TextStyle.Value;
                settingForm.Value = Config.CycleTime;
                settingForm.ShowDialog();
                if (settingForm.DialogResult == DialogResult.OK)
                {
                    Config.CycleTime = (int)settingForm.Value;
                    RepeatsLI.TailText = Config.CycleTime.ToString();
                }
            }
        }

        /// <summary>
        /// Sets the decimal counts used to format the range text from the current _LRV, _URV and
        /// display unit.
        /// </summary>
        private void UpdateDecimals()
        {
            if (_isFrequencyChannel)
            {
                int lengthOfIntergralPart;
                // Each bound gets its own decimal count, so the two ends of the range may show
                // different precision. The integral-length output is not used.
                _LRVDisplayDecimals = ESFrequencyChannel.GetDynamicDecimals(_LRV, _ShowUnit, out lengthOfIntergralPart);
                _URVDisplayDecimals = ESFrequencyChannel.GetDynamicDecimals(_URV, _ShowUnit, out lengthOfIntergralPart);
            }
            else
            {
                // Non-frequency channels show both bounds with the input range's fixed decimal
                // count.
                _LRVDisplayDecimals = _URVDisplayDecimals = InputRange.Decimals;
            }
        }

        #region Private Members

        private IContainer components = null;
        private ucListItem RangeItem;
        private ucTitleBar ucTitleBar;
        private ucListItem RiseTimeLI;
        private ucListItem FallTimeLI;
        private ucListItem LowDwellTimeLI;
        private ucListItem UpperDwellTimeLI;
        private ucListItem RepeatsLI;

        /// <summary>
        /// Backing field for InputRange. The range handlers read its UnitName directly.
        /// </summary>
        private TRange inputRange;
        /// <summary>
        /// Unit of Config.Lower and Config.Upper, looked up from Config.UnitID.
        /// </summary>
        private Unit _SourceUnit;
        /// <summary>
        /// Unit the bounds are shown and edited in, taken from the input range.
        /// </summary>
        private Unit _ShowUnit;
        /// <summary>
        /// Lower bound in the display unit, kept in step with Config.Lower through conversion.
        /// </summary>
        private double _LRV;
        private double _URV;
        /// <summary>
        /// Decimal counts for formatting each bound, refreshed by UpdateDecimals.
        /// </summary>
        private int _LRVDisplayDecimals;
        private int _URVDisplayDecimals;
        /// <summary>
        /// Chooses the range dialog variant and how display decimals are computed.
        /// </summary>
        private bool _isFrequencyChannel;

        #endregion Private Members
    }
}
