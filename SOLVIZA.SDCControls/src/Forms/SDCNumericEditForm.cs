/*
 * Edits one numeric variable with an on-screen keypad and writes the result back to it. The
 * constructor stores the variable and read-only flag, builds the pad and registers GetChannelsText
 * as the channel-text handler. InitialForm must then be called to load the variable's text, length
 * limits and style into the pad. Each keypress is screened by SDCNumericEditBoxIsInputValid, and
 * both the pad's Enter and the OK button go through ButtonOK_Tapped, which either writes the text
 * back or restores the loaded text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.DrawBaseListItem;
using SDCModule;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;


namespace SOLVIZA.SDCControls.Forms
{
    public class SDCNumericEditForm : SDCVariableBaseForm
    {
        protected SDCNumericEditBox numericEditPad;

        /// <summary>
        /// Text loaded from the variable by InitialEditBox; UndoChanges restores the pad to it.
        /// </summary>
        protected string originalString = string.Empty;
        protected SDCTextType editStyle = SDCTextType.ASC_II;
        protected bool isPassword = false;


        public SDCNumericEditForm(SDCVariable variableData, bool isReadOnly)
            : base()
        {
            this.mainVariable = variableData;
            this.isReadOnly = isReadOnly;
            InitializeComponent();
            RegisterGetChannelTextEventHandler(new OnCopyValueTextEventHandler(GetChannelsText));
        }

        private void InitializeComponent()
        {
            numericEditPad = new SDCNumericEditBox();
            SuspendLayout();
            numericEditPad.TabIndex = 0;
            numericEditPad.TabStop = true;
            numericEditPad.Location = new Point(0, 120);
            numericEditPad.SDCNumericEditBoxIsInputValidEvent += SDCNumericEditBoxIsInputValid;
            numericEditPad.SDCNumericEditBoxOnPadEnter = ButtonOK_Tapped;
            Controls.Add(numericEditPad);

            ResumeLayout(false);
        }


        public override bool InitialForm()
        {
            bool bRet = false;
            SuspendLayout();
            // Returns false without touching the edit box when the base form fails to initialise;
            // layout is resumed in both cases.
            if (base.InitialForm())
            {
                bRet = InitialEditBox();
            }
            ResumeLayout();

            return bRet;
        }

        protected bool InitialEditBox()
        {
            bool bRet = false;
            Int32 maxLen = 0;
            int decimalLen = 0;

            // The result depends only on the variable being a numeric-edit one. If GetEditBoxValue
            // does not return RETURN_OK, the method still returns true and leaves the pad
            // unconfigured.
            if (mainVariable != null && mainVariable.EditControlType == VariableEditControlType.VariableEditControl_NumericEdit)
            {
                if (mainVariable.GetEditBoxValue(ref originalString, ref maxLen, ref decimalLen, ref editStyle, ref isPassword) == RETURNCODE.RETURN_OK)
                {
                    // A positive maximum length from the variable wins. FLOATING values without
                    // one get 10 characters, and other styles keep the box's own limit.
                    if (maxLen > 0)
                    {
                        numericEditPad.editBox.MaxLength = maxLen;
                    }
                    else if (editStyle == SDCTextType.FLOATING)
                    {
                        numericEditPad.editBox.MaxLength = 10;  // 最大长度，长度可以放置一个负号和一个小数点符号
                    }

                    numericEditPad.editBox.DecimalLength = decimalLen;

                    numericEditPad.editBox.Text = originalString;
                    numericEditPad.editBox.BoxStyle = Windows.Forms.BoxStyle.SunkenThick;

                    numericEditPad.editBox.Style = editStyle;
                    numericEditPad.editBox.IsPassword = isPassword;

                    // 使文本框中光标定位到字符串最后
                    numericEditPad.editBox.InputIndex = originalString.Length - 1;
                    numericEditPad.editBox.TextSelected = true;

                    // 地址编辑时，当文本改变时应立即生效
                    if (mainVariable.SymbolID == 162 && SDCModule.SDCModule.SDCInstance.DeviceIdentity.cUniversalRev <= 5)
                    {
                        // For SymbolID 162 on devices with cUniversalRev at most 5, the shown text
                        // is replaced by g_DevicePollAddr when the two differ. originalString is
                        // not updated, so an undo brings back the variable's own text.
                        if (SDCDrawVariableListItem.g_DevicePollAddr.ToString() != numericEditPad.editBox.Text.Trim())
                        {
                            numericEditPad.editBox.Text = SDCDrawVariableListItem.g_DevicePollAddr.ToString();
                        }
                    }
                }

                bRet = true;
            }

            return bRet;
        }

        protected bool SDCNumericEditBoxIsInputValid(string inputValue, Keys key, string editBoxText, bool isEditBoxTextSelected)
        {
            bool bRet = false;

            if (mainVariable != null)
            {
                bool isFunctional = false;
                // Clear, Enter, Left and Right are always accepted. Every other key is converted
                // and checked by the variable against the pad's current text, cursor index and
                // selection, not against the editBoxText and isEditBoxTextSelected arguments. With
                // no variable, every key is rejected.
                int inputChar = KeyToAscii(key, out isFunctional);
                if (!isFunctional)
                {
                    bRet = mainVariable.IsInputValid(inputChar,
                                                                numericEditPad.editBox.Text,
                                                                numericEditPad.editBox.InputIndex,
                                                                numericEditPad.editBox.TextSelected);
                }
                else
                {
                    bRet = true;
                }
            }

            return bRet;
        }

        protected void UndoChanges()
        {
            // An empty original sets InputIndex to -2; otherwise the cursor goes to the last
            // character, e.g. index 2 for "123".
            numericEditPad.editBox.Text = originalString;
            if (string.IsNullOrEmpty(originalString))
                numericEditPad.editBox.InputIndex = -2;
            else
                numericEditPad.editBox.InputIndex = originalString.Length - 1;
        }

        protected override void ButtonOK_Tapped(object sender, EventArgs e)
        {
            // Declining the loop warning reverts the edit. A nonzero code from SetEditBoxValue
            // reports the failure and also reverts; in both cases base.ButtonOK_Tapped is not
            // reached.
            if (LoopWarningConfirm())
            {
                Int32 rCode = mainVariable.SetEditBoxValue(numericEditPad.editBox.Text);
                if (rCode != 0)
                {
                    NotifySetValueFailed(rCode);
                    UndoChanges();
                }
                else
                {
                    // 地址编辑时，当文本改变时应立即生效
                    if (mainVariable.SymbolID == 162)
                    {
                        // Unlike InitialEditBox, this SymbolID 162 check has no revision
                        // condition. The trimmed text must parse as a byte (0–255) or byte.Parse
                        // throws, and ChangPollAddrFlag only counts up.
                        if (SDCDrawVariableListItem.g_DevicePollAddr.ToString() != numericEditPad.editBox.Text.Trim())
                        {
                            SDCDrawVariableListItem.g_DevicePollAddr = byte.Parse(numericEditPad.editBox.Text.Trim());
                            SDCDrawVariableListItem.ChangPollAddrFlag++;    // 触发地址更改
                        }
                    }

                    base.ButtonOK_Tapped(sender, e);
                }
            }
            else
            {
                UndoChanges();
            }
        }

        protected int KeyToAscii(Keys key, out bool isFunctional)
        {
            int ascii = 0;
            isFunctional = false;
            // Keys.D0 to D9 share their values with ASCII '0' to '9', and Back and E with
            // backspace and 'E', so those are cast directly. The keypad's Subtract and Decimal
            // codes differ from ASCII and are mapped by hand, and any other key returns 0.
            if (key >= Keys.D0 && key <= Keys.D9)
            {
                ascii = (int)key;
            }
            else if (key == Keys.Subtract)
            {
                ascii = 0x2D;   //-
            }
            else if (key == Keys.Decimal)
            {
                ascii = 0x2E;  //.
            }
            else if (key == Keys.Back) ascii = (int)key;
            else if (key == Keys.E) ascii = (int)key;
            else
            {
                if (key == Keys.Clear
                    || key == Keys.Enter
                    || key == Keys.Left
                    || key == Keys.Right)
                {
                    isFunctional = true;
                }
            }
            return ascii;
        }

        protected override void Dispose(bool disposing)
        {
            // UnregisterGetChannelTextEventHandler also runs in OnClosing, so a form that is
            // closed and then disposed calls it twice.
            numericEditPad.SDCNumericEditBoxIsInputValidEvent -= SDCNumericEditBoxIsInputValid;

            UnregisterGetChannelTextEventHandler();

            base.Dispose(disposing);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            UnregisterGetChannelTextEventHandler();

            base.OnClosing(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.numericEditPad.editBox.Focus();
        }

        protected bool GetChannelsText(string channelText)
        {
            bool bRet = false;

            // Null or empty channel text leaves the box unchanged and returns false.
            if (!string.IsNullOrEmpty(channelText))
            {
                this.numericEditPad.editBox.Text = channelText;
                bRet = true;
            }

            return bRet;
        }
    }
}
