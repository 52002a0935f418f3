using System;

using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

using SOLVIZA.SDCControls.Resources;
using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    public delegate bool SDCTextEditBoxIsInputValidEventHandler(Char key, string editBoxText, bool isEditBoxTextSelected);

    /// <summary>
    /// SDCTextBox:
    /// Custom control inherits from and extends the display and functionality of 
    /// the inherited ucTextKeyPadTextBox class.
    /// The control is created to be configurable in several place to display the data.
    /// The control is hosted into the SDC Form panel.
    /// </summary>
    public class SDCTextBox : ucTextKeyPadTextBox
    {
        #region Events and Handlers
        public event SDCTextEditBoxIsInputValidEventHandler SDCTextEditBoxIsInputValidEvent = null;
        #endregion

        #region Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public SDCTextBox()
        {
            OnGetTextHandle += new ucTextBoxInternalEvents(InternalValueCopy);
        }

        /// <summary>
        /// Gets the valid characters for text.
        /// </summary>
        /// <param name="c">character from user</param>
        /// <returns></returns>
        protected bool TextControlIsValid(char c)
        {
            bool isValid = false;
            isValid = ucIsPrintableChar(c);

            return isValid;
        }

        /// <summary>
        /// True if the value is printable
        /// </summary>
        /// <param name="c"></param>
        /// <returns>True/False</returns>
        protected bool ucIsPrintableChar(char c)
        {
            // Printable ASCII 0x20 to 0x7E inclusive, so the space character counts as printable.
            return (c >= (char)0x20 && c <= (char)0x7e);
        }

        /// <summary>
        /// Maps a key to the character it types, or '\0' when the key types none.
        /// </summary>
        private static Char KeyDataToChar(Keys keyData)
        {
            Keys keyCode = keyData & Keys.KeyCode;
            if (keyCode >= Keys.A && keyCode <= Keys.Z)
            {
                bool upper = ((keyData & Keys.Shift) == Keys.Shift) != Control.IsKeyLocked(Keys.CapsLock);
                return upper ? (Char)keyCode : Char.ToLowerInvariant((Char)keyCode);
            }
            if ((keyCode >= Keys.D0 && keyCode <= Keys.D9) || keyCode == Keys.Space)
                return (Char)keyCode;
            if (keyCode >= Keys.NumPad0 && keyCode <= Keys.NumPad9)
                return (Char)('0' + ((int)keyCode - (int)Keys.NumPad0));
            return '\0';
        }
        #endregion

        /// <summary>
        /// Delete and Back edit directly without consulting the validator.
        /// </summary>
        public override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Delete:
                    this.DeleteCharacter();
                    return true;
                case Keys.Back:
                    this.KeyBack();
                    return true;
                default:
                    // Only letter, digit and space keys yield a character; Shift and Caps Lock
                    // select the letter case.
                    Char c = KeyDataToChar(keyData);
                    if (TextControlIsValid(c))
                    {
                        // With no validator subscribed, no character is inserted.
                        if (SDCTextEditBoxIsInputValidEvent != null)
                        {
                            if (SDCTextEditBoxIsInputValidEvent(c, this.Text, this.TextSelected) == true)
                            {
                                InputChar(c.ToString());
                            }
                        }
                    }
                    else if (c == SDCConsts.SPACE_CHAR)
                    {
                        if (SDCTextEditBoxIsInputValidEvent != null)
                        {
                            if (SDCTextEditBoxIsInputValidEvent(c, "", false) == true)
                            {
                                InputChar(c.ToString());
                            }
                        }
                    }
                    // Every other key is reported as handled, so base key processing never sees
                    // it.
                    return true;
            }
        }
    }
}
