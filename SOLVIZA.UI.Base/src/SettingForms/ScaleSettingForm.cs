/*
 * Edits a working copy of a scale configuration on a full-screen touch page. The editable fields
 * are the enable switch, the input and output ranges, the output decimals and the transfer
 * function. The constructor copies the passed config and resolves the display and source units. It
 * converts the stored input bounds into the display unit, builds the 7-digit limit Max, rounds the
 * bounds in FitDecimal and fills the controls in ConfigInit. After that, each tap or selection
 * handler writes straight into Config and refreshes its row's tail text. Max must exist before
 * FitDecimal runs, and FitDecimal must run before the input bounds are converted back for storage.
 */
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Windows.Forms;
using System;
using System.Windows.Forms;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.OS;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;

namespace SOLVIZA.UI.Base.SettingForms
{
    /// <summary>
    /// Edits a scale setup. Stored input bounds are in SourceUnit, while the page shows them in
    /// ShowUnit.
    /// </summary>
    public class ScaleSettingForm : ucForm
    {
        /// <summary>
        /// Designer container, released in Dispose only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 工程单位
        /// </summary>
        public Unit ShowUnit { get; set; }

        /// <summary>
        /// 源单位
        /// </summary>
        public Unit SourceUnit { get; set; }

        /// <summary>
        /// 查询量程数值根据量程单位转换并更改小数点
        /// </summary>
        public TRange InputRangeWithDisplay { get; set; }

        /// <summary>
        /// 查询Urv数值根据量程单位转换并更改小数点
        /// </summary>
        public double InputUrvWithDisplay { get; set; }

        /// <summary>
        /// 查询Lrv数值根据量程单位转换并更改小数点
        /// </summary>
        public double InputLrvWithDisplay { get; set; }

        /// <summary>
        /// Handlers write every confirmed or selected value straight into this object, so it always
        /// reflects the page's current edits.
        /// </summary>
        public ScaleConfig Config { get; set; }

        /// <summary>
        /// Built up with += in the constructor loop, so it holds 9999999 only after that loop has
        /// run once.
        /// </summary>
        private int Max = 0;

        /// <summary>
        /// Of inputRange, only UnitName is read here, and it sets the display unit.
        /// </summary>
        public ScaleSettingForm(ScaleConfig config, TRange inputRange)
        {
            InitializeComponent();
            // Batches the layout work caused by the control updates below until
            // ResumeLayout(false).
            SuspendLayout();

            // Edits go to a new ScaleConfig built from the passed one, and callers read the result
            // from Config.
            Config = new ScaleConfig(config);
            // The display unit comes from the range's unit name and the storage unit from the
            // config's input unit id, so the two can differ.
            ShowUnit = Units.GetUnitByName(inputRange.UnitName);
            SourceUnit = Units.GetUnitById(Config.InputUnitID);
            // Both converted bounds are passed to FitDecimal, which overwrites them with their
            // rounded values.
            InputLrvWithDisplay = Units.Convert(Config.InputLrv, SourceUnit, ShowUnit);

            // Max = 9 + 90 + ... + 9000000 = 9999999, the largest 7-digit value. FitDecimal uses
            // it, so it must be computed first.
            for (int i = 0; i < 7; i++)
            {
                Max += Convert.ToInt32(9 * Math.Pow(10, i));
            }
            InputUrvWithDisplay = Units.Convert(Config.InputUrv, SourceUnit, ShowUnit);
            FitDecimal(InputLrvWithDisplay, InputUrvWithDisplay);
            // ConfigInit reads Max, Decimals and the rounded display bounds, so it must come last.
            ConfigInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Disables the input-range item and removes its tail image, showing the range as fixed.
        /// </summary>
        public void SetInputRangeFix()
        {
            // The item is disabled inside the delegate handed to UIHelper.UIThread, and nothing in
            // this form enables it again.
            UIHelper.UIThread(lbInputRange, delegate()
            {
                lbInputRange.Enabled = false;
                lbInputRange.TailImage = null;
            });
        }

        /// <summary>
        /// Set only by FitDecimal. It rounds the display bounds and is also passed to the input
        /// dialog as its precision; it is 0 whenever the digit count is 7 or more.
        /// </summary>
        private int Decimals;

        /// <summary>
        /// Keeps 7 digits in total. Decimals is 7 minus the count returned by Integerbits, with a
        /// floor of 0, so a count of 3 gives 4 decimals.
        /// </summary>
        private void FitDecimal(double lrv, double urv)
        {
            // Infinite bounds cannot be cast to long for the digit count, so negative infinity
            // becomes 0 and positive infinity becomes Max. For example, lrv = -∞ and urv = 50 are
            // treated as 0 and 50.
            if (lrv == double.NegativeInfinity)
            {
                lrv = 0;
            }
            else if (lrv == double.PositiveInfinity)
            {
                lrv = Max;
            }

            if (urv == double.NegativeInfinity)
            {
                urv = 0;
            }
            else if (urv == double.PositiveInfinity)
            {
                urv = Max;
            }
            // The larger magnitude of the two bounds sets the digit count.
            int bits = TextConverter.Integerbits((long)Math.Max(Math.Abs(lrv), Math.Abs(urv)));
            Decimals = bits < 7 ? 7 - bits : 0;
            // Writing the fields here means every call replaces the current display bounds. If the
            // count is 2, for example, Decimals is 5 and 12.3456789 becomes 12.34568.
            InputLrvWithDisplay = Math.Round(lrv, Decimals);
            InputUrvWithDisplay = Math.Round(urv, Decimals);
        }

        /// <summary>
        /// Config初始化
        /// </summary>
        private void ConfigInit()
        {
            lbEnable.SwitchOn = Config.ScaleEnable;

            // Bounds are rounded to OutputDecimals, and the "0.##########" format drops trailing
            // zeros. For example, 100.50 with 2 decimals shows as "100.5".
            lbOutputRange.TailText = string.Format("({0}~{1}){2}",
                Math.Round(Config.OutputLrv, Config.OutputDecimals).ToString("0.##########"),
                Math.Round(Config.OutputUrv, Config.OutputDecimals).ToString("0.##########"),
                Config.OutputUnitName);
            // Only 0 to 4 decimals can be selected. A higher stored value is clamped to 4 and
            // written back to Config.
            if (Config.OutputDecimals > 4)
            {
                lbDecimal.SelectedIndex = 4;
                Config.OutputDecimals = lbDecimal.SelectedIndex;
            }
            else
            {
                lbDecimal.SelectedIndex = Config.OutputDecimals;
            }
            // A Hz input is limited to 0..Max in ShowUnit; any other input is limited to -Max..Max
            // in SourceUnit.
            if (SourceUnit.Id == XmasCE.Application.Core.ElectricUnit.Hz.Id)
            {
                // Both limits come from Max, so the input dialog accepts up to seven integer
                // digits.
                InputRangeWithDisplay = new TRange(7, 0, Max, ShowUnit, null);
            }
            else
            {
                InputRangeWithDisplay = new TRange(7, -Max, Max, SourceUnit, null);
            }
            // The display bounds were already rounded by FitDecimal, so no further rounding is
            // done here.
            lbInputRange.TailText = string.Format("({0}~{1}){2}",
                InputLrvWithDisplay.ToString("0.##########"),
                InputUrvWithDisplay.ToString("0.##########"),
                ShowUnit.Name);
            // Combo order is Linear, Square, SquareRoot, so Sqrt maps to index 2 and Square to
            // index 1. Any other type leaves the selection unchanged.
            switch (Config.XferFuncType)
            {
                case XferFunType.ufLin:
                    lbTransferFunction.SelectedIndex = 0;
                    break;
                case XferFunType.ufSqrt:
                    lbTransferFunction.SelectedIndex = 2;
                    break;
                case XferFunType.ufSquare:
                    lbTransferFunction.SelectedIndex = 1;
                    break;
            }
        }

        /// <summary>
        /// The switch state is stored immediately, with no confirm step.
        /// </summary>
        private void EnableSwitch_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            Config.ScaleEnable = lbEnable.SwitchOn;
        }

        private void InputRangeItem_Tapped(object sender, EventArgs e)
        {
            // The dialog opens with the current display bounds and precision, limited by
            // InputRangeWithDisplay in its own unit. It gets no unit-selection callback, so the
            // input unit cannot be changed here.
            using (NewNumericRangeBox rangebox = new NewNumericRangeBox(StringsManager.GetString("Scale_Input_Range"), Math.Round(InputLrvWithDisplay, Decimals), Math.Round(InputUrvWithDisplay, Decimals), Decimals, Math.Round(InputRangeWithDisplay.LRV, InputRangeWithDisplay.Decimals), Math.Round(InputRangeWithDisplay.URV, InputRangeWithDisplay.Decimals), false, InputRangeWithDisplay.Unit, false, null))
            {
                if (rangebox.ShowDialog() == DialogResult.OK)
                {
                    // FitDecimal runs first because the conversions read the rounded display
                    // bounds. These are then converted back to SourceUnit for storage.
                    FitDecimal(rangebox.Lower, rangebox.Upper);
                    Config.InputLrv = Units.Convert(InputLrvWithDisplay, ShowUnit, SourceUnit);
                    Config.InputUrv = Units.Convert(InputUrvWithDisplay, ShowUnit, SourceUnit);
                    lbInputRange.TailText = string.Format("({0}~{1}){2}",
                        InputLrvWithDisplay.ToString("0.##########"),
                        InputUrvWithDisplay.ToString("0.##########"),
                        ShowUnit);
                }
            }
        }

        /// <summary>
        /// Unlike the input dialog, this one passes true and a unit callback, so the output unit
        /// can be changed.
        /// </summary>
        private void OutputRangeItem_Tapped(object sender, EventArgs e)
        {
            // The output unit is free text, wrapped as a TextualUnit. The bounds are limited to
            // -Max..Max, and the unit button opens SelectOutputUnit.
            Unit unit = new TextualUnit(Config.OutputUnitName);
            using (NewNumericRangeBox rangebox = new NewNumericRangeBox(StringsManager.GetString("Scale_Output_Range"), Config.OutputLrv, Config.OutputUrv, Config.OutputDecimals, -Max, Max, true, unit, false, SelectOutputUnit))
            {
                if (rangebox.ShowDialog() == DialogResult.OK)
                {
                    // The bounds are stored exactly as the dialog returns them; rounding to
                    // OutputDecimals happens only when they are displayed.
                    Config.OutputLrv = rangebox.Lower;
                    Config.OutputUrv = rangebox.Upper;
                    // Both the unit id and the unit name are stored.
                    Config.OutputUnitID = rangebox.Unit.Id;
                    Config.OutputUnitName = rangebox.Unit.Name;
                    lbOutputRange.TailText = string.Format("({0}~{1}){2}",
                        Math.Round(Config.OutputLrv, Config.OutputDecimals).ToString("0.##########"),
                        Math.Round(Config.OutputUrv, Config.OutputDecimals).ToString("0.##########"),
                        Config.OutputUnitName);
                }
            }
        }

        /// <summary>
        /// 输出单位的显示
        /// </summary>
        private void SelectOutputUnit(NewNumericRangeBox rangeBox, ucButton btnUnit, Unit unit)
        {
            // The using block disposes the selector whether or not OK was pressed.
            using (SelectUnitForm frm = new SelectUnitForm())
            {
                // The range box's unit changes only on OK; cancelling keeps the previous unit.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    rangeBox.Unit = frm.Selected;
                }
            }
        }

        private void DecimalItem_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // The option index equals the number of decimals, since the options are 0, 0.1 ...
            // 0.0001.
            Config.OutputDecimals = lbDecimal.SelectedIndex;
            // The tail text is rebuilt with the new precision. For example, an upper bound of 1.26
            // at index 1 shows as 1.3.
            lbOutputRange.TailText = string.Format("({0}~{1}){2}",
                Math.Round(Config.OutputLrv, Config.OutputDecimals),
                Math.Round(Config.OutputUrv, Config.OutputDecimals),
                Config.OutputUnitName);
        }

        /// <summary>
        /// An index outside 0..2 leaves XferFuncType unchanged.
        /// </summary>
        private void TransferFunctionItem_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // This mapping must stay the inverse of the one in ConfigInit.
            switch (lbTransferFunction.SelectedIndex)
            {
                case 0:
                    Config.XferFuncType = XferFunType.ufLin;
                    break;
                case 1:
                    Config.XferFuncType = XferFunType.ufSquare;
                    break;
                case 2:
                    Config.XferFuncType = XferFunType.ufSqrt;
                    break;
            }
        }

        #region windows form UI designer generated codes

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose (disposing true). The
            // base class always gets its call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form desinger generated codes
        /// <summary>
        /// Required method for Designer support, do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbInputRange = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbEnable = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.lbOutputRange = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbDecimal = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.lbTransferFunction = new SOLVIZA.Windows.Forms.ucListComboItem();
            this.ucTitleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // lbInputRange
            // 
            this.lbInputRange.LocalizableHeadTextKeyword = "Scale_Input_Range";
            this.lbInputRange.Location = new System.Drawing.Point(0, 195);
            this.lbInputRange.Name = "lbInputRange";
            this.lbInputRange.Size = new System.Drawing.Size(480, 75);
            this.lbInputRange.TabIndex = 1;
            this.lbInputRange.Text = "Scale_Input_Range";
            this.lbInputRange.TailText = "(-30~30)mA";
            this.lbInputRange.Tapped += new System.EventHandler(this.InputRangeItem_Tapped);
            // 
            // lbEnable
            // 
            this.lbEnable.HeadText = "Settings_HeadCorrection_Enable";
            this.lbEnable.LocalizableHeadTextKeyword = "Settings_HeadCorrection_Enable";
            this.lbEnable.Location = new System.Drawing.Point(0, 120);
            this.lbEnable.Name = "lbEnable";
            this.lbEnable.Size = new System.Drawing.Size(480, 75);
            this.lbEnable.SwitchOn = false;
            this.lbEnable.TabIndex = 2;
            this.lbEnable.Text = "EnableSwitch";
            this.lbEnable.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbEnable.OptionsPaddingLeft = 240;
            this.lbEnable._Colon = null;
            this.lbEnable.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.EnableSwitch_OnOptionsSelectedChanged);
            // 
            // lbOutputRange
            // 
            this.lbOutputRange.LocalizableHeadTextKeyword = "Scale_Output_Range";
            this.lbOutputRange.Location = new System.Drawing.Point(0, 270);
            this.lbOutputRange.Name = "lbOutputRange";
            this.lbOutputRange.Size = new System.Drawing.Size(480, 75);
            this.lbOutputRange.TabIndex = 1;
            this.lbOutputRange.Text = "Scale_Output_Range";
            this.lbOutputRange.TailText = "(0~100)kPa";
            this.lbOutputRange.Tapped += new System.EventHandler(this.OutputRangeItem_Tapped);
            // 
            // lbDecimal
            // 
            this.lbDecimal.HeadText = "Decimals";
            this.lbDecimal.LocalizableHeadTextKeyword = "Decimals";
            this.lbDecimal.LocalizeableOptionsTextKeywords = null;
            this.lbDecimal.Location = new System.Drawing.Point(0, 345);
            this.lbDecimal.Name = "lbDecimal";
            this.lbDecimal.OptionsTexts = new string[] {
        "0",
        "0.1",
        "0.01",
        "0.001",
        "0.0001"};
            this.lbDecimal.Size = new System.Drawing.Size(480, 75);
            this.lbDecimal.TabIndex = 3;
            this.lbDecimal.Text = "ucListComboItem1";
            this.lbDecimal.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lbDecimal.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbDecimal.HeadTextWidth = 240;
            this.lbDecimal.TailTextColor = System.Drawing.Color.White;
            this.lbDecimal.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.DecimalItem_OnOptionsSelectedChanged);
            // 
            // lbTransferFunction
            // 
            this.lbTransferFunction.HeadText = "Scale_Type";
            this.lbTransferFunction.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lbTransferFunction.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lbTransferFunction.HeadTextWidth = 240;
            this.lbTransferFunction.TailTextColor = System.Drawing.Color.White;
            this.lbTransferFunction.LocalizableHeadTextKeyword = "Scale_Type";
            this.lbTransferFunction.LocalizeableOptionsTextKeywords = new string[] {
        "Scale_Linear",
        "Scale_Square",
        "Scale_SquareRoot"};
            this.lbTransferFunction.Location = new System.Drawing.Point(0, 420);
            this.lbTransferFunction.Name = "lbTransferFunction";
            this.lbTransferFunction.OptionsTexts = new string[] {
        "Scale_Linear",
        "Scale_Square",
        "Scale_SquareRoot"};
            this.lbTransferFunction.Size = new System.Drawing.Size(480, 75);
            this.lbTransferFunction.TabIndex = 4;
            this.lbTransferFunction.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.TransferFunctionItem_OnOptionsSelectedChanged);
            // 
            // ucTitleBar
            // 
            this.ucTitleBar.LocalizableTitleKeyword = "Scale_Setup";
            this.ucTitleBar.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar.Name = "ucTitleBar";
            this.ucTitleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Descripitive;
            this.ucTitleBar.TabIndex = 0;
            this.ucTitleBar.Title = "Scale_Setup";
            // 
            // ScaleSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lbTransferFunction);
            this.Controls.Add(this.lbDecimal);
            this.Controls.Add(this.lbEnable);
            this.Controls.Add(this.lbOutputRange);
            this.Controls.Add(this.lbInputRange);
            this.Controls.Add(this.ucTitleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ScaleSettingForm";
            this.Text = "ScaleConfigSetting";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Created and wired to their handlers in InitializeComponent. Each row is 480×75 pixels,
        /// stacked from y=120 below the title bar at y=50.
        /// </summary>
        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar;
        private SOLVIZA.Windows.Forms.ucListItem lbInputRange;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbEnable;
        private SOLVIZA.Windows.Forms.ucListItem lbOutputRange;
        private SOLVIZA.Windows.Forms.ucListComboItem lbDecimal;
        private SOLVIZA.Windows.Forms.ucListComboItem lbTransferFunction;

        #endregion
    }
}
