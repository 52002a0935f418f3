/*
 * Runs a full-screen text entry form made of a title bar with cancel and OK, a text box, a
 * candidate list and an on-screen keypad. Keys from the keypad's OnFullKeyboardClick go straight
 * into the text box, or in Chinese mode to the candidate list, whose chosen candidates are then
 * inserted. The keypad's Enter and the title bar's OK accept the text only when it is not blank or
 * IsEmptyable is set. Enter sets DialogResult.OK, while OK goes through FormEnterTapped. Input
 * always starts in non-Chinese mode and can only switch through the keypad's language event, which
 * is wired only under simplified Chinese when the caller allows it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.OS;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;

namespace SOLVIZA.UI.Components
{
    public class SDCKeypadBox : ucThreadForm
    {
        private ucKeypad keyPad;
        private ucTextBox keypadTextBox;

        /// <summary>
        /// Receives keystrokes in Chinese mode and reports a chosen candidate through
        /// OnCandidateClick.
        /// </summary>
        private ucCondidate liCondidate;
        private ucTitleBar titleBar;

        private bool _isSupportLanguageChange = false;
        private bool _isChineseInput = false;

        /// <summary>
        /// Static, so one font is shared by every instance; it is used only for the single-line
        /// layout.
        /// </summary>
        private static readonly Font singleLineFont = new Font("Bitstream Vera Sans Mono", 36, FontStyle.Regular);

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Removing a handler that was never attached does nothing, which is the case unless
            // Chinese input was switched on.
            this.liCondidate.OnCandidateClick -= new OnCandidateClickEventHandler(liCondidate_OnCandidateClick);
            base.Dispose(disposing);
        }

        #region FormDesignerGeneratedCode

        private void InitializeComponent()
        {
            this.keyPad = new ucKeypad();
            this.keypadTextBox = new ucTextBox();
            this.liCondidate = new ucCondidate();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // keyPad
            // 
            this.keyPad.IsChinese = false;
            this.keyPad.IsSupportLanguageChange = false;
            this.keyPad.Location = new System.Drawing.Point(0, 450);
            this.keyPad.Name = "keyPad";
            this.keyPad.Size = new System.Drawing.Size(480, 350);
            this.keyPad.TabIndex = 2;
            // 
            // keypadTextBox
            // 
            this.keypadTextBox.Active = false;
            this.keypadTextBox.DashBorder = false;
            this.keypadTextBox.DelectEnble = true;
            this.keypadTextBox.InputIndex = -1;
            this.keypadTextBox.Location = new System.Drawing.Point(10, 150);
            this.keypadTextBox.MaxLength = 20;
            this.keypadTextBox.Name = "keypadTextBox";
            this.keypadTextBox.Size = new System.Drawing.Size(460, 80);
            this.keypadTextBox.TabIndex = 1;
            // 
            // liCondidate
            // 
            this.liCondidate.Location = new System.Drawing.Point(0, 380);
            this.liCondidate.Name = "liCondidate";
            this.liCondidate.Size = new System.Drawing.Size(480, 70);
            this.liCondidate.TabIndex = 5;
            this.liCondidate.Visible = false;
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "lblTitle";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.TabIndex = 9;
            this.titleBar.Text = "ucLabel1";
            // 
            // KeypadBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.keypadTextBox);
            this.Controls.Add(this.liCondidate);
            this.Controls.Add(this.keyPad);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "KeypadBox";
            this.Text = "FormKeyPad";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// When false, blank or whitespace-only text is refused by both Enter and OK.
        /// </summary>
        public bool IsEmptyable
        {
            get { return this.isEmptyable; }
            set { this.isEmptyable = value; }
        }

        public string PadText
        {
            get { return this.keypadTextBox.Text; }
            // Setting the text also marks it as selected.
            set {this.keypadTextBox.Text = value;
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

        /// <summary>
        /// Default: language change allowed if the UI language permits it, with single-line text.
        /// </summary>
        public SDCKeypadBox()
            : this(true, false)
        {
        }

        private bool _isUsedChinese = false; 
        private bool isEmptyable = false;
        private bool _isMultiLine = false;

        /// <summary>
        /// if false, no just shwon the numeric keypad
        /// </summary>
        /// <param name="isSupportLanguageChange"></param>
        public SDCKeypadBox(bool isSupportLanguageChange,bool isMultiLine)
        {
            this.InitializeComponent();
            this.SuspendLayout();

            this.titleBar.Style = TitleBarStyle.CancelOK;
            this.titleBar.IsShowHome = false;
            this.titleBar.HomeButton.Image = ImagesManager.General.HartHome;
            // The title bar's own home handler is swapped for this form's, which sends F7 to
            // OnHomeFunctionKeyPress.
            this.titleBar.HomeButton.Tapped -= this.titleBar.btnHome_Tapped;
            this.titleBar.HomeButton.Tapped +=new EventHandler(HomeButton_Tapped);
            // With DialogResult None, OK does not close the form by itself, which leaves
            // btnDone_Click to check for blank text first.
            this.titleBar.RightButton.DialogResult = DialogResult.None;
            this.titleBar.RightButton.Tapped += new EventHandler(this.btnDone_Click);

            this._isMultiLine = isMultiLine;
            this._isSupportLanguageChange = isSupportLanguageChange;
            // The caller's flag only takes effect under simplified Chinese, and input starts in
            // non-Chinese mode in both branches.
            if (StringsManager.IsSimplifiedChinese && _isSupportLanguageChange)  //is Chinese language
            {
                this._isSupportLanguageChange = true;
                this._isChineseInput = false; //most use note input
            }
            else
            {
                this._isSupportLanguageChange = false;
                this._isChineseInput = false;
            }
            this.keypadTextBox.SetSelectedFeatures(0, 0);
            this.keypadTextBox.Border = true;
            this.keypadTextBox.TextSelected = true;
            this.keypadTextBox.BoxStyle = BoxStyle.DOT;
            this.Selection = this.keypadTextBox;
            // Both layouts put the box at y 150; single-line uses 90 pixels and the large
            // monospace font, and multi-line uses 120 pixels with the box's existing font.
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
                this.keypadTextBox.Font = singleLineFont;
            }
            if (this._isSupportLanguageChange)
            {
                this.keyPad.OnKeyboardLanguageChanged += new OnKeyboardLanguageChangedEventHandler(this.liKeyboard_OnKeyboardLanguageChanged);
                // _isChineseInput is false here in both branches above, so the constructor only
                // subscribes Enter, and candidate clicks are wired later by a language change.
                if (_isChineseInput)
                {
                    this.liCondidate.OnCandidateClick += new OnCandidateClickEventHandler(liCondidate_OnCandidateClick);
                }
                else
                {
                    this.keyPad.OnKeyboardEnter += new OnKeyboardEnterEventHander(this.liKeyboard_OnKeyboardEnter);
                }
            }
            else
            {
                this._isChineseInput = false;
                this.keyPad.OnKeyboardEnter += new OnKeyboardEnterEventHander(this.liKeyboard_OnKeyboardEnter);
            }
            this.keyPad.IsSupportLanguageChange = this._isSupportLanguageChange;
            this.keyPad.IsChinese = this._isChineseInput;
            // All key presses go through one handler, which checks the current mode on each
            // keystroke.
            this.keyPad.OnFullKeyboardClick += new OnFullKeyboardClickEventHander(this.liKeyboard_OnFullKeyboardClick);
            this.ResumeLayout(false);
        }

        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            OnHomeFunctionKeyPress(Keys.F7);
        }

        protected override void OnLoad(EventArgs e)
        {
            this.keypadTextBox.TextSelected = true;
        }

        private void liKeyboard_OnFullKeyboardClick(char keyChar)
        {
            if (this._isChineseInput)
            {
                this.liCondidate.TempChar = keyChar;
            }
            else
            {
                // Two control characters from the keypad insert whole fragments; every other
                // character is inserted on its own.
                switch (keyChar)
                {
                    case '\u0016':
                        this.keypadTextBox.InputChar(".com");
                        break;
                    case '\u0015':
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
            // Trim makes whitespace count as empty: with IsEmptyable false, "   " beeps and keeps
            // the form open, while "a" sets DialogResult.OK, which ends a modal ShowDialog.
            if (this.IsEmptyable == false && this.keypadTextBox.Text.Trim() == string.Empty)
            {
                Sound.Error();
            }
            else
            {
                LogHelper.WriteDebug(typeof(SDCKeypadBox), "ssff");
                this.DialogResult = DialogResult.OK;
            }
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
                // Removing before adding keeps a single subscription across repeated switches; the
                // remove works because delegates compare by target and method.
                this.liCondidate.OnCandidateClick -= new OnCandidateClickEventHandler(liCondidate_OnCandidateClick);
                this.liCondidate.OnCandidateClick += new OnCandidateClickEventHandler(liCondidate_OnCandidateClick);
                this._isUsedChinese = true;
            }
            else
            {
                // Enter is not detached when switching to Chinese, so it still confirms there;
                // remove-then-add keeps it single, and the candidate list is emptied on leaving
                // Chinese mode.
                this.keyPad.OnKeyboardEnter -= new OnKeyboardEnterEventHander(this.liKeyboard_OnKeyboardEnter);
                this.keyPad.OnKeyboardEnter += new OnKeyboardEnterEventHander(this.liKeyboard_OnKeyboardEnter);
                this.liCondidate.Clear();
            }
        }

        private void btnDone_Click(object sender, EventArgs e)
        {
            // Same blank-text rule as the keypad Enter, but accepted text goes through
            // FormEnterTapped rather than setting DialogResult directly.
            if (this.IsEmptyable == false && this.keypadTextBox.Text.Trim() == string.Empty)
            {
                Sound.Error();
                return;
            }
            else
                this.FormEnterTapped();
        }
        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            this.FormEscapeTapped();
        }
    }
}
