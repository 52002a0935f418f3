/*
 * A full-screen modal form for entering a number or a password. It has a text box, a numeric
 * keypad, a title bar and a range label. Keypad keys are inserted into the text box. The keypad
 * Enter, the title bar's right button and the Enter key all run numericKeyPad_OnPadEnter. That
 * handler parses and validates the text, then either stores Value and sets DialogResult.OK, or
 * sounds an error and marks the text box. Each constructor chooses a mode: decimals only, numeric
 * limits with generated range text, caller range text with a validating delegate, or SECURITY mode
 * checked against passwords. OnLoad shows any Value set beforehand as the initial text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.Conversion;
using XmasCE.OS;

using XmasCE.IO;
using SOLVIZA.Core;

namespace SOLVIZA.UI.Components
{
    /// <summary>
    /// 此控件集成了键盘输入和数字输入两种方式。
    /// 具体用法如下：
    /// a) 键盘输入，可以输入数字、字母、数学符号，输入区上部有一个标题栏；
    /// b) 数字输入，输入区上部有一个标题栏，右下方标有输入范围。
    /// </summary>
    /// <remarks>
    /// 此控件集成了键盘输入和数字输入两种方式。
    /// 具体用法如下：
    /// a)键盘输入，可以输入数字、字母、数学符号，输入区上部有一个标题栏；
    /// b)数字输入，输入区上部有一个标题栏，右下方标有输入范围。
    /// </remarks>
    public class NewNumericBox : ucThreadForm
    {
        protected ucTextBox textBox;
        protected ucNumericKeyPad numericKeyPad;
        private ucTitleBar titleBar;
        private ucLabel lblRange;

        /// <summary>
        /// When set, this delegate alone decides whether a parsed value is accepted. It is checked
        /// before Validating and before LowLimit/HighLimit.
        /// </summary>
        public ValidatingInputRangeHandler ValidatingInputRange = null;
        /// <summary>
        /// In SECURITY mode, when this is set it decides on its own, receiving the typed text,
        /// passwordInMD5 and passwords. When it is null, the text is compared for equality with
        /// each entry of passwords.
        /// </summary>
        private PasswordCompareHandle passwordHandle = null;
        private string passwordInMD5 = string.Empty;
        /// <summary>
        /// An empty list here means SECURITY mode accepts any non-empty text.
        /// </summary>
        private string[] passwords = new string[] {};
        /// <summary>
        /// Called with no arguments, so it cannot see the parsed value. It is only consulted when
        /// ValidatingInputRange is null.
        /// </summary>
        public ValidatingHandle Validating = null;
        public ValidatedHandle Validated = null;

        /// <summary>
        /// The MinValue/MaxValue defaults act as "no limit". The limits constructor compares its
        /// raw arguments with these same values to choose the range text.
        /// </summary>
        private double lowLimit = Double.MinValue;
        private double highLimit = Double.MaxValue;

        /// <summary>
        /// 输入下限
        /// </summary>
        public double LowLimit
        {
            get { return lowLimit; }
            private set { lowLimit = value; }
        }
        /// <summary>
        /// 输入上限
        /// </summary>
        public double HighLimit
        {
            get { return highLimit; }
            private set { highLimit = value; }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return titleBar.Title; }
            set
            {
                titleBar.Title = value;
                textBox.TextSelected = true;
            }
        }

        /// <summary>
        /// 设置文本框的输入类型
        /// </summary>
        public void setTextBoxStyle(TextStyle style)
        {
            textBox.Style = style;
        }

        /// <summary>
        /// NaN means no input has been accepted yet. OnPadEnter writes Value only on success, so
        /// after Cancel it keeps whatever it held before.
        /// </summary>
        private double _Value = Double.NaN;
        
        /// <summary>
        /// 返回值
        /// </summary>
        public double Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
            }
        }
 
        /// <summary>
        /// 返回值的文本形式
        /// </summary>
        public string ValueText
        {
            get
            {
                // NaN (the value before any accepted input) and infinities show as "0". At 15
                // decimals plain ToString is used instead of Format. Without trailing zeros, as
                // NumericBox.ValueText: the callers compare it with the passwords entered.
                if (double.IsInfinity(Value) || double.IsNaN(Value)) return "0";
                return (Decimals >= 15 ? Value.ToString() : Value.Format(Decimals, false));
            }
        }
        /// <summary>
        /// 返回值的Float形式
        /// </summary>
        public float ValueF
        {
            get
            {
                // Math.Round(double, int) accepts only 0 to 15 digits. The Decimals setter keeps
                // the value in that range, so this call is always valid. A NaN Value stays NaN
                // through the rounding.
                return Math.Round(Value, Decimals).ConvertToFloat();
            }
        }

        private string _rangeText = string.Empty;
        /// <summary>
        /// 输入范围文字
        /// </summary>
        public string RangeText
        {
            get { return _rangeText; }
            private set
            {
                // The label is only touched when the text actually changes.
                if (value != _rangeText)
                {
                    _rangeText = value;
                    lblRange.Text = _rangeText;
                }
            }
        }

        private int _Decimals = 7;
        /// <summary>
        /// 小数部分的长度
        /// </summary>
        public int Decimals
        {
            get { return _Decimals; }
            private set
            {
                // Values outside 0..15 are ignored without error and the previous value is kept.
                // For example, NewNumericBox(20) still has 7 decimals.
                if (value >= 0 && value <= 15) _Decimals = value;
            }
        } 
        
        /// <summary>
        /// 获取或设置输入类型
        /// </summary>
        public TextStyle Style
        {
            get { return numericKeyPad.Style; }
            set
            {
                numericKeyPad.Style = value;
                textBox.Style = value;
                
                // INTEGER forces 0 decimals. Setting another style afterwards does not restore the
                // old count.
                if(value == TextStyle.INTEGER)
                {
                    Decimals = 0;
                }
            }
        }

        /// <summary>
        /// 设置或获取输入文本是否被全选
        /// </summary>
        public bool TextSelected
        {
            get { return textBox.TextSelected; }
            set { textBox.TextSelected = value; }
        }

        /// <summary>
        /// 设置或获取键盘输入文本是否为科学计数法
        /// </summary>
        public bool IsScientificNum
        {
            get { return numericKeyPad.IsScientificNum; }
            set { numericKeyPad.IsScientificNum = value; }
        }

        /// <summary>
        /// The constructor overrides the designer's BackOK title style with CancelOK. The right
        /// button gets DialogResult.None, so the button itself assigns no result. Whether the form
        /// closes depends on numericKeyPad_OnPadEnter, which is also wired to the keypad's Enter in
        /// InitializeComponent.
        /// </summary>
        public NewNumericBox()
        {
            InitializeComponent();

            textBox.BackColor = ThemesManager.Theme.NumericBoxTextBoxBackClr;
            

            SuspendLayout();

            titleBar.Style = TitleBarStyle.CancelOK;
            titleBar.IsShowHome = true;

            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Tapped += numericKeyPad_OnPadEnter;
            numericKeyPad.OnPadKeyPressed += numericKeyPad_OnPadKeyPressed;
            lblRange.ForeColor = ThemesManager.Theme.LabelForeClr;


            
            textBox.Border = true;


            textBox.SetSelectedFeatures(Color.Transparent, Color.LightSkyBlue);
            Selection = textBox;
            textBox.TextSelected = true;
            textBox.Font = new Font("Arial", 60, FontStyle.Regular);

            // This swaps the title bar's own home handler for this form's handler. The removal
            // matches because a delegate made from the same method on the same object compares
            // equal.
            titleBar.HomeButton.Tapped -= titleBar.btnHome_Tapped;
            titleBar.HomeButton.Tapped += HomeButton_Tapped;
            InterceptHomeKey = false;
            ResumeLayout(false);
        }


        /// <summary>
        /// Enabled stays false after this. Nothing in this class sets it back to true.
        /// </summary>
        void HomeButton_Tapped(object sender, EventArgs e)
        {
            //Role: can't be multi tapped.
            Enabled = false;

            ToMainHome();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="decimals">小数部分的长度</param>
        public NewNumericBox(int decimals)
            : this()
        {
            // This goes through the private setter, so the 0..15 rule applies.
            Decimals = decimals;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lowLimit">输入下限</param>
        /// <param name="highLimit">输入上限</param>
        /// <param name="decimals">小数部分的长度</param>
        /// <param name="unitName">输入范围文字中输入单位</param>
        public NewNumericBox(double lowLimit, double highLimit, int decimals = 0, string unitName = "")
            : this()
        {
            // The decimals argument itself, not Decimals, is passed to Helper and to Format. If
            // the setter rejected it, rounding and the displayed text still use the rejected
            // count.
            Decimals = decimals;
            LowLimit = Helper.Ceiling(lowLimit, decimals);
            
            HighLimit = Helper.Floor(highLimit, decimals);

            // There are four cases. Both limits given gives "(low~high)unit". Only the high limit
            // gives "(<= high)" without the unit. Only the low limit gives "(>= low)". Neither
            // leaves the range text empty. The tests use the unrounded arguments.
            if (lowLimit != Double.MinValue && highLimit != Double.MaxValue)
            {
                RangeText = string.Format("({0}~{1}){2}",
                                          LowLimit.Format(decimals),
                                          HighLimit.Format(decimals),
                                          unitName);
            }
            else
            {
                if (lowLimit == Double.MinValue && highLimit != Double.MaxValue)
                {
                    RangeText = string.Format("(<= {0})", HighLimit.Format(decimals));
                }
                else if (highLimit == Double.MaxValue && lowLimit != Double.MinValue)
                {
                    RangeText = string.Format("(>= {0})", LowLimit.Format(decimals));
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="rangeText">输入范围文字</param>
        /// <param name="decimals">小数部分的长度</param>
        /// <param name="validatingInputRange">验证输入值的有效性</param>
        public NewNumericBox(string rangeText, int decimals, ValidatingInputRangeHandler validatingInputRange)
            : this()
        {
            RangeText = rangeText;
            ValidatingInputRange = validatingInputRange;
            // Both limits become NaN. The validatingInputRange delegate, which OnPadEnter checks
            // first, decides acceptance.
            LowLimit = HighLimit = Double.NaN;

            Decimals = decimals;
        }

        /// <summary>
        /// The pressed string is inserted into the text box inside a delegate given to
        /// UIHelper.UIThread. The key argument is not used.
        /// </summary>
        private void numericKeyPad_OnPadKeyPressed(string value, Keys key)
        {
            UIHelper.UIThread(this, () =>
            {
                textBox.InputChar(value);
            });
        }
        #region PassWord
        /// <summary>
        /// 构造函数，此构造函数用于需要密码保护的场合，使用MD5加密验证密码。
        /// </summary>
        /// <param name="passwordHandle">签入验证机制</param>
        /// <param name="passwordInMD5">MD5密码</param>
        /// <param name="passwords">多个用户密码</param>
        /// <remarks>此构造函数用于需要密码保护的场合，使用MD5加密验证密码。</remarks>
        public NewNumericBox(PasswordCompareHandle passwordHandle, string passwordInMD5, string[] passwords)
            : this()
        {
            // The Style setter also switches the keypad and the text box to SECURITY. This makes
            // OnLoad leave the text empty and sends OnPadEnter down the password branch.
            Style = TextStyle.SECURITY;
            this.passwordHandle = passwordHandle;
            this.passwordInMD5 = passwordInMD5;
            this.passwords = passwords;
        }

        /// <summary>
        /// 构造函数，此构造函数用于需要密码保护的场合，使用MD5加密验证密码。
        /// </summary>
        /// <param name="passwordHandle">签入验证机制</param>
        /// <param name="passwordInMD5">MD5密码</param>
        /// <param name="passWordLength">密码长度</param>
        /// /// <param name="passwords">多个用户密码</param>
        /// <remarks>此构造函数用于需要密码保护的场合，使用MD5加密验证密码。</remarks>
        public NewNumericBox(PasswordCompareHandle passwordHandle, string passwordInMD5, int passWordLength, string[] passwords)
            : this(passwordHandle, passwordInMD5, passwords)
        {
            // This replaces the designer's MaxLength of 16.
            textBox.MaxLength = passWordLength;
        }

        /// <summary>
        /// 构造函数，此构造函数用于需要密码保护的场合。
        /// </summary>
        /// <param name="passwords">用户密码列表</param>
        /// <remarks>此构造函数用于需要密码保护的场合。</remarks>
        public NewNumericBox(params string[] passwords)
            : this()
        {
            Style = TextStyle.SECURITY;
            // A call written as new NewNumericBox() binds to the parameterless constructor, not
            // this one. A SECURITY box with no passwords therefore needs an explicit empty array.
            this.passwords = passwords;
        }
        #endregion


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // In SECURITY mode the previous value is never shown as text.
            if (Style != TextStyle.SECURITY)
            {
                textBox.Text = ValueText;
            }
            textBox.TextSelected = true;
        }

        /// <summary>
        /// Escape cancels, and Enter runs the same validation as the OK button and the keypad
        /// Enter. Other keys go to the base class.
        /// </summary>
        protected override bool ProcessKeyUp(XKeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    DialogResult = DialogResult.Cancel;
                    e.Handled = true;
                    break;
                case Keys.Enter:
                    numericKeyPad_OnPadEnter(this, EventArgs.Empty);
                    e.Handled = true;
                    break;
            }
            return e.Handled ? true : base.ProcessKeyUp(e);
        }

        private void numericKeyPad_OnPadEnter(object sender, EventArgs e)
        {
            double value = Double.NaN;
            bool validateOK = false;

            // In SECURITY mode an empty text is always rejected, even when no passwords are set.
            if (Style == TextStyle.SECURITY)
            {
                if (textBox.Text!=string.Empty)
                {
                    string inputText = textBox.Text;
                    if (passwordHandle != null)
                    {
                        if (passwordHandle(inputText, passwordInMD5, passwords))
                        {
                            validateOK = true;
                        }
                    }
                    else
                    {
                        if (passwords.Length > 0)
                        {
                            for (int i = 0; i < passwords.Length; i++)
                            {
                                if (passwords[i] == inputText)
                                {
                                    validateOK = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            validateOK = true;
                        }
                    }
                }

                if (validateOK)
                {
                    // The parse result is not checked. A non-numeric password still ends with OK,
                    // and Value takes whatever the parse left in value.
                    TextConverter.TryParse(textBox.Text, out value);
                }
            }
            else
            {
                // A failed parse or a NaN result is rejected before any validator runs.
                if (TextConverter.TryParse(textBox.Text, out value) && !double.IsNaN(value))
                {
                    if (ValidatingInputRange != null)
                    {
                        if (ValidatingInputRange(value))
                        {
                            validateOK = true;
                        }
                    }
                    else if (Validating != null)
                    {
                        if (Validating())
                        {
                            validateOK = true;
                        }
                    }
                    else
                    {
                        // With no delegates set, the value is checked against the rounded limits
                        // at the current Decimals.
                        validateOK = value.IsValueInRange(LowLimit, HighLimit, Decimals);
                    }
                }
            }
            
            if (validateOK)
            {
                // Only INTEGER changes the number before storing it. Math.Round(value, 0) rounds
                // halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                if (Style == TextStyle.NORMAL)
                    Value = value;
                else if (Style == TextStyle.INTEGER)
                    Value = Math.Round(value, 0);
                else
                    Value = value;

                // Setting DialogResult is the only way this handler ends the dialog, and it
                // happens only on success.
                DialogResult = DialogResult.OK;
            }
            else
            {
                // On failure the form stays open and the text is reselected for re-entry.
                Sound.Error();
                textBox.SetError();
                textBox.TextSelected = true;
            }
        }

        /// <summary>
        /// This is never assigned in InitializeComponent, so Dispose only reaches base.Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the four child controls with fixed pixel positions on a 480x800 client area. The
        /// BackOK title style set here is replaced by CancelOK in the constructor. The keypad's
        /// OnPadEnter is wired here, not in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.numericKeyPad = new ucNumericKeyPad();
            this.textBox = new ucTextBox();
            this.titleBar = new ucTitleBar();
            this.lblRange = new ucLabel();
            this.SuspendLayout();
            // 
            // numericKeyPad
            // 
            this.numericKeyPad.IsScientificNum = false;
            this.numericKeyPad.Location = new Point(0, 450);
            this.numericKeyPad.Name = "numericKeyPad";
            this.numericKeyPad.Selected = false;
            this.numericKeyPad.Size = new Size(480, 350);
            this.numericKeyPad.Style = TextStyle.NORMAL;
            this.numericKeyPad.TabIndex = 2;
            this.numericKeyPad.OnPadEnter += new OnPadEnterEventHandler(this.numericKeyPad_OnPadEnter);
            // 
            // textBox
            // 
            this.textBox.Active = false;
            this.textBox.DashBorder = false;
            this.textBox.DelectEnble = true;
            this.textBox.InputIndex = -1;
            this.textBox.Location = new Point(20, 120);
            this.textBox.MaxLength = 16;
            this.textBox.Name = "textBox";
            this.textBox.Size = new Size(442, 160);
            this.textBox.TabIndex = 1;
            // 
            // titleBar
            // 
            this.titleBar.ForeColor = Color.FromArgb(200, 200, 200);
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new Size(480, 70);
            this.titleBar.Style = TitleBarStyle.BackOK;
            this.titleBar.TabIndex = 6;
            // 
            // lblRange
            // 
            this.lblRange.IsDefaultColorKey = false;
            this.lblRange.Location = new Point(4, 390);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new Size(480, 54);
            this.lblRange.TabIndex = 8;
            this.lblRange.TextImageRelationStyle = default(TextImageRelationStyle);
            // 
            // NewNumericBox
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(480, 800);
            this.Controls.Add(this.lblRange);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.numericKeyPad);
            this.Controls.Add(this.textBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "NumericBox";
            this.Text = "INumericInputBox";
            this.ResumeLayout(false);
        }
    }


}
