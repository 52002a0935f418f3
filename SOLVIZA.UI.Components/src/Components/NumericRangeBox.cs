/*
 * A full-screen dialog for entering a lower and upper range value with an on-screen numeric
 * keypad. Tapping either text box routes keypad presses to that box only. Pressing the keypad's
 * enter key or the title bar's right button runs FormEnterTapped, which parses both boxes into
 * lower and upper. It then checks them, either through the Validating delegate or against the
 * limits and ordering rules, and sets DialogResult to OK on success. When the unit can be changed,
 * tapping the unit button hands the current Unit to UnitClickHandle and then shows the unit's name
 * again.
 */
namespace SOLVIZA.UI.Components.Components
{
    using SOLVIZA.Core;
    using SOLVIZA.Resources;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using XmasCE.Application.Core;
    using XmasCE.Conversion;
    using XmasCE.OS;

    public class NumericRangeBox : ucForm
    {
        /// 必需的设计器变量。
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Called from btnUnit_Click with this form, the unit button and the current Unit; it only
        /// runs while UnitVisible is true, because only then is the click handler attached.
        /// </summary>
        public NumericRangeBoxUnitHandler UnitClickHandle = null;
        /// <summary>
        /// When set, this delegate replaces the built-in limit and ordering checks in
        /// FormEnterTapped. It runs after Lower and Upper have been parsed, so it can read them.
        /// </summary>
        public ValidatingHandle Validating = null;

        protected ucLabel lblLower;
        protected ucNumericKeyPad numericKeyPad;
        protected ucTextBox textBoxLow;
        protected ucTextBox textBoxHigh;
        protected ucUnitButton btnUnit;
        private ucTitleBar titleBar;
        protected ucLabel UnitCanChange;
        private ucLabel lblRange;
        protected ucLabel lblUpper;

        /// <summary>
        /// Used both to format Lower and Upper into the text boxes and to round LowLimit and
        /// HighLimit before the range check.
        /// </summary>
        private int decimals = 3;
        /// <summary>
        /// Every shown constructor overwrites both limits, so these defaults only matter if a
        /// caller never sets them.
        /// </summary>
        private double lowLimit = double.MinValue;
        private double highLimit = double.MaxValue;
        private double lower;
        private double upper;
        private XmasCE.Application.Core.Unit unit;//量程的单位
        private bool isScientificNum = false;
        private bool _IsLRVLessThanURV = false;
        private bool unitVisible = false;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only for an explicit dispose; the base class then
            // disposes the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblLower = new SOLVIZA.Windows.Forms.ucLabel();
            this.numericKeyPad = new SOLVIZA.Windows.Forms.ucNumericKeyPad();
            this.textBoxLow = new SOLVIZA.Windows.Forms.ucTextBox();
            this.textBoxHigh = new SOLVIZA.Windows.Forms.ucTextBox();
            this.btnUnit = new SOLVIZA.UI.Components.Components.ucUnitButton();
            this.UnitCanChange = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblRange = new SOLVIZA.Windows.Forms.ucLabel();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.lblUpper = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            //
            // lblLower
            //
            this.lblLower.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lblLower.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lblLower.IsDefaultColorKey = false;
            this.lblLower.Location = new System.Drawing.Point(5, 180);
            this.lblLower.Name = "lblLower";
            this.lblLower.Size = new System.Drawing.Size(70, 50);
            this.lblLower.TabIndex = 10;
            this.lblLower.Text = "0%";
            this.lblLower.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Default;
            //
            // numericKeyPad
            //
            this.numericKeyPad.IsScientificNum = false;
            this.numericKeyPad.Location = new System.Drawing.Point(0, 450);
            this.numericKeyPad.Name = "numericKeyPad";
            this.numericKeyPad.Size = new System.Drawing.Size(480, 381);
            this.numericKeyPad.TabIndex = 8;
            this.numericKeyPad.OnPadEnter += new SOLVIZA.Windows.Forms.OnPadEnterEventHandler(this.numericKeyPad_OnPadEnter);
            //
            // textBoxLow
            //
            this.textBoxLow.Active = false;
            this.textBoxLow.DashBorder = false;
            this.textBoxLow.DelectEnble = true;
            this.textBoxLow.ForeColor = System.Drawing.Color.FromArgb(0, 56, 225);
            this.textBoxLow.InputIndex = -1;
            this.textBoxLow.Location = new System.Drawing.Point(82, 152);
            this.textBoxLow.MaxLength = 20;
            this.textBoxLow.Name = "textBoxLow";
            this.textBoxLow.Size = new System.Drawing.Size(278, 100);
            this.textBoxLow.TabIndex = 7;
            this.textBoxLow.Tapped += new System.EventHandler(this.textBoxLow_Click);
            //
            // textBoxHigh
            //
            this.textBoxHigh.Active = false;
            this.textBoxHigh.DashBorder = false;
            this.textBoxHigh.DelectEnble = true;
            this.textBoxHigh.ForeColor = System.Drawing.Color.FromArgb(0, 56, 225);
            this.textBoxHigh.InputIndex = -1;
            this.textBoxHigh.Location = new System.Drawing.Point(82, 253);
            this.textBoxHigh.MaxLength = 20;
            this.textBoxHigh.Name = "textBoxHigh";
            this.textBoxHigh.Size = new System.Drawing.Size(278, 100);
            this.textBoxHigh.TabIndex = 9;
            this.textBoxHigh.Tapped += new System.EventHandler(this.textBoxHigh_Click);
            //
            // btnUnit
            //
            this.btnUnit.AutoAdjustmentFont = true;
            this.btnUnit.CancelSelectedColor = false;
            this.btnUnit.IsDefaultColorKey = true;
            this.btnUnit.Location = new System.Drawing.Point(368, 152);
            this.btnUnit.Name = "btnUnit";
            this.btnUnit.Size = new System.Drawing.Size(98, 201);
            this.btnUnit.TabIndex = 12;
            this.btnUnit.TextHeight = 50;
            this.btnUnit.TextMarin = 0;
            this.btnUnit.TransParent = true;
            //
            // UnitCanChange
            //
            this.UnitCanChange.Border = true;
            this.UnitCanChange.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.UnitCanChange.IsDefaultColorKey = false;
            this.UnitCanChange.Location = new System.Drawing.Point(435, 152);
            this.UnitCanChange.Name = "UnitCanChange";
            this.UnitCanChange.Size = new System.Drawing.Size(30, 32);
            this.UnitCanChange.TabIndex = 11;
            this.UnitCanChange.Text = "-";
            this.UnitCanChange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Default;
            //
            // lblRange
            //
            this.lblRange.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblRange.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.lblRange.IsDefaultColorKey = false;
            this.lblRange.Location = new System.Drawing.Point(0, 382);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new System.Drawing.Size(477, 50);
            this.lblRange.TabIndex = 17;
            this.lblRange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Default;
            //
            // titleBar
            //
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.CancelRightCustom;
            this.titleBar.TabIndex = 16;
            //
            // lblUpper
            //
            this.lblUpper.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleRight;
            this.lblUpper.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lblUpper.IsDefaultColorKey = false;
            this.lblUpper.Location = new System.Drawing.Point(5, 287);
            this.lblUpper.Name = "lblUpper";
            this.lblUpper.Size = new System.Drawing.Size(70, 50);
            this.lblUpper.TabIndex = 19;
            this.lblUpper.Text = "100%";
            this.lblUpper.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Default;
            //
            // NumericRangeBox
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblRange);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lblLower);
            this.Controls.Add(this.numericKeyPad);
            this.Controls.Add(this.textBoxLow);
            this.Controls.Add(this.textBoxHigh);
            this.Controls.Add(this.UnitCanChange);
            this.Controls.Add(this.btnUnit);
            this.Controls.Add(this.lblUpper);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NumericRangeBox";
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 窗体标题
        /// </summary>
        public string Title
        {
            get { return this.titleBar.Title; }
            set { this.titleBar.Title = value; }
        }

        public int Decimals
        {
            get { return this.decimals; }
            set { this.decimals = value; }
        }

        public double LowLimit
        {
            get { return this.lowLimit; }
            set { this.lowLimit = value; }
        }

        public double HighLimit
        {
            get { return this.highLimit; }
            set { this.highLimit = value; }
        }

        public double Lower
        {
            get { return this.lower; }
            set
            {
                this.lower = value;
                // Formatting depends on Decimals, so Decimals must be set before Lower, as the
                // constructors do. FormEnterTapped writes the field directly, so parsing does not
                // rewrite the user's text.
                textBoxLow.Text = TextConverter.Format(lower, this.Decimals, false);
            }
        }

        public double Upper
        {
            get { return this.upper; }
            set
            {
                this.upper = value;
                // Same rule as Lower: Decimals must already hold the wanted precision.
                textBoxHigh.Text = TextConverter.Format(upper, this.Decimals, false);
            }
        }

        /// <summary>
        /// When true, a lower value greater than the upper value is rejected. Equal values are
        /// rejected either way.
        /// </summary>
        public bool IsLRVLessThanURV
        {
            get { return _IsLRVLessThanURV; }
            set { _IsLRVLessThanURV = value; }
        }

        public bool UnitVisible
        {
            get { return this.unitVisible; }
            set
            {
                if (this.unitVisible != value)
                {
                    this.unitVisible = value;
                }
                // The handler is removed before it is re-added, so setting this property
                // repeatedly never attaches btnUnit_Click more than once.
                this.btnUnit.Tapped -= new System.EventHandler(this.btnUnit_Click);
                if (this.unitVisible)
                    this.btnUnit.Tapped += new System.EventHandler(this.btnUnit_Click);
            }
        }

        /// <summary>
        /// 获取或设置量的单位。
        /// </summary>
        public XmasCE.Application.Core.Unit Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                // A null unit is ignored, so both the stored unit and the button text keep their
                // previous values.
                if (value != null)
                {
                    this.unit = value;
                    this.btnUnit.Text = unit.Name;
                }
            }
        }

        public bool IsScientificNum
        {
            get { return isScientificNum; }
            // Kept in step with the keypad so the keypad offers the same input mode this form
            // reports.
            set { this.isScientificNum = value; this.numericKeyPad.IsScientificNum = value; }
        }

        private string _rangeText = string.Empty;
        public string RangeText
        {
            get { return _rangeText; }
            set
            {
                // The label is redrawn only when the text actually changes.
                if (value != _rangeText)
                {
                    _rangeText = value;
                    lblRange.Text = _rangeText;
                }
            }
        }

        public NumericRangeBox(string title, double lower, double upper, double lowLimit, double highLimit, int decimals, XmasCE.Application.Core.Unit unit)
            : this(title, lower, upper, decimals, lowLimit, highLimit, false, unit, true, null)
        {
            // Both of these shorter constructors hide the unit button even though the unit still
            // appears in RangeText.
            this.btnUnit.Visible = false;
        }

        public NumericRangeBox(string title, double lower, double upper, double lowLimit, double highLimit, int decimals, bool lrvLessUrv, XmasCE.Application.Core.Unit unit)
            : this(title, lower, upper, decimals, lowLimit, highLimit, false, unit, lrvLessUrv, null)
        {
            this.btnUnit.Visible = false;
        }

        public NumericRangeBox(string title, double lower, double upper, int decimals, double lowLimit, double highLimit, bool unitCanChange, XmasCE.Application.Core.Unit unit, bool lrvLessUrv, NumericRangeBoxUnitHandler unitEditHandler)
        {
            this.AutoEnableToolBarKeyboardFunctions = false;

            this.InitializeComponent();
            this.SuspendLayout();

            lblRange.ForeColor = lblLower.ForeColor = lblUpper.ForeColor = SOLVIZA.Resources.ThemesManager.Theme.LabelForeClr;

            titleBar.Title = title;
            this.lowLimit = lowLimit;
            this.highLimit = highLimit;
            // Decimals is assigned before Lower and Upper because their setters format with it.
            Decimals = decimals;
            Lower = lower;
            Upper = upper;
            btnUnit.BorderWidth = 1;
            btnUnit.Border = true;
            btnUnit.BorderColor = Color.FromArgb(38, 38, 38);

            // Passing unitCanChange here attaches the unit button's click handler only when the
            // unit may be edited.
            this.UnitVisible = unitCanChange;

            titleBar.RightButton.Image = ImagesManager.General.Ok;
            titleBar.IsShowHome = false;

            if (!unitCanChange)
            {
                btnUnit.Active = false;
                btnUnit.Enabled = false;
                UnitCanChange.Visible = false;
            }

            UnitCanChange.Image = ImagesManager.General.EditSmall;
            UnitCanChange.IsDefaultColorKey = true;
            // unit must not be null here: the setter ignores null, and the next line reads
            // this.unit.Name.
            this.Unit = unit;
            // For example, limits 0 and 100 with a unit named "mA" give "(0~100)mA" below the text
            // boxes.
            RangeText = string.Format("({0}~{1}){2}", this.lowLimit, this.highLimit, this.unit.Name);

            IsLRVLessThanURV = lrvLessUrv;

            UnitClickHandle = unitEditHandler;

            textBoxLow.BorderColor = textBoxHigh.BorderColor = UnitCanChange.BorderColor = Color.FromArgb(38, 38, 38);

            textBoxLow.Focus();
            textBoxLow.Selected = true;
            textBoxLow.TextSelected = true;

            // The lower box has focus at start, so keypad input goes to it until the user taps the
            // upper box.
            numericKeyPad.OnPadKeyPressed += new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxLow_OnPadKeyPressed);

            this.ResumeLayout(false);

            // This copies the dialog result as it is now; FormEnterTapped copies it again after a
            // successful check. Tapping the right button runs the same check as the keypad's enter
            // key.
            titleBar.RightButton.DialogResult = this.DialogResult;
            titleBar.RightButton.Tapped += new System.EventHandler(this.numericKeyPad_OnPadEnter);
        }

        /// <summary>
        /// Takes a plain unit name instead of a Unit object. The unit field stays null, so the Unit
        /// property returns null unless it is set later, and the range text has no unit suffix.
        /// </summary>
        public NumericRangeBox(string title, double lower, double upper, int decimals, double lowLimit, double highLimit, bool unitCanChange, string unitName, bool lrvLessUrv, NumericRangeBoxUnitHandler unitEditHandler)
        {
            this.AutoEnableToolBarKeyboardFunctions = false;

            this.InitializeComponent();
            this.SuspendLayout();

            lblRange.ForeColor = lblLower.ForeColor = lblUpper.ForeColor = SOLVIZA.Resources.ThemesManager.Theme.LabelForeClr;

            titleBar.Title = title;
            this.lowLimit = lowLimit;
            this.highLimit = highLimit;
            Decimals = decimals;
            Lower = lower;
            Upper = upper;
            btnUnit.BorderWidth = 1;
            btnUnit.Border = true;
            btnUnit.BorderColor = Color.FromArgb(38, 38, 38);
            this.UnitVisible = unitCanChange;

            titleBar.RightButton.Image = ImagesManager.General.Ok;

            if (!unitCanChange)
            {
                btnUnit.Active = false;
                btnUnit.Enabled = false;
                UnitCanChange.Visible = false;
            }

            UnitCanChange.IsDefaultColorKey = true;
            UnitCanChange.Image = ImagesManager.General.EditSmall;
            this.RangeText = string.Format("({0}~{1})", this.lowLimit, this.highLimit);
            // The name is written straight to the button; the Unit setter is not used.
            this.btnUnit.Text = unitName;
            this.btnUnit.AutoAdjustmentFont = true;

            IsLRVLessThanURV = lrvLessUrv;

            UnitClickHandle = unitEditHandler;

            textBoxLow.BorderColor = textBoxHigh.BorderColor = UnitCanChange.BorderColor = Color.FromArgb(38, 38, 38);

            textBoxLow.Focus();
            textBoxLow.Selected = true;

            numericKeyPad.OnPadKeyPressed += new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxLow_OnPadKeyPressed);

            this.ResumeLayout(false);

            titleBar.RightButton.DialogResult = this.DialogResult;
            titleBar.RightButton.Tapped += new System.EventHandler(this.numericKeyPad_OnPadEnter);
        }

        /// <summary>
        /// Counts the digits of the absolute value, leaving out the decimal point. For example,
        /// 12.345 gives "12.345", which splits into "12" and "345", so the result is 2 + 3 = 5. The
        /// split uses '.', while ToString uses the current culture. With a different decimal
        /// separator, or with exponent notation, the separator and exponent characters are counted
        /// as well.
        /// </summary>
        private int GetDigits(double value)
        {
            string valueAbs = Math.Abs(value).ToString();
            if (valueAbs.Contains("."))
            {
                string[] Values = valueAbs.Split('.');
                return Values[0].Length + Values[1].Length;
            }
            else
            {
                return valueAbs.Length;
            }
        }

        private void txtBoxLow_OnPadKeyPressed(string value, Keys key)
        {
            // Exactly one of these two keypad handlers is attached at a time, so each key press
            // lands in a single box.
            textBoxLow.InputChar(value.ToString());
        }

        private void txtBoxHigh_OnPadKeyPressed(string value, Keys key)
        {
            textBoxHigh.InputChar(value);
        }
        private void btnUnit_Click(object sender, EventArgs e)
        {
            if (UnitClickHandle != null)
            {
                UnitClickHandle(this, btnUnit, Unit);
                // Shows the unit's name again after the handler runs, so the button reflects
                // whatever Unit the handler set on this form.
                if (Unit != null) btnUnit.Text = Unit.Name;
            }
        }

        private void numericKeyPad_OnPadEnter(object sender, EventArgs e)
        {
            // The keypad's enter key and the title bar's right button both end up in the same
            // check.
            this.FormEnterTapped();
        }

        private void textBoxLow_Click(object sender, EventArgs e)
        {
            textBoxLow.Focus();
            textBoxLow.Selected = true;
            textBoxHigh.TextSelected = false;
            textBoxHigh.Selected = false;
            // Both handlers are removed before the low one is added back. This keeps exactly one
            // subscription, so repeated taps do not enter each character twice.
            numericKeyPad.OnPadKeyPressed -= new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxHigh_OnPadKeyPressed);
            numericKeyPad.OnPadKeyPressed -= new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxLow_OnPadKeyPressed);
            numericKeyPad.OnPadKeyPressed += new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxLow_OnPadKeyPressed);
        }

        private void textBoxHigh_Click(object sender, EventArgs e)
        {
            textBoxHigh.Focus();
            textBoxHigh.Selected = true;
            textBoxLow.TextSelected = false;
            textBoxLow.Selected = false;
            // The same removal and re-add as for the lower box, but routed to the upper box.
            numericKeyPad.OnPadKeyPressed -= new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxLow_OnPadKeyPressed);
            numericKeyPad.OnPadKeyPressed -= new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxHigh_OnPadKeyPressed);
            numericKeyPad.OnPadKeyPressed += new SOLVIZA.Windows.Forms.OnKeyboardClickEventHander(txtBoxHigh_OnPadKeyPressed);
        }

        protected override void FormEnterTapped()
        {
            if (TextConverter.IsScienticNumber(textBoxLow.Text))
            {
                try
                {
                    // Text that fails the number check or throws while parsing becomes NaN instead
                    // of raising an error. The later limit checks then decide how NaN is handled.
                    this.lower = double.Parse(textBoxLow.Text);
                }
                catch
                {
                    this.lower = double.NaN;
                }
            }
            else
                this.lower = double.NaN;
            if (TextConverter.IsScienticNumber(textBoxHigh.Text))
            {
                try
                {
                    this.upper = double.Parse(textBoxHigh.Text);
                }
                catch
                {
                    this.upper = double.NaN;
                }
            }
            else
                this.upper = double.NaN;

            // These values come from the fields just parsed above; the property getters return
            // them unchanged.
            double[] value = new double[] { this.Lower, this.Upper };
            if (value.Length == 2)
            {
                if (Validating != null)
                {

                    // When the delegate rejects the pair, the error is always shown on the lower
                    // box.
                    if (Validating())
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        Sound.Error();
                        textBoxLow.SetError();
                        textBoxLow.TextSelected = true;
                    }
                }
                else
                {
                    // The limits are rounded to Decimals before comparing. For example, HighLimit
                    // 99.99951 with Decimals 3 rounds to 100, so an entry of 100 is accepted.
                    if (TextConverter.IsGreaterEqual(value[0], Math.Round(LowLimit, Decimals))
                        && TextConverter.IsLessEqual(value[0], Math.Round(HighLimit, Decimals))
                        && TextConverter.IsGreaterEqual(value[1], Math.Round(LowLimit, Decimals))
                        && TextConverter.IsLessEqual(value[1], Math.Round(HighLimit, Decimals)))
                    {
                        // With limits 0 and 100: 20 and 80 are accepted; 50 and 50 are always
                        // rejected; 80 and 20 are rejected only when IsLRVLessThanURV is true.
                        if ((IsLRVLessThanURV && value[0] > value[1]) || value[0] == value[1])
                        {
                            Sound.Error();
                            textBoxLow.SetError();
                            textBoxLow.TextSelected = true;
                        }
                        else
                        {
                            this.DialogResult = DialogResult.OK;
                            // The OK result is copied to the right button as well, so tapping it
                            // closes the dialog with OK.
                            titleBar.RightButton.DialogResult = this.DialogResult;
                        }
                    }
                    else if (value[0] >= lowLimit && value[0] <= highLimit)
                    {
                        Sound.Error();
                        textBoxHigh.SetError();
                        textBoxHigh.TextSelected = true;
                        // Calling the tap handler moves keypad input to the flagged box so the
                        // user can correct it at once.
                        textBoxHigh_Click(textBoxHigh, new EventArgs());
                        textBoxHigh.ReDrawCaret(new ucTextBox.DrawCaretDelegate(delegate() { }));
                    }
                    else
                    {
                        Sound.Error();
                        textBoxLow.SetError();
                        textBoxLow.TextSelected = true;
                        // The lower box is flagged and keypad input moves to it. For example, with
                        // limits 0 and 100, entering -5 and 80 ends up here.
                        textBoxLow_Click(textBoxLow, new EventArgs());
                        textBoxLow.ReDrawCaret(new ucTextBox.DrawCaretDelegate(delegate() { }));
                    }
                }
            }
            else if (!TextConverter.IsScienticNumber(textBoxLow.Text))
            {
                Sound.Error();
                textBoxLow.SetError();
                textBoxLow.TextSelected = true;
            }
            else if (!TextConverter.IsScienticNumber(textBoxHigh.Text))
            {
                Sound.Error();
                textBoxHigh.SetError();
                textBoxHigh.TextSelected = true;
            }
        }
    }
}
