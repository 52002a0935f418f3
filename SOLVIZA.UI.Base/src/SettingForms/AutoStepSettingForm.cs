/*
 * Edits an automatic stepping configuration on a touch-style settings page: stroke, cycle count,
 * cycle interval, dwell and delay times, step mode with its mode-specific value, and the stepping
 * range. The constructor copies the incoming StepConfig, clamps and rounds its range into the
 * input range's unit and decimals, and fills each list row. Each tap handler then opens a numeric
 * dialog and writes the accepted value into Config and into the row's tail text. Config holds
 * range and step values in the config's own unit (_SourceUnit), but the page shows and edits them
 * in the input range's unit (_TargetUnit), so handlers convert in both directions. The step point
 * list is rebuilt whenever the range, mode, count, percent or step changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.Functions;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using TextConverter = XmasCE.Conversion.TextConverter;

namespace SOLVIZA.UI.Base.SettingForms
{
    /// <summary>
    /// Takes a StepConfig, the channel's input range and a frequency-channel flag. After
    /// CheckAndAdapt, the form's code writes only to Config and never back to the stepConfig
    /// argument.
    /// </summary>
    public class AutoStepSettingForm : SOLVIZA.Windows.Forms.ucForm
    {
        #region Constructor

        public AutoStepSettingForm(StepConfig stepConfig, TRange inputRange, bool isFrequencyChannel)
        {
            InitializeComponent();

            StepConfig.CheckAndAdapt(ref stepConfig, inputRange);
            InputRange = inputRange;
            Config = new StepConfig(stepConfig);
            // The option order set in InitializeComponent (round trip, one way; point, percent,
            // value, custom) is what makes these index casts, and the ones in the change handlers,
            // match the enum values.
            liStroke.SelectedIndex   = (int)Config.Stroke;
            liCycleCount.TailText    = Config.CycleTime.ToString();
            liCycleInterval.TailText = Config.CycleInterval + "s";
            liDwellTime.TailText     = Config.DwellTimeSeconds + "s";
            lclStepMode.SelectedIndex = (int)Config.StepMode;
            liDelaySeconds.TailText = Config.DelaySeconds + "s";
            // Custom mode hides the range row. The delay row is first placed under the range row
            // and then moved up in the CustomMode branch.
            liRange.Visible = Config.StepMode != StepMode.CustomMode;
            liDelaySeconds.Top = liRange.Bottom;
            _isFrequencyChannel = isFrequencyChannel;
            _SourceUnit = Units.GetUnitById(stepConfig.UnitID);
            _TargetUnit = inputRange.Unit;

            //将显示上下限转到子模块界面上的单位
            double upper = Unit.Convert(stepConfig.RangeLower, _SourceUnit, _TargetUnit);
            double lower = Unit.Convert(stepConfig.RangeUpper, _SourceUnit, _TargetUnit);

            //处理由于范围限制导致转换结果超出inputRange.LRV或inputRange.URV上下限的情况
            if (double.IsNaN(upper) || (inputRange.LRV <= inputRange.URV ? upper < inputRange.LRV : upper > inputRange.LRV))
            {
                upper = inputRange.LRV;
            }
            if (double.IsNaN(lower) || (inputRange.LRV <= inputRange.URV ? lower > inputRange.URV : lower < inputRange.URV))
            {
                lower = inputRange.URV;
            }
            // Both bounds are rounded to the input range's decimals before they become the shown
            // range and are written back into Config.
            upper = Math.Round(upper, InputRange.Decimals);
            lower = Math.Round(lower, inputRange.Decimals);

            FitDecimal(upper, lower);
            _ShowRange = new TNoLimitRange(inputRange.Digits, upper, lower, _TargetUnit, null);
            UpdateDecimals();

            // Writes the clamped, rounded range back in the config's unit so that Config matches
            // what liRange shows.
            Config.RangeLower = Unit.Convert(upper, _TargetUnit, _SourceUnit);
            Config.RangeUpper = Unit.Convert(lower, _TargetUnit, _SourceUnit);//更新子模块界面显示数据stepConfig

            liRange.TailText = string.Format("({0}~{1}){2}", TextConverter.Format(_ShowRange.LRV, _LRVDisplayDecimals, false),
                TextConverter.Format(_ShowRange.URV, _URVDisplayDecimals, false), _TargetUnit.Name);
            // Resets the step to the full span when its magnitude reaches the span or its sign
            // differs from the span's direction. Example: for range 0..100 with step -10, the test
            // compares -10*100 = -1000 with 100*10 = 1000, they differ, so the step becomes 100. A
            // step of 25 passes both tests and is kept.
            if (TextConverter.IsGreaterEqual(Math.Abs(Config.StepValue), Math.Abs(Config.RangeUpper - Config.RangeLower)) ||
                Config.StepValue * Math.Abs(Config.RangeUpper - Config.RangeLower) != (Config.RangeUpper - Config.RangeLower) * Math.Abs(Config.StepValue))
            {
                Config.StepValue = Config.RangeUpper - Config.RangeLower;
            }
            Config.StepPointList = Config.StepPointList; //保存修改界限和范围
            liStroke.TailTextColor = Color.White;
            lclStepMode.TailTextColor = Color.White;

            // Same per-mode labelling as lclStepMode_OnOptionsSelectedChanged. That handler also
            // clears TailAdditionalText and shows the percent without the int cast.
            switch (Config.StepMode)
            {
                case StepMode.PointsMode:
                    liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_PointsCount";
                    liAuxiliary.Text = StringsManager.GetString("AutoStep_PointsCount");
                    liAuxiliary.TailText = Config.PointsCount.ToString();
                    break;
                case StepMode.PercentMode:
                    liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_Size";
                    liAuxiliary.Text = StringsManager.GetString("AutoStep_Size");
                    liAuxiliary.TailText = ((int)Config.StepPercent).ToString();
                    break;
                case StepMode.ValueMode:
                    {
                        liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_Size";
                        liAuxiliary.Text = StringsManager.GetString("AutoStep_Size");
                        // A step is a difference, so the Celsius/Kelvin zero offset must not apply
                        // to it. Shifting by -273.15 before a C-to-K conversion cancels the
                        // +273.15 the conversion adds, so a 10 °C step shows as 10 K rather than
                        // 283.15 K.
                        double offset = 0;
                        if (_TargetUnit.Equals(TemperatureUnit.K) && _SourceUnit.Equals(TemperatureUnit.C))
                        {
                            offset = -273.15;
                        }
                        else if (_TargetUnit.Equals(TemperatureUnit.C) && _SourceUnit.Equals(TemperatureUnit.K))
                        {
                            offset = 273.15;
                        }

                        liAuxiliary.TailText = Math.Round(Units.Convert(Config.StepValue + offset, _SourceUnit, _TargetUnit), _ShowRange.Decimals).ToString();
                        break;
                    }
                case StepMode.CustomMode:
                    liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_PointsList";
                    liAuxiliary.Text = StringsManager.GetString("AutoStep_PointsList");
                    liAuxiliary.TailText = Config.PointsCount.ToString();
                    // With the range row hidden, the delay row moves up one 75-pixel row, from
                    // liRange.Bottom (645) to 570, which is the range row's own top.
                    liDelaySeconds.Top -= 75;
                    break;
                default:
                    break;
            }
        }

        #endregion

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Releases the designer container, if one exists, before the base form disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.liStroke = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liCycleCount = new SOLVIZA.Windows.Forms.ucListItem();
            this.liCycleInterval = new SOLVIZA.Windows.Forms.ucListItem();
            this.liDwellTime = new SOLVIZA.Windows.Forms.ucListItem();
            this.lclStepMode = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.liAuxiliary = new SOLVIZA.Windows.Forms.ucListItem();
            this.liRange = new SOLVIZA.Windows.Forms.ucListItem();
            this.liDelaySeconds = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            liStroke.Alignment = SOLVIZA.Windows.Forms.Alignment.Right;
            liStroke.HeadText = "AutoStep_Stroke";
            liStroke.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.Left;
            liStroke.HeadTextWidth = 240;
            liStroke.LocalizableHeadTextKeyword = "AutoStep_Stroke";
            liStroke.LocalizeableOptionsTextKeywords = (new string[] {
            "Stroke_RoundTrip",
            "Stroke_Oneway"});
            liStroke.Location = new System.Drawing.Point(0, 120);
            liStroke.Name = "liStroke";
            liStroke.OptionsTexts = (new string[] {
            "Stroke_RoundTrip",
            "Stroke_Oneway"});
            liStroke.Size = new System.Drawing.Size(480, 75);
            liStroke.TabIndex = 0;
            liStroke.Text = "AutoStep_Stroke";
            liStroke.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.liStroke_OnOptionsSelectedChanged);
            ucTitleBar.LocalizableTitleKeyword = "AutoStep_Settings";
            ucTitleBar.Location = new System.Drawing.Point(0, 50);
            ucTitleBar.Name = "ucTitleBar";
            ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.BackButton;
            ucTitleBar.TabIndex = 1;
            ucTitleBar.Title = "AutoStep_Settings";
            liCycleCount.LocalizableHeadTextKeyword = "AutoStep_CycleCount";
            liCycleCount.Location = new System.Drawing.Point(0, 195);
            liCycleCount.Name = "liCycleCount";
            liCycleCount.Size = new System.Drawing.Size(480, 75);
            liCycleCount.TabIndex = 2;
            liCycleCount.Text = "AutoStep_CycleCount";
            liCycleCount.TailText = "10";
            liCycleCount.Tapped += new System.EventHandler(this.liCycleCount_Tapped);
            liCycleInterval.LocalizableHeadTextKeyword = "AutoStep_CycleInterval";
            liCycleInterval.Location = new System.Drawing.Point(0, 270);
            liCycleInterval.Name = "liCycleInterval";
            liCycleInterval.Size = new System.Drawing.Size(480, 75);
            liCycleInterval.TabIndex = 3;
            liCycleInterval.Text = "AutoStep_CycleInterval";
            liCycleInterval.TailText = "5 s";
            liCycleInterval.Tapped += new System.EventHandler(this.liCycleInterval_Tapped);
            liDwellTime.LocalizableHeadTextKeyword = "AutoStep_DwellTime";
            liDwellTime.Location = new System.Drawing.Point(0, 345);
            liDwellTime.Name = "liDwellTime";
            liDwellTime.Size = new System.Drawing.Size(480, 75);
            liDwellTime.TabIndex = 4;
            liDwellTime.Text = "AutoStep_DwellTime";
            liDwellTime.TailText = "2 s";
            liDwellTime.Tapped += new System.EventHandler(this.liDwellTime_Tapped);
            lclStepMode.Alignment = SOLVIZA.Windows.Forms.Alignment.Right;
            lclStepMode.HeadText = "AutoStep_Mode";
            lclStepMode.LocalizableHeadTextKeyword = "AutoStep_Mode";
            lclStepMode.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.Left;
            lclStepMode.HeadTextWidth = 240;
            lclStepMode.LocalizeableOptionsTextKeywords = (new string[] {
            "StepMode_Point",
            "StepMode_Percent",
            "StepMode_Value",
            "StepMode_Custom"});
            lclStepMode.Location = new System.Drawing.Point(0, 420);
            lclStepMode.Name = "lclStepMode";
            lclStepMode.OptionsTexts = (new string[] {
            "StepMode_Point",
            "StepMode_Percent",
            "StepMode_Value",
            "StepMode_Custom"});
            lclStepMode.Size = new System.Drawing.Size(480, 75);
            lclStepMode.TabIndex = 5;
            lclStepMode.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lclStepMode_OnOptionsSelectedChanged);
            liAuxiliary.Location = new System.Drawing.Point(0, 495);
            liAuxiliary.Name = "liAuxiliary";
            liAuxiliary.Size = new System.Drawing.Size(480, 75);
            liAuxiliary.TabIndex = 6;
            liAuxiliary.Text = "ucListItem1";
            liAuxiliary.Tapped += new System.EventHandler(this.liAuxiliary_Tapped);
            liRange.LocalizableHeadTextKeyword = "Model_Range";
            liRange.Location = new System.Drawing.Point(0, 570);
            liRange.Name = "liRange";
            liRange.Size = new System.Drawing.Size(480, 75);
            liRange.TabIndex = 7;
            liRange.Text = "Model_Range";
            liRange.Tapped += new System.EventHandler(this.liRange_Tapped);
            this.liDelaySeconds.LocalizableHeadTextKeyword = "AutoStep_DelaySeconds";
            liDelaySeconds.TailText = "0 s";
            this.liDelaySeconds.Location = new System.Drawing.Point(0, 645);
            this.liDelaySeconds.Name = "liDelaySeconds";
            this.liDelaySeconds.Size = new System.Drawing.Size(480, 75);
            this.liDelaySeconds.TabIndex = 4;
            this.liDelaySeconds.Text = "AutoStep_DelaySeconds";
            this.liDelaySeconds.Tapped += new System.EventHandler(this.liDelaySeconds_Tapped);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liRange);
            this.Controls.Add(this.liAuxiliary);
            this.Controls.Add(this.lclStepMode);
            this.Controls.Add(this.liDwellTime);
            this.Controls.Add(this.liCycleInterval);
            this.Controls.Add(this.liCycleCount);
            this.Controls.Add(this.ucTitleBar);
            this.Controls.Add(this.liStroke);
            this.Controls.Add(this.liDelaySeconds);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AutoStepSettingForm";
            this.Text = "AutoStepSettingForm";
            this.ResumeLayout(false);
        }

        private ucListComboItem liStroke;
        private ucTitleBar ucTitleBar;
        private ucListItem liCycleCount;
        private ucListItem liCycleInterval;
        private ucListItem liDwellTime;
        private ucListComboItem lclStepMode;
        /// <summary>
        /// When true, decimals come from ESFrequencyChannel.GetDynamicDecimals per value instead of
        /// the fixed input range decimals. liRange_Tapped also uses a dialog overload that receives
        /// preformatted bound texts.
        /// </summary>
        private bool _isFrequencyChannel;
        private ucListItem liAuxiliary;
        private StepConfig _Config;

        /// <summary>
        /// Working copy that every handler edits. Range, step and point values in it are in
        /// _SourceUnit.
        /// </summary>
        public StepConfig Config
        {
            get
            {
                return _Config;
            }
            set
            {
                _Config = value;
            }
        }

        private ucListItem liRange;
        /// <summary>
        /// Public field behind InputRange. Assigning it directly skips the new TRange that the
        /// property setter builds.
        /// </summary>
        public TRange inputRange;
        private ucListItem liDelaySeconds;

        /// <summary>
        /// The setter stores a new TRange constructed from the value, not the caller's instance.
        /// </summary>
        public TRange InputRange
        {
            get { return inputRange; }
            set { inputRange = new TRange(value); }
        }

        /// <summary>
        /// Range the user sees and edits, in _TargetUnit. LRV can be above URV when the input range
        /// is descending.
        /// </summary>
        private TRange _ShowRange;
        /// <summary>
        /// Unit of the values stored in Config.
        /// </summary>
        private Unit _SourceUnit;
        /// <summary>
        /// Unit of the input range; used for everything shown on the page.
        /// </summary>
        private Unit _TargetUnit;
        /// <summary>
        /// Set by FitDecimal. GetDynamicDecimals returns it for non-frequency channels.
        /// </summary>
        private int Decimals;
        /// <summary>
        /// Decimals used to format the shown range bounds. UpdateDecimals sets them whenever
        /// _ShowRange changes.
        /// </summary>
        private int _LRVDisplayDecimals;
        private int _URVDisplayDecimals;

        // 点击方向模式
        private void liStroke_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Direct cast, so the option order must match Stroke's numeric values.
            Config.Stroke = (Stroke)liStroke.SelectedIndex;
        }

        private void liCycleCount_Tapped(object sender, EventArgs e)
        {
            // Bounds are 0 to 100 with no decimals. The value is rounded before the int cast,
            // whereas the interval, dwell and delay handlers truncate with a plain cast.
            using (NewNumericBox nbcCycleCount = new NewNumericBox(0, 100, 0))
            {
                nbcCycleCount.Title = StringsManager.GetString("AutoStep_CycleCount");
                nbcCycleCount.Style = TextStyle.Number;
                nbcCycleCount.Value = Config.CycleTime;
                nbcCycleCount.ShowDialog();
                // Only an OK result writes back; cancelling leaves Config and the row unchanged.
                if ((nbcCycleCount.DialogResult == System.Windows.Forms.DialogResult.OK))
                {
                    Config.CycleTime = (int)Math.Round(nbcCycleCount.Value, 0);
                    liCycleCount.TailText = Config.CycleTime.ToString();
                }
            }
        }

        private void liCycleInterval_Tapped(object sender, EventArgs e)
        {
            // Same pattern as the cycle count handler, with a seconds suffix and an upper bound of
            // 999999.
            using (NewNumericBox nbcCycleInterval = new NewNumericBox(0, 999999, 0, "s"))
            {
                nbcCycleInterval.Title = StringsManager.GetString("AutoStep_CycleInterval");
                nbcCycleInterval.Style = TextStyle.Number;
                nbcCycleInterval.Value = Config.CycleInterval;
                nbcCycleInterval.ShowDialog();
                if ((nbcCycleInterval.DialogResult == DialogResult.OK))
                {
                    Config.CycleInterval = (int)nbcCycleInterval.Value;
                    liCycleInterval.TailText = Config.CycleInterval + "s";
                }
            }
        }

        private void liDwellTime_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox nbcDwellTime = new NewNumericBox(0, 999999, 0, "s"))
            {
                nbcDwellTime.Title = StringsManager.GetString("AutoStep_DwellTime");
                nbcDwellTime.Style = TextStyle.Number;
                nbcDwellTime.Value = Config.DwellTimeSeconds;
                nbcDwellTime.ShowDialog();
                if ((nbcDwellTime.DialogResult == DialogResult.OK))
                {
                    Config.DwellTimeSeconds = (int)nbcDwellTime.Value;
                    liDwellTime.TailText = Config.DwellTimeSeconds + "s";
                }
            }
        }

        private void liDelaySeconds_Tapped(object sender, EventArgs e)
        {
            // Same dialog pattern as the dwell time, but it writes DelaySeconds.
            using (NewNumericBox nbcDwellTime = new NewNumericBox(0, 999999, 0, "s"))
            {
                nbcDwellTime.Title = StringsManager.GetString("AutoStep_DelaySeconds");
                nbcDwellTime.Style = TextStyle.Number;
                nbcDwellTime.Value = Config.DelaySeconds;
                nbcDwellTime.ShowDialog();
                if ((nbcDwellTime.DialogResult == DialogResult.OK))
                {
                    Config.DelaySeconds = (int)nbcDwellTime.Value;
                    liDelaySeconds.TailText = Config.DelaySeconds + "s";
                }
            }
        }

        /// <summary>
        /// Stores the new mode, rebuilds the points from Config for that mode, relabels the
        /// auxiliary row and re-lays out the delay row.
        /// </summary>
        private void lclStepMode_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            Config.StepMode = (StepMode)lclStepMode.SelectedIndex;
            Config.StepPointList = Config.GetStepPointList();

            // Resetting the delay row under the range row first means leaving custom mode undoes
            // the 75-pixel shift, and entering it never applies the shift twice.
            liDelaySeconds.Top = liRange.Bottom;
            switch (Config.StepMode)
            {
                case StepMode.PointsMode:
                    liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_PointsCount";
                    liAuxiliary.Text = StringsManager.GetString("AutoStep_PointsCount");
                    liAuxiliary.TailText = Config.PointsCount.ToString();
                    liAuxiliary.TailAdditionalText = string.Empty;
                    break;
                case StepMode.PercentMode:
                    liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_Size";
                    liAuxiliary.Text = StringsManager.GetString("AutoStep_Size");
                    liAuxiliary.TailText = Config.StepPercent.ToString();
                    liAuxiliary.TailAdditionalText = string.Empty;
                    break;
                case StepMode.ValueMode:
                    liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_Size";
                    liAuxiliary.Text = StringsManager.GetString("AutoStep_Size");
                    double offset = 0;
                    if (_TargetUnit.Equals(TemperatureUnit.K) && _SourceUnit.Equals(TemperatureUnit.C))
                    {
                        offset = -273.15;
                    }
                    else if (_TargetUnit.Equals(TemperatureUnit.C) && _SourceUnit.Equals(TemperatureUnit.K))
                    {
                        offset = 273.15;
                    }

                    // Same Celsius/Kelvin offset rule as in the constructor.
                    liAuxiliary.TailText = Math.Round(Units.Convert(Config.StepValue + offset, _SourceUnit, _TargetUnit), _ShowRange.Decimals).ToString();
                    liAuxiliary.TailAdditionalText = string.Empty;
                    break;
                case StepMode.CustomMode:
                    liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_PointsList";
                    liAuxiliary.Text = StringsManager.GetString("AutoStep_PointsList");
                    liAuxiliary.TailText = Config.StepPointList.Count.ToString();
                    liAuxiliary.TailAdditionalText = string.Empty;
                    liDelaySeconds.Top-=75;
                    break;
                default:
                    break;
            }
            this.liRange.Visible = Config.StepMode != StepMode.CustomMode;
        }

        //点击auxiliary控件显示对应设置界面
        private void liAuxiliary_Tapped(object sender, EventArgs e)
        {
            // Opens the editor for the current mode's value. Each OK result updates Config, the
            // row text and the step point list.
            switch (Config.StepMode)
            {
                case StepMode.PointsMode:
                    // Points count is limited to 2..16.
                    using (var nbcPointsCount = new NewNumericBox(2, 16, 0))
                    {
                        nbcPointsCount.Title = liAuxiliary.Text;
                        nbcPointsCount.Style = TextStyle.Number;
                        nbcPointsCount.Value = Config.PointsCount;
                        nbcPointsCount.ShowDialog();
                        if ((nbcPointsCount.DialogResult == DialogResult.OK))
                        {
                            Config.PointsCount = (int)nbcPointsCount.Value;
                            liAuxiliary.TailText = Config.PointsCount.ToString();
                            liAuxiliary.TailAdditionalText = string.Empty;
                            Config.StepPointList = Config.GetStepPointList();
                        }
                    }
                    break;
                case StepMode.PercentMode:
                    // Step percent is limited to 7..100 and rounded to a whole percent.
                    using (var nbcPercent = new NewNumericBox(7, 100, 0))
                    {
                        nbcPercent.Title = liAuxiliary.Text;
                        nbcPercent.Style = TextStyle.Number;
                        nbcPercent.Value = Config.StepPercent;
                        nbcPercent.ShowDialog();
                        if ((nbcPercent.DialogResult == DialogResult.OK))
                        {
                            Config.StepPercent = Math.Round(nbcPercent.Value, 0);
                            liAuxiliary.TailText = Config.StepPercent.ToString();
                            liAuxiliary.TailAdditionalText = string.Empty;
                            Config.StepPointList = Config.GetStepPointList();
                        }                      
                    }
                    break;
                case StepMode.ValueMode:
                    {
                        double lower;
                        double upper;
                        // Dialog bounds run from one sixteenth of the span to the full span,
                        // ordered by the span's sign. Example: a shown range of 0..160 allows
                        // 10..160. For 100..0 the span is -100, so the bounds are -100..-6.25
                        // before rounding, and the step keeps the direction of travel.
                        if (_ShowRange.URV < _ShowRange.LRV)
                        {
                            lower = Math.Round((_ShowRange.URV - _ShowRange.LRV), _ShowRange.Decimals);
                            upper = Math.Round((_ShowRange.URV - _ShowRange.LRV) / 16, _ShowRange.Decimals);
                        }
                        else
                        {
                            upper = Math.Round((_ShowRange.URV - _ShowRange.LRV), _ShowRange.Decimals);
                            lower = Math.Round((_ShowRange.URV - _ShowRange.LRV) / 16, _ShowRange.Decimals);
                        }
                        using (var nbcAuxiliary = new NewNumericBox(lower, upper, _ShowRange.Decimals))
                        {
                            nbcAuxiliary.Title = liAuxiliary.Text;
                            nbcAuxiliary.Style = TextStyle.Decimal;
                            // Starts from the row text, which holds the step in display units.
                            nbcAuxiliary.Value = double.Parse(liAuxiliary.TailText);
                            if (nbcAuxiliary.ShowDialog() == DialogResult.OK)
                            {
                                // Reverse of the display offset, because the value now goes from
                                // _TargetUnit back to _SourceUnit. With K shown and C stored,
                                // +273.15 cancels the -273.15 of the K-to-C conversion, so a 10 K
                                // step is stored as 10 °C.
                                double offset = 0;
                                if (_TargetUnit.Equals(TemperatureUnit.K) && _SourceUnit.Equals(TemperatureUnit.C))
                                {
                                    offset = 273.15;
                                }
                                else if (_TargetUnit.Equals(TemperatureUnit.C) && _SourceUnit.Equals(TemperatureUnit.K))
                                {
                                    offset = -273.15;
                                }

                                // The stored step is rounded to the input range's decimals before
                                // conversion. The point list below is built from the unrounded
                                // display value through GetStepPointList rather than
                                // Config.GetStepPointList.
                                Config.StepValue = Units.Convert(Math.Round(nbcAuxiliary.Value + offset, inputRange.Decimals), _TargetUnit, _SourceUnit);
                                liAuxiliary.TailText = Math.Round(nbcAuxiliary.Value, _ShowRange.Decimals).ToString();
                                liAuxiliary.TailAdditionalText = string.Empty;
                                Config.StepPointList = GetStepPointList((double)nbcAuxiliary.Value);
                            }
                        }
                        break;
                    }
                case StepMode.CustomMode:
                    {
                        liAuxiliary.LocalizableHeadTextKeyword = "AutoStep_PointsList";
                        // Bounds for the point editor are rounded with GetDynamicDecimals: per
                        // value for frequency channels, otherwise with the FitDecimal count.
                        double lower = Math.Round(_ShowRange.LRV, this.GetDynamicDecimals(_ShowRange.LRV, _ShowRange.Unit));
                        double upper = Math.Round(_ShowRange.URV, this.GetDynamicDecimals(_ShowRange.URV, _ShowRange.Unit));

                        // Stored points are converted to the display unit for editing and
                        // converted back when accepted. PointsCount then follows the list length.
                        using (StepPointSettingForm stepPointSettingForm = new StepPointSettingForm(lower, upper, _ShowRange.Decimals, _TargetUnit, Config.StepPointList.Select(i => Units.Convert(i, _SourceUnit, _TargetUnit)).ToList(), _isFrequencyChannel, _ShowRange.Digits))
                        {
                            if (stepPointSettingForm.ShowDialog() == DialogResult.OK)
                            {
                                Config.StepPointList = stepPointSettingForm.PointList.Select(i => Units.Convert(i, _TargetUnit, _SourceUnit)).ToList();
                                Config.PointsCount = Config.StepPointList.Count;
                                liAuxiliary.TailAdditionalText = string.Empty;
                                liAuxiliary.TailText = Config.StepPointList.Count.ToString();
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        //显示区间显示控件
        private void liRange_Tapped(object sender, EventArgs e)
        {
            // Both branches open a range dialog limited to the input range's span regardless of
            // its direction, then apply the same update. The frequency branch also passes the
            // bounds as text formatted with their dynamic decimals.
            if (!_isFrequencyChannel)
            {
                using (var nbcRange = new NewNumericRangeBox(StringsManager.GetString("Model_Range"), _ShowRange.LRV, _ShowRange.URV, inputRange.Decimals, Math.Min(inputRange.LRV, inputRange.URV), Math.Max(inputRange.LRV, inputRange.URV), false, _TargetUnit, false, null))
                {
                    if (nbcRange.ShowDialog() == DialogResult.OK)
                    {
                        // Rebuilt in display units. UpdateDecimals must run before the bounds are
                        // formatted into the row text.
                        _ShowRange = new TNoLimitRange(_ShowRange.Digits, nbcRange.Lower, nbcRange.Upper, _ShowRange.Unit, null);
                        UpdateDecimals();
                        // Stored in Config's unit.
                        Config.RangeLower = Unit.Convert(_ShowRange.LRV, _TargetUnit, _SourceUnit);
                        Config.RangeUpper = Unit.Convert(_ShowRange.URV, _TargetUnit, _SourceUnit);
                        // Same step check as in the constructor. In value mode the row is updated
                        // to show the new full span.
                        if (TextConverter.IsGreaterEqual(Math.Abs(Config.StepValue), Math.Abs(Config.RangeUpper - Config.RangeLower)) ||
                                Config.StepValue * Math.Abs(Config.RangeUpper - Config.RangeLower) != (Config.RangeUpper - Config.RangeLower) * Math.Abs(Config.StepValue))
                        {
                            Config.StepValue = Config.RangeUpper - Config.RangeLower;
                            if (Config.StepMode == StepMode.ValueMode)
                            {
                                liAuxiliary.TailText = Math.Round(_ShowRange.URV - _ShowRange.LRV, _ShowRange.Decimals).ToString();
                            }
                        }
                        // After a range change, points are regenerated from Config for every mode.
                        Config.StepPointList = Config.GetStepPointList();
                        liRange.TailText = string.Format("({0}~{1}){2}", TextConverter.Format(_ShowRange.LRV, _LRVDisplayDecimals, false),
                        TextConverter.Format(_ShowRange.URV, _URVDisplayDecimals, false), _TargetUnit.Name);
                    }
                }
            }
            else
            {
                using (var nbcRange = new NewNumericRangeBox(StringsManager.GetString("Model_Range"), _ShowRange.LRV, _ShowRange.URV,
                        TextConverter.Format(_ShowRange.LRV, _LRVDisplayDecimals, false), TextConverter.Format(_ShowRange.URV, _URVDisplayDecimals, false),
                        Math.Min(inputRange.LRV, inputRange.URV), Math.Max(inputRange.LRV, inputRange.URV), inputRange.Decimals, inputRange.Decimals, false,
                        _TargetUnit, false, null))
                {
                    if (nbcRange.ShowDialog() == DialogResult.OK)
                    {
                        _ShowRange = new TNoLimitRange(_ShowRange.Digits, nbcRange.Lower, nbcRange.Upper, _ShowRange.Unit, null);
                        UpdateDecimals();
                        Config.RangeLower = Unit.Convert(_ShowRange.LRV, _TargetUnit, _SourceUnit);
                        Config.RangeUpper = Unit.Convert(_ShowRange.URV, _TargetUnit, _SourceUnit);
                        if (TextConverter.IsGreaterEqual(Math.Abs(Config.StepValue), Math.Abs(Config.RangeUpper - Config.RangeLower)) ||
                                Config.StepValue * Math.Abs(Config.RangeUpper - Config.RangeLower) != (Config.RangeUpper - Config.RangeLower) * Math.Abs(Config.StepValue))
                        {
                            Config.StepValue = Config.RangeUpper - Config.RangeLower;
                            if (Config.StepMode == StepMode.ValueMode)
                            {
                                liAuxiliary.TailText = Math.Round(_ShowRange.URV - _ShowRange.LRV, _ShowRange.Decimals).ToString();
                            }
                        }
                        Config.StepPointList = Config.GetStepPointList();
                        liRange.TailText = string.Format("({0}~{1}){2}", TextConverter.Format(_ShowRange.LRV, _LRVDisplayDecimals, false),
                        TextConverter.Format(_ShowRange.URV, _URVDisplayDecimals, false), _TargetUnit.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Fits the decimal count into InputRange.Digits after the integer part of the larger
        /// magnitude. Example: with Digits 6 and bounds -50 and 1200, if Integerbits reports 4
        /// digits for 1200, Decimals becomes 2. When the integer part already needs Digits or more,
        /// Decimals is 0.
        /// </summary>
        private void FitDecimal(double lrv, double urv)
        {
            // The cast to long drops the fraction, so only the integer part is counted.
            int lengh = TextConverter.Integerbits((long)Math.Max(Math.Abs(lrv), Math.Abs(urv)));
            Decimals = (lengh < InputRange.Digits) ? (InputRange.Digits - lengh) : 0;
        }

        /// <summary>
        /// For frequency channels the decimals come from ESFrequencyChannel.GetDynamicDecimals for
        /// the given value and unit, and the usedDecimals output is discarded. Otherwise the
        /// Decimals field from FitDecimal is returned.
        /// </summary>
        private int GetDynamicDecimals(double value, Unit unit)
        {
            int usedDecimals;
            int decimals = this.Decimals;
            if (_isFrequencyChannel)
            {
                decimals = ESFrequencyChannel.GetDynamicDecimals(value, unit, out usedDecimals);
            }
            return decimals;
        }

        /// <summary>
        /// Must run after each change to _ShowRange. For frequency channels the two bounds can get
        /// different decimal counts; other channels use InputRange.Decimals for both.
        /// </summary>
        private void UpdateDecimals()
        {
            if (_isFrequencyChannel)
            {
                int _;
                _LRVDisplayDecimals = ESFrequencyChannel.GetDynamicDecimals(_ShowRange.LRV, _ShowRange.Unit, out _);
                _URVDisplayDecimals = ESFrequencyChannel.GetDynamicDecimals(_ShowRange.URV, _ShowRange.Unit, out _);
            }
            else
            {
                _LRVDisplayDecimals = _URVDisplayDecimals = InputRange.Decimals;
            }
        }

        /// <summary>
        /// Builds value-mode points from a step in display units; other modes defer to
        /// Config.GetStepPointList. Points run from LRV in steps of stepValue and end with URV even
        /// when the span is not a whole multiple of the step. Example: 0..100 with step 30 gives 0,
        /// 30, 60, 90, then 100 is appended. 100..0 with step -30 gives 100, 70, 40, 10, then 0 is
        /// appended.
        /// </summary>
        public List<double> GetStepPointList(double stepValue)
        {
            if (Config.StepMode != StepMode.ValueMode)
            {
                return Config.GetStepPointList();
            }

            List<double> list = new List<double>();
            // stepCount counts the whole steps that fit. The int cast truncates, so list[stepCount]
            // is the last point not past URV.
            int stepCount = Math.Abs((int)((_ShowRange.URV - _ShowRange.LRV) / stepValue));
            for (int i = 0; i < stepCount + 1; i++)
            {
                list.Add(_ShowRange.LRV + i * stepValue);
            }
            // The direction decides the comparison. URV is appended only if the last stepped
            // point, rounded to the input decimals, falls short of it, so an exact fit such as
            // 0..100 with step 25 appends nothing.
            if (TextConverter.IsGreaterEqual(_ShowRange.URV, _ShowRange.LRV))
            {
                if (Math.Round(list[stepCount], inputRange.Decimals) < Math.Round(_ShowRange.URV, inputRange.Decimals))
                {
                    list.Add(_ShowRange.URV);
                }
            }
            else
            {
                if (Math.Round(list[stepCount], inputRange.Decimals) > Math.Round(_ShowRange.URV, inputRange.Decimals))
                {
                    list.Add(_ShowRange.URV);
                }
            }
            // Points are rounded, then converted to Config's unit as absolute values. Unlike the
            // step size, no Celsius/Kelvin offset is applied here.
            list = list.Select(i => Units.Convert(Math.Round(i, inputRange.Decimals), _TargetUnit, _SourceUnit)).ToList();
            return list;
        }
    }
}
