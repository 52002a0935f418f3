/*
 * Modal check-box editor with two modes. In the first, a multi-select variable's combined value is
 * read through GetCheckBoxValue and written through SetCheckBoxValue. In the second, a single draw
 * bit is shown as one check item. The constructor used decides which field is set. InitialForm
 * lets the base set the title and help, then builds the check items. The OK button writes the
 * edited value back, and it rebuilds the list instead when the user declines a loop warning or the
 * variable rejects the value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using SOLVIZA.UI.Components;
using SOLVIZA.SDCControls.Resources;


namespace SOLVIZA.SDCControls.Forms
{
    public class SDCMultiSelectForm: SDCVariableBaseForm
    {
        protected SDCCheckBox subItemListBox;

        #region constructors
        public SDCMultiSelectForm(SDCVariable variableData, bool isReadOnly)
        {
            this.mainVariable = variableData;
            // isReadOnly must be assigned before InitializeComponent, which copies it into the
            // check box control.
            this.isReadOnly = isReadOnly;

            // Required for Windows Form Designer support
            this.InitializeComponent();
        }

        public SDCMultiSelectForm(SDCDrawBit drawBit)
        {
            this.bitData = drawBit;
            // The bit editor is always editable.
            this.isReadOnly = false;
            this.IsImmediateCommit = true; //bit type doesnt need to go through SetCheckboxValue

            this.InitializeComponent();
        }

        #endregion

        #region for Windows Form Designer
        
        private void InitializeComponent()
        {
            this.subItemListBox = new SDCCheckBox();
            
            this.SuspendLayout();
            // 
            // subItemListBox
            // 

            this.subItemListBox.Name = "subItemListBox";

            if (this.isReadOnly)
            {
                this.subItemListBox.IsReadOnly = true;
            }
            else
            {
                this.subItemListBox.IsReadOnly = false;
            }

            
            this.Controls.Add(this.subItemListBox);
            
            

            this.ResumeLayout();
        }

        #endregion

        #region Method
        public override bool InitialForm()
        {
            bool retV = false;

            this.SuspendLayout();

            if (base.InitialForm())
            {
                retV = GenerateCheckItemList();
            }
            
            this.ResumeLayout();
            
            return retV;
        }


        protected bool GenerateCheckItemList()
        {
            bool retV = false;

            uint currValue = 0;

            // The variable takes precedence. A variable whose control type is not MultiSelect
            // falls through to the bitData branch, and bitData is null for forms built from a
            // variable, so the result is false.
            if ((mainVariable != null) && 
                (this.mainVariable.EditControlType == VariableEditControlType.MultiSelect))
            {
                List<EnumData> checkItems = null;

                // On success, checkItems holds the options and currValue the current combined
                // value that GenerateCheckItemList uses to preset the checks.
                if (this.mainVariable.GetCheckBoxValue(ref checkItems, ref currValue) == RETURNCODE.SUCCESS)
                {
                    this.subItemListBox.CheckItemList = checkItems;
                    retV = this.subItemListBox.GenerateCheckItemList(currValue);
                }
            }
            else if (this.bitData != null)
            {
                retV = this.subItemListBox.GenerateCheckItem(bitData);
            }

            return retV;
        }

        protected void UndoChanges()
        {
            // Existing check controls are removed first, so InitialForm can regenerate them from
            // the stored value and discard unconfirmed edits.
            this.subItemListBox.Controls.Clear();
            this.InitialForm();
        }

        protected override void ButtonOK_Tapped(object sender, EventArgs e)
        {
            // Read-only forms close with Cancel and write nothing.
            if (!this.isReadOnly)
            {
                if (this.LoopWarningConfirm())
                {
                    if (this.mainVariable != null)
                    {
                        uint value = this.subItemListBox.GetCheckItemsValue();

                        int tmp = this.mainVariable.SetCheckBoxValue(value);
                        // A nonzero result is an error code. It is shown to the user, the list is
                        // rebuilt, and the form stays open.
                        if (tmp != 0)
                        {
                            this.NotifySetValueFailed(tmp);
                            this.UndoChanges();
                        }
                        else
                        {
                            base.ButtonOK_Tapped(sender, e);
                        }
                    }
                    else if (this.bitData != null)
                    {
                        // The bit write has no result to check. The base handler then runs the
                        // post-edit actions and closes with OK.
                        bool value = this.subItemListBox.GetCheckItemValue();
                        this.bitData.WriteValue(value);
                        base.ButtonOK_Tapped(sender, e);
                    }

                }
                else // cancel loop & undo changes
                {
                    this.UndoChanges();
                }
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Both references are cleared here regardless of disposing, while the base clears them
            // only when disposing is true.
            this.mainVariable = null;
            this.bitData = null;

            base.Dispose(disposing);
        }

        #endregion
    }
}
