/*
 * Modal single-choice picker for a method step. The caller sets SelectionLabels and
 * SelectionValues, and optionally CurrentSelection, then calls InitialForm to build radio items in
 * the combo box. After ShowDialog returns OK, the caller reads the chosen item back from
 * CurrentSelection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.Resources;


namespace SOLVIZA.SDCControls.Forms
{
    public class SDCMethodSingleSelectionForm : SDCMethodEditBaseForm
    {
        protected SDCComboBox comboBox;

        #region variables

        private List<String> selectionLabels; 
        public List<String> SelectionLabels
        {
            get { return selectionLabels; }
            set { selectionLabels = value; }
        }

        private List<int> selectionValues;
        public List<int> SelectionValues
        {
            get { return selectionValues; }
            set { selectionValues = value; }
        }

        private int currentSelection;
        public int CurrentSelection
        {
            get { return currentSelection; }
            set { currentSelection = value; }
        }

        #endregion

        #region constructors
        public SDCMethodSingleSelectionForm(String methodTitle, String methodHelp):
            base(methodTitle, methodHelp)
		{
            SuspendLayout();

            comboBox = new SDCComboBox();

            this.Controls.Add(comboBox);

            // -1 is the starting value until the caller sets one; InitialForm passes it to
            // GenerateRadioList as the preselected item.
            CurrentSelection = -1;

            // The title bar's right button confirms the choice.
            this.titleBar.RightButton.Tapped += new EventHandler(ButtonOK_Tapped);

            ResumeLayout();
		}


		#endregion

        #region MethodSelection methods

        public override bool InitialForm()
        {
            bool retOK = false;

            if (base.InitialForm())
            {
                // Both lists must be set or the result is false, although only the labels and the
                // current selection are passed to the combo box.
                if ((this.SelectionLabels != null) && (this.SelectionValues != null))
                {
                    retOK = this.comboBox.GenerateRadioList(this.SelectionLabels, this.CurrentSelection);
                }
            }

            return retOK;
        }


        protected void ButtonOK_Tapped(object sender, EventArgs e)
        {
            // Stores whatever the combo box reports. Setting DialogResult on a modal form also
            // closes it, so the caller's ShowDialog returns OK.
            this.CurrentSelection = this.comboBox.GetRadioItemsValue();

            this.DialogResult = DialogResult.OK;
        }

        #endregion


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.SelectionLabels = null;
                this.SelectionValues = null;
            }
            
            base.Dispose(disposing);
        }


    }
}
