/*
 * Base class for the modal forms that edit one variable or one draw bit. The static
 * RunVariableEditForm entry points wrap a native variable handle in an SDCVariable and pick a
 * concrete edit form from its edit control type and data type. They then run the pre-edit actions
 * and InitialForm, show the form modally and dispose it. The fields mainVariable and bitData
 * select the mode: each method here checks mainVariable first and falls back to bitData. The title
 * bar's OK button runs the post-edit actions and closes with OK, and subclasses override it to
 * write the value first.
 */
using System;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SDCModule;
using SDCModule.SDCDrawClass;
using SOLVIZA.SDCControls.Resources;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCVariableBaseForm : SDCBaseForm
    {
        /// <summary>
        /// Set by subclass constructors; checked before bitData throughout this class.
        /// </summary>
        protected SDCVariable mainVariable = null;
        protected SDCDrawBit bitData = null;
        protected bool isReadOnly = false;

        /// <summary>
        /// Set per run by RunVariableEditForm from its caller's argument.
        /// </summary>
        private bool isImmediateCommit = false;
        public bool IsImmediateCommit
        {
            get { return isImmediateCommit; }
            set { isImmediateCommit = value; }
        }

        #region constructors
        protected SDCVariableBaseForm()
        {
            // Required for Windows Form Designer support
            InitializeComponent();
        }
        #endregion

        #region edit form event handler
        public static DialogResult RunVariableEditForm(IntPtr variableBaseData, bool isFormReadOnly, bool isImmediateCommit)
        {
            // Cancel is returned when the variable fails to initialize, when no form matches, or
            // when the pre-edit actions or InitialForm fail.
            DialogResult ret = DialogResult.Cancel;

            SDCVariable varData = new SDCVariable(variableBaseData);
            if ((varData != null) && (varData.InitialVariable() == RETURNCODE.SUCCESS))
            {
                SDCVariableBaseForm varForm = GetVariableEditForm(varData, isFormReadOnly);
                
                if (varForm != null)
                {
                    varForm.IsImmediateCommit = isImmediateCommit;

                    // The dialog is shown only when the pre-edit actions succeed and the form
                    // initializes.
                    if ((varForm.mainVariable.DoPreEditActions() == RETURNCODE.SUCCESS) && varForm.InitialForm())
                    {
                        ret = varForm.ShowDialog();
                    }

                    // Once created, the form is disposed explicitly on every path, including when
                    // it was never shown.
                    varForm.Dispose(); varForm = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Same flow as the overload above, except that the variable is built from the handle
        /// together with varID.
        /// </summary>
        public static DialogResult RunVariableEditForm(IntPtr variableBaseData, uint varID, bool isFormReadOnly, bool isImmediateCommit)
        {
            DialogResult ret = DialogResult.Cancel;

            SDCVariable varData = new SDCVariable(variableBaseData, varID);
            if ((varData != null) && (varData.InitialVariable() == RETURNCODE.SUCCESS))
            {
                SDCVariableBaseForm varForm = GetVariableEditForm(varData, isFormReadOnly);

                if (varForm != null)
                {
                    varForm.IsImmediateCommit = isImmediateCommit;

                    if ((varForm.mainVariable.DoPreEditActions() == RETURNCODE.SUCCESS) && varForm.InitialForm())
                    {
                        ret = varForm.ShowDialog();
                    }

                    varForm.Dispose(); varForm = null;
                }
            }

            return ret;
        }

        protected static SDCVariableBaseForm GetVariableEditForm(SDCVariable variableData, bool isFormReadOnly)
        {
            SDCVariableBaseForm hostForm = null;

            // MultiSelect maps to the check-box form and SingleSelect to the single-select form.
            // SimpleEdit and ConstantAndTimeEdit map to the numeric form for number types or the
            // text form for string types; for example, SimpleEdit with as_Float gives
            // SDCNumericEditForm. Any other combination leaves null, and the callers then return
            // Cancel.
            switch (variableData.EditControlType)
            {
                case VariableEditControlType.MultiSelect:
                    hostForm = new SDCMultiSelectForm(variableData, isFormReadOnly);
                    break;
                case VariableEditControlType.SingleSelect:
                    hostForm = new SDCSingleSelectForm(variableData, isFormReadOnly);
                    break;
                case VariableEditControlType.SimpleEdit:
                case VariableEditControlType.ConstantAndTimeEdit:
                    {
                        if ((variableData.CurrentType == variableType.as_Int) ||
                            (variableData.CurrentType == variableType.as_Unsigned) ||
                            (variableData.CurrentType == variableType.as_Float) ||
                            (variableData.CurrentType == variableType.as_Double))
                        {
                            hostForm = new SDCNumericEditForm(variableData, isFormReadOnly);
                        }
                        else if ((variableData.CurrentType == variableType.as_Ascii) ||
                                 (variableData.CurrentType == variableType.as_Password) ||
                                 (variableData.CurrentType == variableType.as_EUC) ||
                                 (variableData.CurrentType == variableType.as_VisibleString) ||
                                 (variableData.CurrentType == variableType.as_OctetString))
                        {
                            hostForm = new SDCTextEditForm(variableData, isFormReadOnly);
                        }
                    }
                    break;
            }

            return hostForm;
        }

        /// <summary>
        /// Returns false when neither a variable nor a bit is set, which the runners treat as a
        /// reason not to show the form.
        /// </summary>
        public virtual bool InitialForm()
        {
            bool retOK = false;

            if (mainVariable != null)
            {
                this.titleBar.Title = mainVariable.Label;

                this.InitialToolBar();

                retOK = true;
            }
            else if (bitData != null)
            {
                this.titleBar.Title = bitData.GetLabel();

                this.InitialToolBar();

                retOK = true;
            }

            return retOK;
        }

        protected virtual void InitialToolBar()
        {
            this.InitialHelpButton();
        }

        protected virtual void InitialHelpButton()
        {
            // && binds tighter than ||, so the condition reads as "variable with help text" or
            // "bit with help text".
            if ((mainVariable != null) && !String.IsNullOrEmpty(mainVariable.Help) ||
                (bitData != null) && !String.IsNullOrEmpty(bitData.GetHelp()))
            {
                this.sdcToolBar.ButtonHelp.Enabled = true;
                this.sdcToolBar.ButtonHelp.Visible = true;

                // Removing before adding avoids a duplicate handler, because InitialForm can run
                // again, for example when the check-box editor rebuilds its list.
                this.sdcToolBar.ButtonHelp.Tapped -= new EventHandler(ButtonHelp_Tapped);
                this.sdcToolBar.ButtonHelp.Tapped += new EventHandler(ButtonHelp_Tapped);
            }
            else
            {
                // Help stays hidden when neither source has help text.
                this.sdcToolBar.ButtonHelp.Enabled = false;
                this.sdcToolBar.ButtonHelp.Visible = false;
            }
        }

        protected virtual void ButtonHelp_Tapped(object sender, EventArgs e)
        {
            if (mainVariable != null)
            {
                using (SDCHelpForm helpForm = new SDCHelpForm(mainVariable.Help, mainVariable.Label))
                {
                    helpForm.ShowDialog();
                }
            }
            else if (bitData != null)
            {
                using (SDCHelpForm helpForm = new SDCHelpForm(bitData.GetHelp(), bitData.GetLabel()))
                {
                    helpForm.ShowDialog();
                }
            }
        }

        protected virtual void ButtonOK_Tapped(object sender, EventArgs e)
        {
            if (mainVariable != null)
            {
                // Disabling the form ignores further taps while the post-edit actions run.
                this.Enabled = false;
                
                mainVariable.DoPostEditActions();
            }
            else if ((bitData != null) && !bitData.IsDisposed)
            {
                
                this.Enabled = false;

                bitData.DoPostEditActions();
            }

            // Setting DialogResult closes the modal form with OK, even when neither field is set.
            this.DialogResult = DialogResult.OK;
        }


        /// <summary>
        /// The OK handler is wired in this base constructor. Because ButtonOK_Tapped is virtual,
        /// the delegate dispatches to a subclass override, so the override runs when OK is tapped.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout(); 
            // 
            // titleBar
            // 
            this.titleBar.Style = TitleBarStyle.LftNothingRgtImg;
            this.titleBar.RightButton.Image = ImagesManager.General.Ok;
            this.titleBar.RightButton.Tapped += new EventHandler(ButtonOK_Tapped);

            // 
            // SDCVariableBaseForm
            // 

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCBaseDisplayForm";
            this.ResumeLayout(false);
        }

        protected bool LoopWarningConfirm()
        {
            // Defaults to true, so only loop-warning variables or bits prompt the user; after a
            // prompt the result is true only if the message was closed with OK.
            bool retV = true;
            if (((mainVariable != null) && mainVariable.IsLoopWarningVariable()) ||
                ((bitData != null) && bitData.IsLoopWarningVariable()))
            {
                using (SDCMessageForm msgForm = new SDCMessageForm())
                {
                    msgForm.Title = SDCControlResourceManager.GetString("SDC_LoopWarning_Title");
                    msgForm.MessageBox.Text = SDCControlResourceManager.GetString("SDC_LoopWarning_Title_Message");
                    msgForm.ShowDialog();
                    if (msgForm.DialogResult == DialogResult.OK)
                    {
                        retV = true;
                    }
                    else
                    {
                        retV = false;
                    }
                }
            }

            return retV;
        }

        protected void NotifySetValueFailed(int errorCode)
        {
            using (SDCMessageForm msgForm = new SDCMessageForm())
            {
                msgForm.Title = SDCControlResourceManager.GetString("SDC_Variable_Invalid_Input_Title");
                // The error code passed in, such as a nonzero result from SetCheckBoxValue, is
                // turned into message text by the resource manager.
                msgForm.MessageBox.Text = SDCControlResourceManager.GetSDC625APPErrorString(errorCode);
                msgForm.ShowDialog();
            }
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The references are cleared only when disposing is true, then the base form is
            // disposed.
            if (disposing) 
            {
                mainVariable = null;
                bitData = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
