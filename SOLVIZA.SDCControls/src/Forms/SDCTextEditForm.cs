/*
 * Dialog that edits one variable as text, either in an edit box or in a date box, chosen by the
 * variable's EditControlType. InitialEditBox loads the current value and its limits into the edit
 * pad and keeps the loaded text to revert to. Each typed key is checked by the variable. OK writes
 * the text back through the matching setter and restores the loaded text when the loop warning is
 * declined or the setter returns a non-zero message id. Channel text delivered through the
 * registered handler replaces the whole text.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Resources;
using SDCModule;
using SDCModule.SDCDrawClass;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Components;

namespace SOLVIZA.SDCControls.Forms
{
	public class SDCTextEditForm : SDCVariableBaseForm
    {
        protected SDCTextEditBox textEditPad;

        protected string originalString = string.Empty;
		protected SDCTextType editStyle = SDCTextType.INVALID;
		protected bool isPassword = false;

        public SDCTextEditForm(SDCVariable variableData, bool isReadOnly)
        {
            this.mainVariable = variableData;
            this.isReadOnly = isReadOnly;
            InitializeComponent();
            // This registration is undone in both OnClosing and Dispose.
            RegisterGetChannelTextEventHandler(GetChannelsText);
        }

        private void InitializeComponent()
        {
            this.textEditPad = new SDCTextEditBox();
            this.SuspendLayout();

            // 
            // textEditPad
            // 
			this.textEditPad.TabIndex = 0;
			this.textEditPad.TabStop = true;
            this.textEditPad.Location = new System.Drawing.Point(0, 120);
            this.textEditPad.SDCTextEditBoxIsInputValidEvent +=
                 new SDCTextEditBoxIsInputValidEventHandler(SDCTextEditBoxIsInputValid);
            this.textEditPad.SDCTextEditBoxOnPadEnter = new System.EventHandler(this.ButtonOK_Tapped);

            this.Controls.Add(this.textEditPad);
            this.ResumeLayout(false);
        }

        public override bool InitialForm()
        {
            bool ret = false;
            this.SuspendLayout();
            if (base.InitialForm())
            {
                ret = InitialEditBox();
            }
            this.ResumeLayout();

            return ret;
        }

        /// <summary>
        /// For an edit box the result is true even when GetEditBoxValue fails, leaving the pad
        /// unfilled. A date box returns true only on success, and any other control type returns
        /// false.
        /// </summary>
        protected bool InitialEditBox()
		{
			bool ret = false;
            int maxChars = 0, decPrecision = 0;

            if (mainVariable is not null)
            {
				if(mainVariable.EditControlType == VariableEditControlType.EDIT_BOX)
				{
					if(mainVariable.GetEditBoxValue(
						ref originalString, ref maxChars, ref decPrecision, ref editStyle, ref isPassword) == RETURNCODE.SUCCESS)
					{
						// A zero maximum keeps the edit box's existing MaxLength.
						if (maxChars > 0) textEditPad.editBox.MaxLength = maxChars;
                        textEditPad.editBox.DecimalLength = decPrecision;
                        textEditPad.editBox.Text = originalString;
                        textEditPad.editBox.BoxStyle = BoxStyle.TextBox;
                        textEditPad.editBox.Style = editStyle;
						textEditPad.editBox.IsPassword = isPassword;
                        // Places the input index on the last character, e.g. 3 for "12.5" and -1
                        // for empty text, and selects the whole text.
                        textEditPad.editBox.InputIndex = textEditPad.editBox.Text.Length - 1;
                        textEditPad.editBox.TextSelected = true;
					}
					ret = true;

				}
				else if (mainVariable.EditControlType == VariableEditControlType.DATE_BOX)
				{
					if (mainVariable.GetDateBoxValue(ref originalString) == RETURNCODE.SUCCESS)
					{
                        textEditPad.editBox.MaxLength = 10;
                        textEditPad.editBox.DecimalLength = 1;
                        textEditPad.editBox.Text = originalString;
                        textEditPad.editBox.InputIndex = textEditPad.editBox.Text.Length - 1;
                        textEditPad.editBox.BoxStyle = BoxStyle.TextBox;
                        // Date boxes are fixed to 10 characters and the DATE_DDMMMYYYY style,
                        // which is also stored in editStyle.
                        textEditPad.editBox.Style = editStyle = SDCTextType.DATE_DDMMMYYYY;
						textEditPad.editBox.IsPassword = false;
						ret = true;
					}

				}
            }

			return ret;
		}

        protected bool SDCTextEditBoxIsInputValid(char key, string editBoxText, bool isEditBoxTextSelected)
        {
            bool ret = false;

            if (mainVariable is not null)
            {
                // The key is passed as its int code, while the text, input index and selection are
                // read from the edit box itself rather than from the handler's arguments.
                ret = mainVariable.IsInputValid((int)key, textEditPad.editBox.Text, textEditPad.editBox.InputIndex, textEditPad.editBox.TextSelected);
            }

            return ret;
        }

        protected void UndoChanges()
        {
            textEditPad.editBox.Text = this.originalString;
        }

        protected override void ButtonOK_Tapped(object sender, EventArgs e)
		{
            if (LoopWarningConfirm())
            {
                // msgId stays 0 for other control types, so they go straight to the base OK
                // handling.
                int msgId = 0;
                if (mainVariable.EditControlType == VariableEditControlType.EDIT_BOX)
                {
                    msgId = mainVariable.SetEditBoxValue(textEditPad.editBox.Text);
                }
                else if (mainVariable.EditControlType == VariableEditControlType.DATE_BOX)
                {
                    msgId = mainVariable.SetDateBoxValue(textEditPad.editBox.Text);
                }

                // A non-zero id reports the failure and restores the loaded text; only a zero id
                // continues to the base OK handling.
                if (msgId != 0)
                {
                    NotifySetValueFailed(msgId);
                    UndoChanges();
                }
                else
                {
                    base.ButtonOK_Tapped(sender, e);
                }
            }
            else
            {
                UndoChanges();
            }
		}

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            this.UnregisterGetChannelTextEventHandler();
            base.OnClosing(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            textEditPad.editBox.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            this.textEditPad.SDCTextEditBoxIsInputValidEvent -=
                 new SDCTextEditBoxIsInputValidEventHandler(SDCTextEditBoxIsInputValid);
            this.UnregisterGetChannelTextEventHandler();
            base.Dispose(disposing);
        }

        protected bool GetChannelsText(string channelText)
        {
            bool ret = false;
            // Null or empty channel text leaves the box unchanged and returns false.
            if (!string.IsNullOrEmpty(channelText))
            {
                textEditPad.editBox.Text = channelText;
                ret = true;
            }

            return ret;
        }
    }
}
