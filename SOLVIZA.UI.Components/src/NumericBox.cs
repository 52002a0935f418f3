/*
 * A full-screen modal form for entering a number or a password with an on-screen keypad, a title
 * bar and a label that shows range text. Confirmation can come from the keypad's enter key, the
 * title bar's right button or the Enter key, and all three call numericKeyPad_OnPadEnter. In
 * password style that method checks the text against a callback or a list of accepted strings. In
 * other styles it parses the text and checks it with a callback or against LowLimit and HighLimit
 * rounded to Decimals. On success it stores Value and sets DialogResult OK; on failure it sounds
 * an error and reselects the text.
 */
using System;
using XmasCE.Application;
using XmasCE.Conversion;
using XmasCE.OS;
using XmasCE.IO;

using System.Windows.Forms;
using System.Drawing;

using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.UI.Components.PopupForms;

namespace SOLVIZA.UI.Components
{
    /// <summary>
    /// 表示带大小限制的数字输入窗
    /// 用于完成数字输入
    /// </summary>
    public class NumericBox : ucForm
    {
        /// <summary>
        /// 必要的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected SOLVIZA.Windows.Forms.ucTextBox textBox;
        protected SOLVIZA.Windows.Forms.ucNumericKeyPad numericKeyPad;
        private ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucLabel lblRange;

        /// <summary>
        /// 确定输入的数字是否大于等于指定的值
        /// </summary>
        public ValidatingInputRangeHandler ValidatingInputRange = null;
        /// <summary>
        /// When passwordHandle is set, it alone decides whether a password is accepted, and it
        /// receives the typed text, passwordInMD5 and passwords.
        /// </summary>
        private PasswordCompareHandle passwordHandle = null;
        private string passwordInMD5 = String.Empty;
        /// <summary>
        /// Without a passwordHandle, input must equal one of these strings exactly, and an empty
        /// array accepts any non-empty entry.
        /// </summary>
        private string[] passwords = new string[0];
        /// <summary>
        /// 输入数字的过程中触发的事件处理过程
        /// </summary>
        public ValidatingHandle Validating = null;

        /// <summary>
        /// 输入数字完毕离开NumericInputBox时触发的事件处理过程
        /// </summary>
        public ValidatedHandle Validated = null;


        /// <summary>
        /// The defaults span the whole double range, so with no callbacks set every number that
        /// parses passes the limit check.
        /// </summary>
        private double lowLimit = double.MinValue;
        private double highLimit = double.MaxValue;

        /// <summary>
        /// Value starts as NaN, so the text box shows whatever ValueText makes of NaN unless a
        /// caller sets Value before the form loads.
        /// </summary>
        private double _Value = double.NaN;
        private string _rangeText = String.Empty;
        /// <summary>
        /// Sets the places used by ValueText, ValueF and the rounding of the limits; the Decimals
        /// setter keeps it between 0 and 15.
        /// </summary>
        private int _Decimals = 7;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.numericKeyPad = new SOLVIZA.Windows.Forms.ucNumericKeyPad();
            this.textBox = new SOLVIZA.Windows.Forms.ucTextBox();
            this.titleBar = new ucTitleBar();
            this.lblRange = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // numericKeyPad
            // 
            this.numericKeyPad.IsScientificNum = false;
            this.numericKeyPad.Location = new System.Drawing.Point(0, 450);
            this.numericKeyPad.Name = "numericKeyPad";
            this.numericKeyPad.Selected = false;
            this.numericKeyPad.Size = new System.Drawing.Size(480, 350);
            this.numericKeyPad.Style = TextStyle.Decimals;
            this.numericKeyPad.TabIndex = 2;
            this.numericKeyPad.OnPadEnter += new SOLVIZA.Windows.Forms.OnPadEnterEventHandler(this.numericKeyPad_OnPadEnter);
            // 
            // textBox
            // 
            this.textBox.Active = false;
            this.textBox.DashBorder = false;
            this.textBox.DelectEnble = true;
            this.textBox.InputIndex = -1;
            this.textBox.Location = new System.Drawing.Point(20, 120);
            this.textBox.MaxLength = 20;
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(442, 160);
            this.textBox.TabIndex = 1;
            // 
            // titleBar
            // 
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = TitleBarStyle.BackOK;
            this.titleBar.TabIndex = 6;
            // 
            // lblRange
            // 
            this.lblRange.IsDefaultColorKey = false;
            this.lblRange.Location = new System.Drawing.Point(4, 390);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new System.Drawing.Size(480, 54);
            this.lblRange.TabIndex = 8;
            this.lblRange.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            // 
            // NumericBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblRange);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.numericKeyPad);
            this.Controls.Add(this.textBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NumericBox";
            this.Text = "INumericInputBox";
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// 初始化NumericInputBox类的新实例
        /// </summary>
        public NumericBox()
        {
            // 设计器支持所必需的
            InitializeComponent();
            textBox.BackColor = ThemesManager.Theme.NumericBoxTextBoxBackClr;
            SuspendLayout();
            titleBar.Style = TitleBarStyle.CancelOK;
            titleBar.IsShowHome = true;
            // The right button gets DialogResult None so a tap does not close the form by itself;
            // it goes through numericKeyPad_OnPadEnter, which sets OK only after the input is
            // accepted.
            titleBar.RightButton.DialogResult = System.Windows.Forms.DialogResult.None;
            titleBar.RightButton.Tapped += new EventHandler(numericKeyPad_OnPadEnter);
            // Each keypad key press is forwarded to the text box as a character.
            numericKeyPad.OnPadKeyPressed += numericKeyPad_OnPadKeyPressed;
            lblRange.ForeColor = ThemesManager.Theme.LabelForeClr;
 
            
            textBox.SetSelectedFeatures(0, 0);
            this.Selection = textBox;
            textBox.TextSelected = true;
            textBox.Font = new Font("Arial",60.0f);
            ResumeLayout(false);
            
        }

        void numericKeyPad_OnPadKeyPressed(string value,Keys key)
        {
            // The character is inserted through UIHelper.UIThread with this form as the target.
            XmasCE.OS.UIHelper.UIThread(this, delegate()
            {
                this.textBox.InputChar(value); 
            });
            
        }
        
        /// <summary>
        /// 初始化NumericSpcInputBox类的新实例，指定密码验证代理及密码相应的MD5码
        /// </summary>
        /// <param name="passwordHandle">验证密码回调函数</param>
        /// <param name="passwordInMD5">密码相应的MD5码</param>
        /// <param name="passwords">密码</param>
        public NumericBox(PasswordCompareHandle passwordHandle, string passwordInMD5, string[] passwords)
            :this()
        {
            // Password style is applied to both the keypad and the text box, and passwordHandle
            // may be null, in which case the passwords array is used.
            this.Style = TextStyle.Password;
            this.passwordHandle = passwordHandle;
            this.passwordInMD5 = passwordInMD5;
            this.passwords = passwords;
        }

        /// <summary>
        /// 初始化NumericSpcInputBox类的新实例，指定密码验证代理、密码相应的MD5码、密码的长度限制
        /// </summary>
        /// <param name="passwordHandle">验证密码回调函数</param>
        /// <param name="passwordInMD5">密码相应的MD5码</param>
        /// <param name="passWordLength">密码的长度限制</param>
        /// <param name="passwords">密码</param>
        public NumericBox(PasswordCompareHandle passwordHandle, string passwordInMD5, int passWordLength, string[] passwords)
            : this(passwordHandle, passwordInMD5, passwords)
        {
            // Runs after the chained constructors, so it overrides the designer's MaxLength of 20.
            textBox.MaxLength = passWordLength;
        }

        /// <summary>
        /// 初始化NumericSpcInputBox类的新实例，指定密码
        /// </summary>
        /// <param name="passwords">密码</param>
        public NumericBox(params string[] passwords)
            : this()
        {
            // Called with no arguments, passwords is an empty array, so any non-empty entry is
            // accepted.
            this.Style = TextStyle.Password;
            this.passwords = passwords;
        }

        /// <summary>
        /// 指定数字输入下限
        /// </summary>
        /// <remarks>缺省值为double类型的最小值</remarks>
        public double LowLimit
        {
            // The limits are stored unrounded and rounded only when compared, e.g. LowLimit 0.125
            // with Decimals 2 is compared as Math.Round(0.125, 2) = 0.12, because Math.Round
            // rounds to even by default.
            set { lowLimit = value; }
            get { return lowLimit; }
        }

        /// <summary>
        /// 指定数字输入上限
        /// </summary>
        /// <remarks>缺省值为double类型的最大值</remarks>
        public double HighLimit
        {
            set { highLimit = value; }
            get { return highLimit; }
        }

        /// <summary>
        /// 指定数字输入框的标题
        /// </summary>
        public string Title
        {
            set
            {
                titleBar.Title = value;
                // The text box text is selected again after every title change.
                textBox.TextSelected = true;
            }
            get
            {
                return titleBar.Title;
            }
        }

        /// <summary>
        /// 表示输入框中的数值
        /// </summary>
        public double Value
        {
            get { return _Value; }
            // The text box is filled from Value only in OnLoad, so setting Value after the form
            // has loaded does not change what is shown.
            set { _Value = value; }
        }

        public string ValueText
        {
            get
            {
                // At 15 decimals, the largest Decimals allows, the double's own ToString is used
                // instead of TextConverter.Format.
                return this.Decimals >= 15 ? this.Value.ToString() : TextConverter.Format(this.Value, this.Decimals,false);
            }
        }

        public float ValueF
        {
            // Rounds before narrowing to float, e.g. 3.14159 with Decimals 2 gives 3.14f.
            get { return (float)Math.Round(this.Value, this.Decimals); }
        }

        public string RangeText
        {
            set
            {
                // The label is touched only when the text actually changes.
                if (value != _rangeText)
                {
                    _rangeText = value;
                    lblRange.Text = _rangeText;
                }
            }
            get { return _rangeText; }
        }

        public int Decimals
        {
            get { return _Decimals; }
            // A value outside 0 to 15 is ignored and the previous count is kept.
            set { if (value >= 0 && value <= 15) _Decimals = value; }
        }

        public TextStyle Style
        {
            get { return numericKeyPad.Style;}
            set 
            {
                this.numericKeyPad.Style = value;
                this.textBox.Style = value;
                // Integer style forces Decimals to 0, and switching to another style later does
                // not restore the earlier count.
                if (value ==TextStyle.Integer)
                {
                    this.Decimals = 0;
                }
            }
        }

        /// <summary>
        /// 输入框中的值是否被选中
        /// </summary>
        public bool TextSelected
        {
            get { return textBox.TextSelected; }
            set { textBox.TextSelected = value; }
        }

        /// <summary>
        /// 数字键盘是否是带字母数字的
        /// </summary>
        public bool IsScientificNum
        {
            get { return numericKeyPad.IsScientificNum; }
            set { numericKeyPad.IsScientificNum = value; }
        }
        /// <summary>
        /// 响应窗体显示时窗体Load事件处理过程，初始化输入框的值
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // A password entry starts empty, while other styles show the current Value as
            // formatted by ValueText.
            if (this.Style != TextStyle.Password)
            {
                textBox.Text = this.ValueText;
            }

            textBox.TextSelected = true;
            base.OnLoad(e);
        }

        protected override bool ProcessKeyUp(XKeyEventArgs e)
        {
            // Escape cancels the dialog and Enter confirms it the same way the keypad does; every
            // other key goes to the base handler.
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    this.DialogResult = DialogResult.Cancel;
                    e.Handled = true;
                    break;
                case Keys.Enter:
                    numericKeyPad_OnPadEnter(this,EventArgs.Empty);
                    e.Handled = true;
                    break;
            }
            return e.Handled ? true : base.ProcessKeyUp(e);
        }

        /// <summary>
        /// 响应用户确认输入处理过程
        /// </summary>
        private void numericKeyPad_OnPadEnter(object sender, EventArgs e)
        {
            double inputValue = double.NaN;
            bool valided = false;
            if (this.Style == TextStyle.Password)
            {
                // An empty entry is never accepted in password style.
                if (textBox.Text!=String.Empty)
                {
                    string input = textBox.Text;
                    if (passwordHandle != null)
                    {
                        if (passwordHandle(input, passwordInMD5, passwords))
                        {
                            valided = true;
                        }
                    }
                    else
                    {
                        if (passwords.Length > 0)
                        {
                            for (int i = 0; i < passwords.Length; i++)
                            {
                                if (passwords[i] == input)
                                {
                                    valided = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            valided = true;
                        }
                    }
                }
                if (valided)
                {
                    // An accepted password is also parsed, so Value receives whatever
                    // TextConverter.TryParse writes to inputValue, even for non-numeric text.
                    TextConverter.TryParse(textBox.Text.ToString(), out inputValue);
                }
            }
            else
            {

                // A NaN result is rejected even when parsing succeeds.
                if (TextConverter.TryParse(textBox.Text,out inputValue) && !double.IsNaN(inputValue))
                {
                    // Only one check runs, in this priority: ValidatingInputRange with the parsed
                    // value, then the argument-less Validating, then the limits.
                    if (ValidatingInputRange != null)
                    {
                        if (ValidatingInputRange(inputValue))
                        {
                            valided = true;
                        }
                    }
                    else if (Validating != null)
                    {
                        if (Validating())
                        {
                            valided = true;
                        }
                    }
                    else
                    {

                        // Both bounds are inclusive and rounded to Decimals, e.g. HighLimit 9.996
                        // with Decimals 2 rounds to 10.00, so an input of 10 is accepted.
                        if (TextConverter.IsGreaterEqual(inputValue,Math.Round(LowLimit,this.Decimals)) && TextConverter.IsLessEqual(inputValue, Math.Round(HighLimit, this.Decimals)))
                        {
                            valided = true;
                        }
                        
                    }
                }
            }
            // Setting DialogResult OK ends the modal dialog; on failure the form stays open for
            // another try.
            if (valided)
            {
                if (this.Style == TextStyle.Integer)
                {
                    // Integer style rounds with Math.Round's to-even default, e.g. 2.5 becomes 2
                    // and 3.5 becomes 4.
                    Value = Math.Round(inputValue, 0);
                }
                else if (this.Style == TextStyle.Decimals)
                {
                    Value = inputValue;
                }
                else
                {
                    Value = inputValue;
                }
                //Fire DialogResulting
                base.DialogResult = DialogResult.OK;
            }
            else
            {
                // Failure feedback: an error sound, the text box's error state, and the text
                // selected again.
                Sound.Error();
                textBox.SetError();
                textBox.TextSelected = true;
            }
        }

        /// <summary>
        /// 弹出数字输入窗abstract at UCForm
        /// </summary>
        /// <remarks>
        /// 通过传入的密码判别用户是否进行了有效的输入操作
        /// </remarks>
        /// <returns>窗体结果信息</returns>
        public override DialogResult ShowDialog()
        {
            return base.ShowDialog();
        }
    }
}
