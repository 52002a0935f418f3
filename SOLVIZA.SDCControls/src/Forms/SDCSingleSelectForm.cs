/*
 * Edits an enumerated variable through a combo box of its options. InitialForm runs the base
 * initialisation and then builds the options from the variable's current enum data.
 * ButtonOK_Tapped writes the selected value back after a loop-warning confirmation. If the write
 * fails or the confirmation is declined, UndoChanges rebuilds the options from the variable's
 * current value.
 */
using System;
using System.Collections.Generic;
using SDCModule.SDCDrawClass;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SOLVIZA.SDCControls;
using System.Windows.Forms;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.UI.Components;
using XmasCE.IO.Log;


namespace SOLVIZA.SDCControls.Forms
{
    public class SDCSingleSelectForm : SDCVariableBaseForm
    {
        /// <summary>
        /// This combo box holds the generated options. UndoChanges clears its child controls before
        /// rebuilding them.
        /// </summary>
        protected SDCComboBox comboBox;

        /// <summary>
        /// GetComboBoxValue fills this list through its out parameter, and the combo box options
        /// are built from it.
        /// </summary>
        protected List<EnumData> RadioItemList;


        /// <summary>
        /// The constructor only stores the variable and the read-only flag. The options appear once
        /// InitialForm is called.
        /// </summary>
        public SDCSingleSelectForm(SDCVariable variableData, bool isReadOnly) 
        {
            this.mainVariable = variableData;
            this.isReadOnly = isReadOnly;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.comboBox = new SDCComboBox();

            this.SuspendLayout();

            this.comboBox.Name = "comboBox";
            this.Controls.Add(this.comboBox);

            this.ResumeLayout(false);
        }

        //UndoChanges用到了initialform
        //1.Radiolist是保存了数据
        //2.重新generate按钮

        public override bool InitialForm()
        {
   
            // The result is true only when both the base initialisation and the option generation
            // succeed.
            bool retval = false;
            this.SuspendLayout();
            if (base.InitialForm())
            {
                retval = GenerateRadioList();
            }
            this.ResumeLayout();
            return retval;

        }

        protected bool GenerateRadioList()
        {
            bool retval = false;

            // A null variable, or one whose edit control is not ENUM, produces no options and a
            // result of false.
            if (mainVariable != null && mainVariable.EditControlType == VariableEditControlType.ENUM)
            {
                string currValue;
                // Any return code other than SUCCESS leaves the combo box untouched and returns
                // false.
                if (mainVariable.GetComboBoxValue(out RadioItemList, out currValue) == RETURNCODE.SUCCESS)
                {
                    retval = comboBox.GenerateRadioList(RadioItemList, currValue);
                }
            }
            return retval;
        }


        /// <summary>
        /// The existing options are dropped and InitialForm runs again, so the options and the
        /// selection reflect the variable's value as stored.
        /// </summary>
        protected void UndoChanges()
        {
            comboBox.Controls.Clear();
            this.InitialForm();
        }

        protected override void ButtonOK_Tapped(object sender, EventArgs e)
        {
           
            if (LoopWarningConfirm())
            {
                // A value of -1 means nothing is selected, and then OK goes through without
                // writing a value.
                int selectedValue = comboBox.GetRadioItemsValue();
                if (selectedValue != -1)
                {                    
                    // The selection is cast to uint for the write, and the int result is checked
                    // against RETURNCODE.SUCCESS.
                    int retval = mainVariable.SetComboBoxValue((uint)selectedValue);
                    if(retval!=(int)RETURNCODE.SUCCESS)
                    {
                        // On failure the user is notified and the options are rebuilt from the
                        // variable's unchanged value. The base OK handler is not called.
                        NotifySetValueFailed(retval);
                        UndoChanges();
                    }
                    else{
                        base.ButtonOK_Tapped(sender, e);
                    }

                }
                else
                {
                    base.ButtonOK_Tapped(sender, e);
                }
            }
            else
            {
                // A declined loop warning reverts the selection, and the base OK handler is not
                // called.
                UndoChanges();
            }
        }

        protected override void Dispose(bool disposing)
        {

            // The variable reference is cleared before the base class disposes.
            this.mainVariable = null;

            base.Dispose(disposing);

        }
    }
}
