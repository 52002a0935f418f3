/*
 * Lets a method pick values from a list of check items. The caller sets SelectionLabels,
 * SelectionValues and CurrentSelection, then calls InitialForm. InitialForm pairs labels with
 * values into EnumData entries and builds the check box from them. After ShowDialog returns OK,
 * CurrentSelection holds the value read back from the check box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources.Themes;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

using SDCModule;

using SDCModule.SDCDrawClass;


namespace SOLVIZA.SDCControls.Forms
{
    public class SDCMethodMultiSelectionForm : SDCMethodEditBaseForm
    {
        #region // Field

        protected SDCCheckBox checkBox = null;
        protected List<EnumData> checkItemList = null;

        List<string> selectionLabels;
        List<int> selectionValues;
        uint selectedValue;

        #endregion // Field

        #region // Properties

        public List<string> SelectionLabels
        {
            get { return selectionLabels; }
            set { selectionLabels = value; }
        }

        public List<int> SelectionValues
        {
            get { return selectionValues; }
            set { selectionValues = value; }
        }

        public uint CurrentSelection
        {
            get { return selectedValue; }
            set { selectedValue = value; }
        }

        #endregion // Properties

        public SDCMethodMultiSelectionForm(string methodTitle, string methodHelp)
            : base(methodTitle, methodHelp)
        {
            SuspendLayout();

            checkBox = new SDCCheckBox();
            Controls.Add(checkBox);

            // Stays zero unless the caller sets CurrentSelection before calling InitialForm.
            CurrentSelection = 0;

            checkItemList = new List<EnumData>();

            // The title bar's right button, which shows the OK image set by the base form,
            // confirms the selection.
            titleBar.RightButton.Tapped += new EventHandler(ButtonOK_Tapped);

            ResumeLayout();
        }

        public override bool InitialForm()
        {
            bool bRet = false;
            EnumData data = new EnumData();
            int index = 0;

            if (base.InitialForm())
            {
                // Returns false when either list is missing.
                if (SelectionLabels != null && SelectionValues != null)
                {
                    // Pairs entries by index, so SelectionValues needs at least as many entries as
                    // SelectionLabels or the indexing throws. Example: labels A and B with values
                    // 1 and 2 give entries (A, 1) and (B, 2), with each value cast to uint.
                    foreach (string lablelString in SelectionLabels)
                    {
                        data.DescriptionString = lablelString;
                        data.EnumValue = (uint)SelectionValues[index++];
                        checkItemList.Add(data);
                        // A fresh EnumData for each label keeps every list entry a separate
                        // object.
                        data = new EnumData();
                    }

                    checkBox.CheckItemList = checkItemList;
                    // The check box's result from building its items around the current selection
                    // becomes the return value.
                    bRet = checkBox.GenerateCheckItemList(CurrentSelection);
                }
            }
            return bRet;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ButtonOK_Tapped(object sender, EventArgs e)
        {
            CurrentSelection = checkBox.GetCheckItemsValue();
            // Setting DialogResult on a modal form ends ShowDialog with OK.
            this.DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the entries handed to the check box and drops the caller's label and
                // value lists.
                checkItemList.Clear();
                checkItemList = null;
                SelectionLabels = null;
                SelectionValues = null;
            }
            base.Dispose(disposing);
        }
    }
}
