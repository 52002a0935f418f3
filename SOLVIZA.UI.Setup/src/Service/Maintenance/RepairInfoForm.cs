/*
 * Collects a repair record through a full-screen form. Each list item opens a keypad or a date
 * editor, and only an OK result copies the edited value into the shared info object and into that
 * item's tail text. The record starts with today's date, and the caller reads it through Info once
 * the form closes with OK. The title bar's right button returns OK only when the brief info and
 * the operator are both filled in. The left button asks for confirmation before returning Cancel.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using XmasCE.IO;
using XmasCE.Resources.Strings;
using XmasCE.IO.Log;
using SOLVIZA.UI.Base;
using SOLVIZA.Core;

using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;
using SOLVIZA.UI.Components.PopupForms;

namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    public partial class RepairInfoForm : ucForm
    {
        /// <summary>
        /// The setter only replaces the field and does not refresh the tail texts on the list
        /// items, so values set here are not shown until an item is edited.
        /// </summary>
        public RepairInfo Info { get => info; set => info = value; }

        private RepairInfo info = new RepairInfo();

        public RepairInfoForm()
        {
            InitializeComponent();
            titleBar.Title = StringsManager.GetString("Maintenance_RepairInfo");
            titleBar.RightButton.Tapped += BottomButton_Tapped;
            // Both buttons are set to DialogResult.None so that a tap does not close the form by
            // itself; the Tapped handlers decide when to set DialogResult.
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += LeftButton_Tapped;
            // Only the two fields checked in BottomButton_Tapped get the yellow required marker,
            // which is an asterisk followed by the localized text in parentheses.
            lbBriefInfo.TailAdditionalText = lbOperator.TailAdditionalText = "*" + string.Format("({0})", StringsManager.GetString("ItemRequired"));
            lbBriefInfo.TailAdditionalTextColor = lbOperator.TailAdditionalTextColor = Color.Yellow;

            SuspendLayout();
            // Shows and stores the current date, so a record saved without touching the date item
            // still carries one.
            lbDate.TailText = DateTime.Now.ToString(DateTimeEx.FinalDateFormat);
            info.RepairDate = DateTime.Now;
            ResumeLayout(false);
        }

        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            // Closes with Cancel only when the user confirms with OK; choosing Cancel in the popup
            // leaves the form open with its edits kept.
            if (GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AbandonModification"), StringsManager.GetString("Maintenance_RepairInfo"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) == DialogResult.OK)
                DialogResult = DialogResult.Cancel;
        }

        private void BottomButton_Tapped(object sender, EventArgs e)
        {
            // Null or empty strings fail this check, but whitespace-only text passes; the repair
            // content is optional.
            if (!string.IsNullOrEmpty(info.BriefInfo) && !string.IsNullOrEmpty(info.Operator))
            {
                DialogResult = DialogResult.OK;
            }
            else
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Maintenance_RepairInfoNotComplete"), StringsManager.GetString("Maintenance_RepairInfo"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void lbBriefInfo_Tapped(object sender, EventArgs e)
        {
            using (KeypadBox keypadBox = new KeypadBox())
            {
                keypadBox.Title = lbBriefInfo.HeadText;
                keypadBox.PadText = info.BriefInfo;
                // Input is capped at 60 characters, the same limit used by the other two text
                // items.
                keypadBox.MaxLength = 60;
                // On any result other than OK, both the record and the label keep their previous
                // values.
                if (keypadBox.ShowDialog() == DialogResult.OK)
                {
                    info.BriefInfo = keypadBox.PadText;
                    lbBriefInfo.TailText = keypadBox.PadText;
                }
            }
        }

        private void lbContent_Tapped(object sender, EventArgs e)
        {
            using (KeypadBox keypadBox = new KeypadBox())
            {
                keypadBox.Title = lbContent.HeadText;
                keypadBox.PadText = info.RepairContent;
                keypadBox.MaxLength = 60;
                if (keypadBox.ShowDialog() == DialogResult.OK)
                {
                    info.RepairContent = keypadBox.PadText;
                    lbContent.TailText = keypadBox.PadText;
                }
            }
        }

        private void lbOperator_Tapped(object sender, EventArgs e)
        {
            using (KeypadBox keypadBox = new KeypadBox())
            {
                keypadBox.Title = lbOperator.HeadText;
                keypadBox.PadText = info.Operator;
                keypadBox.MaxLength = 60;
                if (keypadBox.ShowDialog() == DialogResult.OK)
                {
                    info.Operator = keypadBox.PadText;
                    lbOperator.TailText = keypadBox.PadText;
                }
            }
        }

        private void lbDate_Tapped(object sender, EventArgs e)
        {
            var datefrom = new DateEditForm(false);
            datefrom.Title = lbDate.HeadText;
            if (datefrom.ShowDialog() == DialogResult.OK)
            {
                // The chosen date replaces the constructor's default and is shown in the same
                // format; the editor is disposed after it closes.
                info.RepairDate = datefrom.CurrentDate;
                lbDate.TailText = info.RepairDate.ToString(DateTimeEx.FinalDateFormat);
            }
            datefrom.Dispose();
        }

        /// <summary>
        /// Each list item gets a pair of values before the base setup runs; lbOperator and lbDate
        /// share the first value 2 and differ only in the second.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            lbBriefInfo.SetSelectedFeatures(0, 0);
            lbContent.SetSelectedFeatures(1, 0);
            lbOperator.SetSelectedFeatures(2, 0);
            lbDate.SetSelectedFeatures(2, 1);
            base.SetKeyboardFunctions();
        }
    }
}
