/*
 * Shows an index draw object as a list item, with its label as head text and its display value as
 * tail text. The constructor runs an initial update, and later Update calls choose which parts to
 * rebuild. A tap opens a display form for read-only real-time data and the edit form otherwise.
 */
using System;
using SDCModule;
using XmasCE.IO.Log;
using SOLVIZA.Resources;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.Windows.Forms;
using System.Windows.Forms;
using XmasCE.OS;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    /// <summary>
    /// Item for Index
    /// </summary>
    public class SDCDrawIndexListItem : SDCDrawBaseListItem
    {
        /// <summary>
        /// for normal use, please using this constructor.
        /// </summary>
        public SDCDrawIndexListItem(SDCDrawIndex baseData)
            : this()
        {
            // Initial runs both steps of Update, so a new item has its label and value filled
            // before it is first shown.
            this.ddDrawData = baseData;
            if (this.ddDrawData != null && !this.ddDrawData.IsDisposed)
            {
                this.Update(UpdateType.Initial, -1);
            }
        }

        protected SDCDrawIndexListItem()
        {
        }

        # region -----Override MultiLine control Virtual Functions-----

        /// <summary>
        /// Update the control display value.
        /// </summary>
        public override bool Update(SDCModule.UpdateType updateType, int symbolID)
        {
            bool ret = false;

            // Null or disposed data skips every step, which also covers items that Dispose has
            // already cleared.
            if (this.ddDrawData != null && !this.ddDrawData.IsDisposed)
            {
                // Initial and Bitmask rebuild the label and value, while Initial and Refresh run
                // refresh actions. An Initial update therefore does both, structure first.
                if (updateType == SDCModule.UpdateType.Initial || updateType == SDCModule.UpdateType.Bitmask)
                {
                    UpdateStructure();
                }
                if (updateType == SDCModule.UpdateType.Initial || updateType == SDCModule.UpdateType.Refresh)
                {
                    UpdateOneValue();
                }
            }

            return ret;
        }

        /// <summary>
        /// This reads ddDrawData without a null check, so callers must check it first, as Update
        /// does.
        /// </summary>
        protected void UpdateStructure()
        {
            this.HeadText = ddDrawData.GetLabel();
            this.TailText = this.ddDrawData.GetDisplayValue();
        }

        protected void UpdateOneValue()
        {
            // The tail text is replaced only when the refresh actions return SUCCESS, so a failed
            // refresh keeps the previous value. The highlight is updated in both cases.
            if (this.ddDrawData.DoRefreshActions() == RETURNCODE.SUCCESS)
            {
                this.TailText = this.ddDrawData.GetDisplayValue();
            }
            UpdateHighlight();
        }
        #endregion

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {

            if (ddDrawData != null)
            {
                // readonly 
                if (ddDrawData.IsReadOnlyRealTime())
                {
                    // The display form is shown only if InitialForm succeeds, and the using block
                    // disposes it once the dialog returns.
                    using (SDCDrawDisplayForm realTimeForm = new SDCDrawDisplayForm(ddDrawData))
                    {
                        if (realTimeForm.InitialForm())
                        {
                            realTimeForm.ShowDialog();
                        }
                    }
                }
                else
                {
                    if (RunEditForm() == System.Windows.Forms.DialogResult.OK)
                    {
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            // Clearing the reference makes any later Update call skip its work through its null
            // check.
            this.ddDrawData = null;

            base.Dispose(disposing);
        }
    }
}
