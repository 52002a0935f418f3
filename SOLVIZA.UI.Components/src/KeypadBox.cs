/*
 * Shows a full-screen text-entry dialog made of a title bar with cancel and OK buttons, a text
 * box, a candidate strip and an on-screen keypad. The constructor connects the keypad events to
 * this form. Typed characters go into the text box, or into the candidate strip while Chinese
 * input is active, and tapping a candidate inserts the chosen string. Keypad enter or the OK
 * button accepts the text unless it trims to empty while IsEmptyable is false. Language switching
 * is enabled only on a Simplified Chinese system when the caller requests it, and input always
 * starts in English.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Components
{
	public class KeypadBox : ucForm
	{

		#region "Fields"

		private ucKeypad keyPad;
		private ucTextBox keypadTextBox;
		private bool _isSupportLanguageChange = false;
		private bool _isChineseInput = false;
		private bool _isMultiLine = false;

        private ucCondidate liCondidate;

		private bool _isUsedChinese = false;
        private ucTitleBar titleBar;
        /// <summary>
        /// Defaults to false, so blank or whitespace-only text is rejected when the user confirms.
        /// </summary>
        private bool isEmptyable = false;

        public bool IsEmptyable
        {
            get { return isEmptyable; }
            set { isEmptyable = value; }
        }

		#endregion

        #region "Properties"

        public string PadText
        {
            get { return this.keypadTextBox.Text; }
            set
            {
                this.keypadTextBox.Text = value;
                this.keypadTextBox.TextSelected = true;
            }
        }
        public string Title
        {
            get { return this.titleBar.Title; }
            set { this.titleBar.Title = value; }
        }
        public int MaxLength
        {
            get { return this.keypadTextBox.MaxLength; }
            set { this.keypadTextBox.MaxLength = value; }
        }
        public bool TextSelected
        {
            get { return this.keypadTextBox.TextSelected; }
            set { this.keypadTextBox.TextSelected = value; }
        }

        #endregion


		#region "Constructor"

		//default constructor
		public KeypadBox()
            : this(true, false)
        {

        }

        /// <summary>
        /// isMultiLine chooses between a 120-pixel-high multi-line box and a 90-pixel single-line
        /// box with a 36-point font; both are placed at Top 150.
        /// </summary>
        public KeypadBox(bool isSupportLanguageChange, bool isMultiLine)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            this.SuspendLayout();

            this.titleBar.Style = TitleBarStyle.CancelOK;
            this.titleBar.IsShowHome = true;
            // Both buttons get DialogResult.None and a Tapped handler, so LeftButton_Tapped and
            // btnDone_Click decide the outcome.
            this.titleBar.LeftButton.DialogResult = DialogResult.None;
            this.titleBar.LeftButton.Tapped += new EventHandler(LeftButton_Tapped);
            this.titleBar.RightButton.DialogResult = DialogResult.None;
            this.titleBar.RightButton.Tapped += new EventHandler(btnDone_Click);

            this._isMultiLine = isMultiLine;
            this._isSupportLanguageChange = isSupportLanguageChange;

            //是中文操作系统,并且指定支持语言转换,则支持语言转换
            if (StringsManager.IsSimplifiedChinese && this._isSupportLanguageChange)
            {
                this._isSupportLanguageChange = true;
                //默认情况下是英文
                this._isChineseInput = false;
            }
            else
            {
                this._isSupportLanguageChange = false;
                this._isChineseInput = false;
            }

            this.keypadTextBox.Focus();
            this.keypadTextBox.TextSelected = true;
            this.keypadTextBox.BoxStyle = BoxStyle.DialogMultiply;
            if (this._isMultiLine)
            {
                this.keypadTextBox.MultiLine = true;
                this.keypadTextBox.Top = 150;
                this.keypadTextBox.Height = 120;
            }
            else
            {
                this.keypadTextBox.MultiLine = false;
                this.keypadTextBox.Top = 150;
                this.keypadTextBox.Height = 90;
                this.keypadTextBox.Font = new System.Drawing.Font("Bitstream Vera Sans Mono", 36F, System.Drawing.FontStyle.Regular);
            }

            // Only the English branch subscribes to keypad enter, because _isChineseInput is false
            // by this point.
            if (_isSupportLanguageChange)
            {
                this.keyPad.OnKeyboardLanguageChanged += liKeyboard_OnKeyboardLanguageChanged;

                if (_isChineseInput)
                {
                    this.liCondidate.OnCandidateClick += liCondidate_OnCandidateClick;
                }
                else
                {
                    this.keyPad.OnKeyboardEnter += liKeyboard_OnKeyboardEnter;
                }
            }
            else
            {
                this._isChineseInput = false;
                this.keyPad.OnKeyboardEnter += liKeyboard_OnKeyboardEnter;
            }

            // The keypad receives the flags only after they have been resolved against the system
            // language.
            this.keyPad.IsSupportLanguageChange = this._isSupportLanguageChange;
            this.keyPad.IsChinese = this._isChineseInput;

            this.keyPad.OnFullKeyboardClick += liKeyboard_OnFullKeyboardClick;
            this.ResumeLayout(false);
        }

		private void liKeyboard_OnFullKeyboardClick(char keyChar)
		{
			if (_isChineseInput)
			{
				liCondidate.TempChar = keyChar;
			}
			else
			{
				switch (keyChar)
				{
					case (char)22:
						this.keypadTextBox.InputChar(".com");
						break;
					case (char)21:
						this.keypadTextBox.InputChar("www.");
						break;
					default:
						this.keypadTextBox.InputChar(keyChar.ToString());
						break;
				}
			}
		}

		private void liKeyboard_OnKeyboardEnter()
		{
			// For example, "   " trims to empty, so an error sound plays and the dialog stays
			// open.
			if (!IsEmptyable && this.keypadTextBox.Text.Trim() == string.Empty)
			{
				Core.Sound.Error();
				return;
			}
			DialogResult = DialogResult.OK;
		}

        private void liCondidate_OnCandidateClick(string selectedCandidate)
        {
            this.keypadTextBox.InputChar(selectedCandidate);
        }

        private void liKeyboard_OnKeyboardLanguageChanged(bool isChinese)
        {
			this._isChineseInput = isChinese;

			if (this._isChineseInput)
			{
				// Removing before adding keeps a single subscription no matter how often the
				// language is toggled. Removing a handler that is not attached does nothing.
				this.liCondidate.OnCandidateClick -= liCondidate_OnCandidateClick;
				this.liCondidate.OnCandidateClick += liCondidate_OnCandidateClick;
				this._isUsedChinese = true;
			}
			else
			{
				this.keyPad.OnKeyboardEnter -= liKeyboard_OnKeyboardEnter;
				this.keyPad.OnKeyboardEnter += liKeyboard_OnKeyboardEnter;
				// Clears pending candidates when the keypad leaves Chinese input.
				this.liCondidate.Clear();
			}
        }

        private void btnDone_Click(object sender, System.EventArgs e)
        {
            // Applies the same empty-text rule as keypad enter, but a successful check goes
            // through FormEnterTapped instead of setting DialogResult directly.
            if (!IsEmptyable && this.keypadTextBox.Text.Trim() == string.Empty)
            {
                Core.Sound.Error();
                return;
            }

            FormEnterTapped();
        }

        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            FormEscapeTapped();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The handler is removed even if it was never attached, which is harmless for C#
            // events.
            this.liCondidate.OnCandidateClick -= this.liCondidate_OnCandidateClick;
            base.Dispose(disposing);
        }

		#endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Lays out a 480x800 client area with the title at y 50, the text box at y 150, the
        /// candidate strip (hidden) at y 380 and the keypad at y 450. The constructor later
        /// overrides the text box height, and MaxLength starts at 20.
        /// </summary>
        private void InitializeComponent()
        {
            keyPad = new SOLVIZA.Windows.Forms.ucKeypad();
            keypadTextBox = new SOLVIZA.Windows.Forms.ucTextBox();
            liCondidate = new SOLVIZA.Windows.Forms.ucCondidate();
            titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            SuspendLayout();
            //
            //keyPad
            //
            keyPad.IsChinese = false;
            keyPad.IsSupportLanguageChange = false;
            keyPad.Location = new Point(0, 450);
            keyPad.Name = "keyPad";
            keyPad.Size = new Size(480, 350);
            keyPad.TabIndex = 2;
            //
            //keypadTextBox
            //
            keypadTextBox.InputIndex = -1;
            keypadTextBox.Location = new Point(10, 150);
            keypadTextBox.MaxLength = 20;
            keypadTextBox.Name = "keypadTextBox";
            keypadTextBox.Size = new Size(460, 80);
            keypadTextBox.TabIndex = 5;
            //
            //liCondidate
            //
            liCondidate.Location = new Point(0, 380);
            liCondidate.Name = "liCondidate";
            liCondidate.Size = new Size(480, 70);
            liCondidate.TabIndex = 1;
            liCondidate.Visible = false;
            //
            //titleBar
            //
            titleBar.Location = new Point(0, 50);
            titleBar.Name = "lblTitle";
            titleBar.Size = new Size(480, 70);
            titleBar.TabIndex = 9;
            titleBar.Text = "ucLabel1";
            //
            //KeypadBox
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(480, 800);
            Controls.Add(titleBar);
            Controls.Add(keypadTextBox);
            Controls.Add(liCondidate);
            Controls.Add(keyPad);
            FormBorderStyle = FormBorderStyle.None;
            Name = "KeypadBox";
            Text = "FormKeyPad";
            ResumeLayout(false);
        }
        #endregion
    }
}
