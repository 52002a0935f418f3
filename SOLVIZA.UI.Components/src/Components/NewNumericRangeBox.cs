/*
 * A full-screen dialog where the user types the lower and upper values of a range on an on-screen
 * numeric keypad, and it closes with OK only when the pair passes validation. Every constructor
 * and SetNumericRangeBox round the permitted limits to their display decimals, fill both text
 * boxes and build a caption showing the limits and unit name. Tapping a text box rewires the
 * keypad's key event so keystrokes reach only that box. Both the title bar OK button and keypad
 * Enter run FormEnterTapped. It parses both boxes into lower and upper, then either uses a
 * caller-supplied Validating delegate or checks the limits and ordering itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using XmasCE.IO.Log;
using SOLVIZA.Module;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.UI.Components.Components
{
	/// <summary>
	/// Dialog for entering a numeric range.
	/// </summary>
	public class NewNumericRangeBox : ucForm
	{
		#region title bar properties
		/// <summary>
		/// Get/Set Box title
		/// </summary>
		public string Title
		{
			get
			{
				return titleBar.Title;
			}
			set
			{
				titleBar.Title = value;
			}
		}

		/// <summary>
		/// Used both to round LowLimit when it is stored and to format it in the range caption; it
		/// stays 3 until a constructor or SetNumericRangeBox assigns it.
		/// </summary>
		private int _LowLimitDisplayDecimals = 3;
		/// <summary>
		/// Gets the number of decimals used for the low limit.
		/// </summary>
		public int LowLimitDisplayDecimals
		{
			get
			{
				return _LowLimitDisplayDecimals;
			}
			private set
			{
				_LowLimitDisplayDecimals = value;
			}
		}

		private int _HighLimitDisplayDecimals = 3;
		/// <summary>
		/// Gets the number of decimals used for the high limit.
		/// </summary>
		public int HighLimitDisplayDecimals
		{
			get
			{
				return _HighLimitDisplayDecimals;
			}
			private set
			{
				_HighLimitDisplayDecimals = value;
			}
		}

		/// <summary>
		/// Starts at double.MinValue, but every constructor and SetNumericRangeBox replace it with
		/// the rounded caller limit, which the caption and FormEnterTapped's range check then use.
		/// </summary>
		private double lowLimit = double.MinValue;
		/// <summary>
		/// Gets the lowest allowed value.
		/// </summary>
		public double LowLimit
		{
			get
			{
				return lowLimit;
			}
			private set
			{
				lowLimit = value;
			}
		}

		private double highLimit = double.MaxValue;
		/// <summary>
		/// Gets the highest allowed value.
		/// </summary>
		public double HighLimit
		{
			get
			{
				return highLimit;
			}
			private set
			{
				highLimit = value;
			}
		}

		/// <summary>
		/// Starts as the caller's value, then FormEnterTapped overwrites it with the parsed low
		/// text, or NaN when that text is not a number; callers read the result through Lower.
		/// </summary>
		private double lower;
        /// <summary>
        /// Gets the lower value of Range.
        /// </summary>
		public double Lower
        {
            get
            {
				return lower;
            }
            private set
            {
				lower = value;
            }
		}

		private double upper;
        /// <summary>
        /// Gets the upper value of Range.
        /// </summary>
        public double Upper
        {
            get
            {
				return upper;
            }
            private set
            {
				upper = value;
            }
        }

		/// <summary>
		/// When true, FormEnterTapped also rejects a lower value that compares above the upper one;
		/// equal values are rejected either way.
		/// </summary>
		private bool _IsLRVLessThanURV = false;
		/// <summary>
		/// Gets/Sets whether the lower value must not exceed the upper value.
		/// </summary>
		public bool IsLRVLessThanURV
		{
			get
			{
				return _IsLRVLessThanURV;
			}
			set
			{
				_IsLRVLessThanURV = value;
			}
		}
		#endregion

		#region Pattern Off Mode properties
		/// <summary>
		/// When set, FormEnterTapped uses only this delegate's answer instead of the limit and
		/// ordering checks. It takes no arguments, so it reads the already parsed Lower and Upper.
		/// </summary>
		public ValidatingHandle Validating = null;

		private bool unitVisible = false;
		/// <summary>
		/// Indicate whether the unit can be changed
		/// </summary>
		public bool UnitVisible
		{
			get
			{
				return unitVisible;
			}
			set
			{
				if (unitVisible != value)
					unitVisible = value;
				// Removing before adding keeps at most one btnUnit_Click subscription, even when
				// the setter runs several times with true.
				btnUnit.Tapped -= new EventHandler(btnUnit_Click);
				if (unitVisible)
					btnUnit.Tapped += new EventHandler(btnUnit_Click);
			}
		}

		private XmasCE.Application.Core.Unit unit;
		/// <summary>
		/// Gets or Set the unit
        /// </summary>
		public XmasCE.Application.Core.Unit Unit
        {
            get
            {
				return unit;
            }
            set
            {
				// A null unit is ignored, so the previous unit, button text and caption stay as
				// they were.
				if (value != null)
                {
					unit = value;
					btnUnit.Text = unit.Name;

					// The caption has the shape "(low~high)" followed by the unit name, with each
					// limit formatted with its own display decimals.
					RangeText = $"({TextConverter.Format(lowLimit, LowLimitDisplayDecimals, false)}~{TextConverter.Format(highLimit, HighLimitDisplayDecimals, false)}){ unit.Name }";
                }
            }
        }

		private bool isScientificNum = false;
		/// <summary>
		/// Gets or Set whether scientific numbers can be entered
		/// </summary>
		public bool IsScientificNum
		{
			get
			{
				return isScientificNum;
			}
			set
			{
				isScientificNum = value;
				// Keeps the keypad's scientific-entry mode in step with this dialog's setting.
				numericKeyPad.IsScientificNum = value;
			}
		}

		/// <summary>
		/// btnUnit_Click invokes this with the dialog, the button and the current Unit. The handler
		/// may replace Unit through the public setter, and btnUnit_Click then reads it back.
		/// </summary>
		public NewNumericRangeBoxUnitHandler UnitClickHandle = null;
		/// <summary>
		/// These two flags record which box gets keypad input. They change only inside the box
		/// click handlers, where they decide whether a box's text gets selected on a switch.
		/// </summary>
		private bool isFocusedTextLow = true;
		private bool isFocusedTextHigh = false;

		/// <summary>
		/// Gets or Sets Value Range
		/// </summary>
		private string _rangeText = string.Empty;
		public string RangeText
		{
			get
			{
				return _rangeText;
			}
			private set
			{
				// The label is rewritten only when the caption actually changes.
				if (value != _rangeText)
				{
					_rangeText = value;
					lblRange.Text = _rangeText;
				}
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Chains to the general-decimals constructor with the ordering check on, no unit edit
		/// handler and the unit button hidden. Note that decimals moves ahead of the limits in the
		/// chained call.
		/// </summary>
		public NewNumericRangeBox(string title, double lower, double upper, double lowLimit, double highLimit, int decimals, Unit unit)
			: this(title, lower, upper, decimals, lowLimit, highLimit, false, unit, true, null)
		{
			btnUnit.Visible = false;
		}

		/// <summary>
		/// Same as the constructor above, except the caller chooses whether lower may exceed upper.
		/// </summary>
		public NewNumericRangeBox(string title, double lower, double upper, double lowLimit, double highLimit, int decimals, bool lrvLessUrv, Unit unit)
			: this(title, lower, upper, decimals, lowLimit, highLimit, false, unit, lrvLessUrv, null)
		{
			btnUnit.Visible = false;
		}

		/// <summary>
		/// Formats both starting values with generalDecimals for the text boxes and uses those
		/// decimals for both limits.
		/// </summary>
		public NewNumericRangeBox(string title, double lower, double upper, int generalDecimals, double lowLimit, double highLimit, bool unitCanChange, Unit unit, bool lrvLessUrv, NewNumericRangeBoxUnitHandler unitEditHandler)
			: this(title, lower, upper,
					TextConverter.Format(lower, generalDecimals, false),
					TextConverter.Format(upper, generalDecimals, false),
					lowLimit, highLimit, generalDecimals, generalDecimals, unitCanChange, unit, lrvLessUrv, unitEditHandler)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NewNumericRangeBox" /> class.
		/// </summary>
		public NewNumericRangeBox(string title, double lower, double upper, string lowerText, string upperText, double lowLimit, double highLimit, int lowLimitDisplayDecimals, int highLimitDisplayDecimals, bool unitCanChange, Unit unit, bool lrvLessUrv, NewNumericRangeBoxUnitHandler unitEditHandler)
		{
			// Disable Auto ToolBar Keyboard Functions
			AutoEnableToolBarKeyboardFunctions = false;
			// Must run before any control is touched, because it creates every control used below.
			InitializeComponent();
			this.SuspendLayout();
			lblRange.ForeColor = ThemesManager.Theme.LabelForeClr;
			titleBar.Title = title;
			LowLimitDisplayDecimals = lowLimitDisplayDecimals;
			HighLimitDisplayDecimals = highLimitDisplayDecimals;

			// The low limit goes through Helper.Ceiling and the high limit through Helper.Floor at
			// their display decimals. These rounded values are what the caption shows and what the
			// range check compares against.
			this.lowLimit = Helper.Ceiling(lowLimit, LowLimitDisplayDecimals);
			this.highLimit = Helper.Floor(highLimit, HighLimitDisplayDecimals);
			Lower = lower;
			Upper = upper;
			textBoxHigh.Text = upperText;
			textBoxHigh.BackColor = ThemesManager.Theme.NumericBoxTextBoxBackClr;
			textBoxLow.Text = lowerText;
			textBoxLow.BackColor = ThemesManager.Theme.NumericBoxTextBoxBackClr;
			btnUnit.BorderWidth = 1;
			btnUnit.Border = true;
			btnUnit.BorderColor = Color.FromArgb(38, 38, 38);
			// Subscribes btnUnit_Click only when the unit may change; otherwise tapping the button
			// does nothing.
			UnitVisible = unitCanChange;
			titleBar.RightButton.Image = ImagesManager.General.Ok;
			if (!unitCanChange)
			{
				btnUnit.Active = false;
				btnUnit.Enabled = false;
				UnitCanChange.Visible = false;
			}
			UnitCanChange.Border = false;
			UnitCanChange.Image = ImagesManager.General.EditSmall;
			UnitCanChange.IsDefaultColorKey = true;
			// The Unit setter also sets the button text and caption, but only for a non-null unit.
			// The next line rebuilds the caption with ?. so that a null unit still gets a caption
			// without a unit name.
			Unit = unit;
			
			RangeText = $"({TextConverter.Format(this.lowLimit, LowLimitDisplayDecimals, false)}~{TextConverter.Format(this.highLimit, HighLimitDisplayDecimals, false)}){ this.unit?.Name }";
			IsLRVLessThanURV = lrvLessUrv;
			UnitClickHandle = unitEditHandler;

			textBoxLow.BorderColor = textBoxHigh.BorderColor = Color.FromArgb(38, 38, 38);
			UnitCanChange.BorderColor = Color.FromArgb(38, 38, 38);

			// The low box starts active, matching isFocusedTextLow's initial true and the keypad
			// subscription added below.
			textBoxLow.Focus();
			textBoxLow.Selected = true;
			textBoxLow.TextSelected = true;

			numericKeyPad.OnPadKeyPressed += new OnKeyboardClickEventHander(txtBoxLow_OnPadKeyPressed);
			this.ResumeLayout(false);
			titleBar.RightButton.DialogResult = DialogResult;

			// The OK button runs the same validation as keypad Enter, which InitializeComponent
			// wires to numericKeyPad_OnPadEnter.
			titleBar.RightButton.Tapped += new EventHandler(numericKeyPad_OnPadEnter);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NewNumericRangeBox" /> class.
		/// </summary>

		public NewNumericRangeBox(string title, double lower, double upper, int generalDecimals, double lowLimit, double highLimit, bool unitCanChange, string unitName, bool lrvLessUrv, NewNumericRangeBoxUnitHandler unitEditHandler)
		{
			// Disable Auto ToolBar Keyboard Functions
			AutoEnableToolBarKeyboardFunctions = false;
			// This constructor takes only a unit name, so the Unit field stays null. The button
			// shows the name as plain text, and btnUnit_Click cannot refresh it after a unit edit.
			InitializeComponent();
			this.SuspendLayout();
			lblRange.ForeColor = ThemesManager.Theme.LabelForeClr;
			titleBar.Title = title;
			LowLimitDisplayDecimals = HighLimitDisplayDecimals = generalDecimals;
			this.lowLimit = Helper.Ceiling(lowLimit, LowLimitDisplayDecimals);
			this.highLimit = Helper.Floor(highLimit, HighLimitDisplayDecimals);
			Lower = lower;
			Upper = upper;
			textBoxHigh.Text = TextConverter.Format(upper, generalDecimals, false);
			textBoxLow.Text = TextConverter.Format(lower, generalDecimals, false);
			btnUnit.BorderWidth = 1;
			btnUnit.Border = true;
			btnUnit.BorderColor = Color.FromArgb(38, 38, 38);
			UnitVisible = unitCanChange;
			titleBar.RightButton.Image = ImagesManager.General.Ok;
			if (!unitCanChange)
			{
				btnUnit.Active = false;
				btnUnit.Enabled = false;
				UnitCanChange.Visible = false;
			}
			UnitCanChange.Border = false;
			UnitCanChange.IsDefaultColorKey = true;
			UnitCanChange.Image = ImagesManager.General.EditSmall;
			// No unit name is appended here; the unit appears only on the button.
			RangeText = $"({TextConverter.Format(this.lowLimit, LowLimitDisplayDecimals, false)}~{TextConverter.Format(this.highLimit, HighLimitDisplayDecimals, false)})";
			btnUnit.Text = unitName;
			btnUnit.AutoAdjustmentFont = true;
			IsLRVLessThanURV = lrvLessUrv;
			UnitClickHandle = unitEditHandler;

			textBoxLow.BorderColor = textBoxHigh.BorderColor = Color.FromArgb(38, 38, 38);
			UnitCanChange.BorderColor = Color.FromArgb(38, 38, 38);

			textBoxLow.Focus();
			// Unlike the other full constructor, this one does not preselect the low box text.
			textBoxLow.Selected = true;

			numericKeyPad.OnPadKeyPressed += new OnKeyboardClickEventHander(txtBoxLow_OnPadKeyPressed);
			this.ResumeLayout(false);
			titleBar.RightButton.DialogResult = DialogResult;

			titleBar.RightButton.Tapped += new EventHandler(numericKeyPad_OnPadEnter);
		}
		#endregion

		#region Pattern Off Event handle
		void txtBoxLow_OnPadKeyPressed(string value, Keys key)
		{
			// Keypad keys go into the low box at its current input position; the key code is not
			// used.
			textBoxLow.InputChar(value.ToString());
        }

		void txtBoxHigh_OnPadKeyPressed(string value, Keys key)
		{
			textBoxHigh.InputChar(value);
		}

        void btnUnit_Click(object sender, EventArgs e)
		{
			// Without a handler, tapping the unit button has no effect.
			if (UnitClickHandle != null)
			{
				UnitClickHandle(this, btnUnit, Unit);
				// Reads Unit again after the handler so the button shows any unit the handler
				// assigned.
				if (Unit != null)
					btnUnit.Text = Unit.Name;
			}
		}

		void numericKeyPad_OnPadEnter(object sender, EventArgs e)
		{
			FormEnterTapped();
        }

        void textBoxLow_Click(object sender, EventArgs e)
        {
			// Text gets selected only when focus moves over from the high box, so tapping the
			// already active box keeps the caret where it is.
			if (isFocusedTextHigh)
            {
				isFocusedTextHigh = false;
				isFocusedTextLow = true;
				textBoxLow.TextSelected = true;
			}

			textBoxLow.Focus();
			textBoxLow.Selected = true;
			textBoxHigh.TextSelected = false;
			textBoxHigh.Selected = false;

			// Both handlers are removed before the low one is added back, so keystrokes reach only
			// the low box and repeated taps never stack subscriptions.
			numericKeyPad.OnPadKeyPressed -= new OnKeyboardClickEventHander(this.txtBoxHigh_OnPadKeyPressed);
			numericKeyPad.OnPadKeyPressed -= new OnKeyboardClickEventHander(this.txtBoxLow_OnPadKeyPressed);
			numericKeyPad.OnPadKeyPressed += new OnKeyboardClickEventHander(this.txtBoxLow_OnPadKeyPressed);
		}

		void textBoxHigh_Click(object sender, EventArgs e)
        {
			// Mirrors textBoxLow_Click: selection happens only on a switch, and the keypad is left
			// wired to the high box alone.
			if (isFocusedTextLow)
            {
				isFocusedTextHigh = true;
				isFocusedTextLow = false;
				textBoxHigh.TextSelected = true;
			}

			textBoxHigh.Focus();
			textBoxHigh.Selected = true;
			textBoxLow.TextSelected = false;
			textBoxLow.Selected = false;

			numericKeyPad.OnPadKeyPressed -= new OnKeyboardClickEventHander(this.txtBoxLow_OnPadKeyPressed);
			numericKeyPad.OnPadKeyPressed -= new OnKeyboardClickEventHander(this.txtBoxHigh_OnPadKeyPressed);
			numericKeyPad.OnPadKeyPressed += new OnKeyboardClickEventHander(this.txtBoxHigh_OnPadKeyPressed);
		}
        #endregion

		#region Public Method

		/// <summary>
		/// Reuses an open dialog with new values, formatting both starting values and both limits
		/// with the same decimals.
		/// </summary>
		public void SetNumericRangeBox(double lower, double upper, int generalDecimals, double lowLimit, double highLimit, Unit unit)
		{
			SetNumericRangeBox(lower, upper, TextConverter.Format(lower, generalDecimals, false), TextConverter.Format(upper, generalDecimals, false)
				, lowLimit, highLimit, generalDecimals, generalDecimals, unit);
		}

		/// <summary>
		/// Repeats the constructor's rounding and caption rules, then repaints so the new texts and
		/// caption show at once.
		/// </summary>
		public void SetNumericRangeBox(double lower, double upper, string lowerText, string upperText, double lowLimit, double highLimit, int lowLimitDisplayDecimals, int highLimitDisplayDecimals, Unit unit)
		{
			LowLimitDisplayDecimals = lowLimitDisplayDecimals;
			HighLimitDisplayDecimals = highLimitDisplayDecimals;

			this.lowLimit = Helper.Ceiling(lowLimit, LowLimitDisplayDecimals);
			this.highLimit = Helper.Floor(highLimit, HighLimitDisplayDecimals);
			Lower = lower;
			Upper = upper;
			textBoxHigh.Text = upperText;
			textBoxLow.Text = lowerText;
			// A null unit keeps the previous one, so the caption built next still carries the old
			// unit name.
			Unit = unit;
			RangeText = $"({TextConverter.Format(this.lowLimit, LowLimitDisplayDecimals, false)}~{TextConverter.Format(this.highLimit, HighLimitDisplayDecimals, false)}){ this.unit?.Name }";
			Refresh();
		}
		#endregion

		#region Handler
		/// <summary>
		/// When Value acceptable
		/// </summary>
		protected override void FormEnterTapped()
		{
			// Text that fails the scientific-number test, or that double.Parse rejects, becomes
			// NaN. The fields are written directly, so Lower and Upper return these parsed values
			// from now on.
			if (TextConverter.IsScienticNumber(textBoxLow.Text))
			{
				try
				{
					lower = Double.Parse(textBoxLow.Text);
				}
				catch
				{
					lower = Double.NaN;
				}
			}
			else lower = Double.NaN;
			if (TextConverter.IsScienticNumber(textBoxHigh.Text))
			{
				try
				{
					upper = Double.Parse(textBoxHigh.Text);
				}
				catch
				{
					upper = Double.NaN;
				}
			}
			else upper = Double.NaN;
			// Snapshot of the freshly parsed pair that the checks below compare.
			double[] newV = new double[] { this.Lower, this.Upper };
			if (newV.Length == 2)
			{
				if (Validating != null)
				{
					// With a custom validator, a failure always marks the low box in error,
					// whichever value was at fault.
					if (Validating())
					{
						DialogResult = System.Windows.Forms.DialogResult.OK;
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
					// Each value is checked against the rounded limits with their display
					// decimals.
					bool lower = TextConverter.IsValueInRange(newV[0], LowLimit, HighLimit, LowLimitDisplayDecimals, HighLimitDisplayDecimals);
					bool upper = TextConverter.IsValueInRange(newV[1], LowLimit, HighLimit, LowLimitDisplayDecimals, HighLimitDisplayDecimals);
					if (lower && upper)
					{
						int result = TextConverter.Compare(newV[0], newV[1]);
						// A Compare result of 0 is always rejected. A positive result is rejected
						// only when IsLRVLessThanURV is set, so without it a reversed pair is
						// accepted.
						if (result == 0 || IsLRVLessThanURV && result > 0)
						{
							Sound.Error();
							textBoxLow.SetError();
							textBoxLow.TextSelected = true;
						}
						else
						{
							// Setting DialogResult to OK ends a dialog shown modally, and the OK
							// button is given the same result.
							DialogResult = System.Windows.Forms.DialogResult.OK;
							titleBar.RightButton.DialogResult = DialogResult;
						}
					}
					else if (!lower)
					{
						Sound.Error();
						textBoxLow.SetError();
						textBoxLow.TextSelected = true;
						// Re-running the tap handler moves keypad input to the rejected box so the
						// user can correct it straight away. When both values are out of range,
						// the low box is reported first.
						textBoxLow_Click(textBoxLow, new EventArgs());
						textBoxLow.ReDrawCaret(() => { });
					}
					else
					{
						Sound.Error();
						textBoxHigh.SetError();
						textBoxHigh.TextSelected = true;
						textBoxHigh_Click(textBoxHigh, new EventArgs());
						textBoxHigh.ReDrawCaret(() => { });
					}
				}
			}
			else
			{
				if (!TextConverter.IsScienticNumber(textBoxLow.Text))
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
		#endregion

		#region Controls
		protected SOLVIZA.Windows.Forms.ucLabel lblLower;

		protected SOLVIZA.Windows.Forms.ucNumericKeyPad numericKeyPad;

		protected SOLVIZA.Windows.Forms.ucTextBox textBoxLow;

		protected SOLVIZA.Windows.Forms.ucTextBox textBoxHigh;

		/// <summary>
		/// Shows the unit name; it reacts to taps only while UnitVisible has subscribed
		/// btnUnit_Click.
		/// </summary>
		protected ucUnitButton btnUnit;

		private ucTitleBar titleBar;

		/// <summary>
		/// Holds the small edit icon next to the unit button and is hidden when the unit cannot
		/// change.
		/// </summary>
		protected SOLVIZA.Windows.Forms.ucLabel UnitCanChange;

		private SOLVIZA.Windows.Forms.ucLabel lblRange;

		protected SOLVIZA.Windows.Forms.ucLabel lblUpper;
		#endregion

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Disposes the designer component container, if any, before the base form releases its own
		/// resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblLower = new SOLVIZA.Windows.Forms.ucLabel();
			this.numericKeyPad = new SOLVIZA.Windows.Forms.ucNumericKeyPad();
			this.textBoxLow = new SOLVIZA.Windows.Forms.ucTextBox();
			this.textBoxHigh = new SOLVIZA.Windows.Forms.ucTextBox();
			this.btnUnit = new ucUnitButton();
			this.UnitCanChange = new SOLVIZA.Windows.Forms.ucLabel();
			this.lblRange = new SOLVIZA.Windows.Forms.ucLabel();
			this.titleBar = new ucTitleBar();
			this.lblUpper = new SOLVIZA.Windows.Forms.ucLabel();
			this.SuspendLayout();
			// 
			// lblLower
			// 
			this.lblLower.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
			this.lblLower.ForeColor = ThemesManager.Theme.AccentColor;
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
			this.numericKeyPad.OnPadEnter += new OnPadEnterEventHandler(this.numericKeyPad_OnPadEnter);
			// 
			// textBoxLow
			// 
			this.textBoxLow.Active = false;
			this.textBoxLow.DashBorder = false;
			this.textBoxLow.DelectEnble = true;
			this.textBoxLow.InputIndex = -1;
			this.textBoxLow.Location = new System.Drawing.Point(82, 152);
			this.textBoxLow.MaxLength = 10;
			this.textBoxLow.Name = "textBoxLow";
			this.textBoxLow.Size = new System.Drawing.Size(278, 100);
			this.textBoxLow.TabIndex = 0;
			this.textBoxLow.Tapped += new EventHandler(this.textBoxLow_Click);
			// 
			// textBoxHigh
			// 
			this.textBoxHigh.Active = false;
			this.textBoxHigh.DashBorder = false;
			this.textBoxHigh.DelectEnble = true;
			this.textBoxHigh.InputIndex = -1;
			this.textBoxHigh.Location = new System.Drawing.Point(82, 253);
			this.textBoxHigh.MaxLength = 10;
			this.textBoxHigh.Name = "textBoxHigh";
			this.textBoxHigh.Size = new System.Drawing.Size(278, 100);
			this.textBoxHigh.TabIndex = 0;
			this.textBoxHigh.Tapped += new EventHandler(this.textBoxHigh_Click);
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
			this.UnitCanChange.Location = new System.Drawing.Point(435, 153);
			this.UnitCanChange.Name = "UnitCanChange";
			this.UnitCanChange.Size = new System.Drawing.Size(30, 32);
			this.UnitCanChange.TabIndex = 11;
			this.UnitCanChange.Text = "";
			this.UnitCanChange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Default;
			// 
			// lblRange
			// 
			this.lblRange.Alignment = SOLVIZA.Windows.Forms.Alignment.BottomCenter;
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
			this.titleBar.Style = TitleBarStyle.CancelRightCustom;
			this.titleBar.TabIndex = 16;
			// 
			// lblUpper
			// 
			this.lblUpper.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
			this.lblUpper.ForeColor = ThemesManager.Theme.AccentColor;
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
	}
}
