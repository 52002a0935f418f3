/*
 * Dialog that collects one text or numeric entry for a method step. The constructor builds one
 * edit pad at y 120, either an SDCTextEditBox or an SDCNumericEditBox, and each keystroke is
 * checked against editData.IsEditBoxInputValid. Pressing enter on the pad or tapping the title
 * bar's right button copies the pad text into EditText and sets DialogResult to OK. Channel text
 * arriving through the registered handler replaces the pad content, and the handler is
 * unregistered on closing and again on dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SDCModule;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCMethodTextEditForm : SDCMethodEditBaseForm
    {        
        /// <summary>
        /// Left null, every key is rejected, including the functional keys of the numeric pad.
        /// </summary>
        protected SDCMethodDialogData editData;
        /// <summary>
        /// After construction exactly one of the two pads is non-null; ButtonOK_Tapped, OnLoad and
        /// GetChannelsText rely on that.
        /// </summary>
        private SDCNumericEditBox _numericEditPad = null;
        private SDCTextEditBox _editPad = null;

        /// <summary>
        /// Stays empty until OK is tapped and is set to null on dispose.
        /// </summary>
        private string editText = string.Empty;
       
        public SDCNumericEditBox numericEditPad
        {
            get { return _numericEditPad; }
            set { _numericEditPad = value; }
        }
        
        public SDCTextEditBox editPad
        {
            get { return _editPad; }
            set { _editPad = value; }
        }
        public string EditText
        {
            get { return editText; }
            set { editText = value; }
        }

        /// <summary>
        /// Always builds the text pad.
        /// </summary>
        public SDCMethodTextEditForm(
            string methodTitle, string methodHelp, SDCMethodDialogData methodData)
            : base(methodTitle, methodHelp)
        {
            this.SuspendLayout();
            this.numericEditPad = null;
            this.editData = methodData;


            this.editPad = new SDCTextEditBox();
            this.editPad.Location = new System.Drawing.Point(0, 120);

            this.editPad.SDCTextEditBoxIsInputValidEvent += new SDCTextEditBoxIsInputValidEventHandler(IsInputValid);
            this.editPad.SDCTextEditBoxOnPadEnter = new EventHandler(this.ButtonOK_Tapped);
            this.Controls.Add(this.editPad);
            this.titleBar.RightButton.Tapped += new EventHandler(ButtonOK_Tapped);

            this.EditText = string.Empty;
            RegisterGetChannelTextEventHandler(new OnCopyValueTextEventHandler(GetChannelsText));
            this.ResumeLayout();
        }


        /// <summary>
        /// isNnmeric chooses the numeric pad; otherwise the setup matches the text-only
        /// constructor.
        /// </summary>
        public SDCMethodTextEditForm(
          string methodTitle, string methodHelp, SDCMethodDialogData methodData,bool isNnmeric)
            : base(methodTitle, methodHelp)
        {
            this.SuspendLayout();
            this.editData = methodData;
            if (isNnmeric)
            {
                this.editPad = null;
                this.numericEditPad = new SDCNumericEditBox();
                this.numericEditPad.Location = new System.Drawing.Point(0, 120);

                this.numericEditPad.SDCNumericEditBoxIsInputValidEvent += new SDCNumericEditBoxIsInputValidEventHandler(SDCNumericEditBoxIsInputValid);
                this.numericEditPad.SDCNumericEditBoxOnPadEnter = new EventHandler(this.ButtonOK_Tapped);
                this.Controls.Add(this.numericEditPad);
                
               
            }
            else
            {
                this.numericEditPad = null;
                this.editPad = new SDCTextEditBox();
                this.editPad.Location = new System.Drawing.Point(0, 120);

                this.editPad.SDCTextEditBoxIsInputValidEvent += new SDCTextEditBoxIsInputValidEventHandler(IsInputValid);
                this.editPad.SDCTextEditBoxOnPadEnter = new EventHandler(this.ButtonOK_Tapped);
                this.Controls.Add(this.editPad);
                
            }
           
            this.titleBar.RightButton.Tapped += new EventHandler(ButtonOK_Tapped);

            this.EditText = string.Empty;
            RegisterGetChannelTextEventHandler(new OnCopyValueTextEventHandler(GetChannelsText));
            this.ResumeLayout();
        }

        /// <summary>
        /// When the text is selected the range passed is 0 to Length - 1, otherwise 0 to 0.
        /// Example: "abc" selected gives (0, 2, 3), unselected gives (0, 0, 3); empty selected text
        /// gives an end of -1.
        /// </summary>
        protected bool IsInputValid(char key, string editBoxText, bool isEditBoxTextSelected)
        {         
            bool isInputValid = false;

            if (this.editData != null)
            {
                int selectionEndIndex = 0;
                if (isEditBoxTextSelected == true)
                {
                    selectionEndIndex = editBoxText.Length - 1;
                }

                isInputValid = this.editData.IsEditBoxInputValid(key, editBoxText,
                    0, selectionEndIndex, editBoxText.Length);
            }
            
            return isInputValid;
        }

        /// <summary>
        /// Left, Right, Clear and Enter pass without asking editData; any other key goes through
        /// KeyToAscii and the same range check as IsInputValid.
        /// </summary>
        protected bool SDCNumericEditBoxIsInputValid(string inputValue, Keys key, string editBoxText, bool isEditBoxTextSelected)
        {
            bool isInputValid = false;

            if (this.editData != null)
            {
                bool isFunctional = false;
                int ascii = KeyToAscii(key, out  isFunctional); 
                if (isFunctional == false)
                {
                    int selectionEndIndex = 0;
                    if (isEditBoxTextSelected == true)
                    {
                        selectionEndIndex = editBoxText.Length - 1;
                    }

                    isInputValid = this.editData.IsEditBoxInputValid((char)ascii, editBoxText,
                        0, selectionEndIndex, editBoxText.Length);
                }
                else
                {
                    isInputValid = true;
                }
            }

            return isInputValid;
        }

        /// <summary>
        /// The Keys values of D0-D9, Back and E equal the codes of '0'-'9', backspace and 'E', so
        /// the enum value is used as is; Subtract and Decimal need their own mapping because their
        /// Keys values differ. Any other key returns 0 and is not functional.
        /// </summary>
        protected int KeyToAscii(Keys key, out  bool isFunctional)
        {
            int ascii = 0;
            isFunctional = false;
            if (key >= Keys.D0 && key <= Keys.D9)
                 {
                     // D0 - D9 are ascii 48-57
                     ascii = (int)key; 
                 }
            else if (key == Keys.Subtract) 
                { 
                    ascii = (int)'-'; // 45
                }
            else if (key == Keys.Decimal)
                {
                    ascii = (int)'.'; // 46
                }
             else if (key == Keys.Back)
                 {
                     ascii = (int)key;
                 }
                else if (key == Keys.E)
                {
                    ascii = (int)key;
                }
                else if (key == Keys.Left|| key == Keys.Clear || key == Keys.Right|| key == Keys.Enter)
                {
                    isFunctional = true;
                }

              return ascii;   
        }

        /// <summary>
        /// The text pad is read first; setting DialogResult closes the form when it is shown
        /// modally.
        /// </summary>
        protected void ButtonOK_Tapped(object sender, EventArgs e)
        {
            if(this.editPad!=null)  this.EditText = this.editPad.editBox.Text;
            else if(this.numericEditPad != null) this.EditText = this.numericEditPad.editBox.Text;

            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The channel handler is unregistered even when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.EditText = null;
            }
            UnregisterGetChannelTextEventHandler();

            this.editData = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unregistering here stops channel text from reaching a form that is closing.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            UnregisterGetChannelTextEventHandler();
            base.OnClosing(e);
        }

        /// <summary>
        /// Focus is set after the base load so typing goes straight to the pad.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this.numericEditPad != null) this.numericEditPad.editBox.Focus();
            else this.editPad.editBox.Focus();
        }

        /// <summary>
        /// Null or empty text returns false and leaves the pad as it was; otherwise the whole pad
        /// text is replaced, not appended to.
        /// </summary>
        protected bool GetChannelsText(string channelText)
        {
            bool success = false;

            if (!string.IsNullOrEmpty(channelText))
            {
                if (this.numericEditPad != null) this.numericEditPad.editBox.Text = channelText;
                else this.editPad.editBox.Text = channelText;
                success = true;
            }

            return success;
        }
    }
}
