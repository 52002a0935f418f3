/*
 * Shows one enumerated draw item as a list row, with the item's label as the head text and its
 * display value as the tail text. The public constructor stores the item and runs a STRUCTURE
 * update, which refreshes both the label and the value. A VIEW update refreshes only the label
 * side and a VALUE update only the value side. A tap opens a modal display form for read-only
 * real-time items and the edit form otherwise. Dispose drops the item reference, after which the
 * null checks make updates and taps do nothing.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.Resources;
using SDCModule;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;
using SOLVIZA.Resources.Themes;
using SOLVIZA.UI.Components;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    public class SDCDrawEnumListItem : SDCDrawBaseListItem
    {
        public SDCDrawEnumListItem(SDCDrawEnum baseData)
            : this()
        {
            ddDrawData = baseData;
            if (ddDrawData is not null && !ddDrawData.IsDisposed)
            {
                // STRUCTURE makes Update run both UpdateStructure and UpdateOneValue, so a new row
                // starts with its label and its current value.
                Update(UpdateType.STRUCTURE, -1);
            }
        }

        protected SDCDrawEnumListItem()
        {
        }

        #region Update

        public override bool Update(UpdateType updateType, int symbolID)
        {
            // ret is never changed below, so Update returns false on every path.
            bool ret = false;

            if (ddDrawData is not null && !ddDrawData.IsDisposed)
            {
                if (updateType == UpdateType.STRUCTURE || updateType == UpdateType.VIEW)
                {
                    UpdateStructure();
                }
                if (updateType == UpdateType.STRUCTURE || updateType == UpdateType.VALUE)
                {
                    UpdateOneValue();
                }
            }

            return ret;
        }

        protected void UpdateStructure()
        {
            HeadText = ddDrawData.GetLabel();
            TailText = ddDrawData.GetDisplayValue();
            // Trim makes a whitespace-only display value count as empty, so it too is replaced by
            // the module's default display value for the item.
            if (string.IsNullOrEmpty(TailText.Trim()))
            {
                TailText = SDCModule.SDCModule.SDCInstance.GetDefaultDisplayValue(ddDrawData.GetItem());
            }
        }

        protected void UpdateOneValue()
        {
            // The value is re-read only after the refresh actions return SUCCESS; on any other
            // return code the previous TailText stays.
            if (ddDrawData.DoRefreshActions() == RETURNCODE.SUCCESS)
            {
                TailText = ddDrawData.GetDisplayValue();
                // Unlike UpdateStructure there is no Trim here, and the fallback is skipped when
                // the variable status is FAILED, leaving the empty text shown.
                if (string.IsNullOrEmpty(TailText) && ddDrawData.GetVariableStatus() != instanceDataState.FAILED)
                {
                    // The item with SymbolID 162 shows the shared poll address held by
                    // SDCDrawVariableListItem instead of the module default.
                    if (ddDrawData.SymbolID == 162u)
                        TailText = SDCDrawVariableListItem.g_DevicePollAddr.ToString();
                    else
                        TailText = SDCModule.SDCModule.SDCInstance.GetDefaultDisplayValue(ddDrawData.GetItem());
                }
            }

            // The highlight is updated whether or not the refresh succeeded.
            UpdateHighlight();
        }

        #endregion

        #region Click

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {
            if (ddDrawData is not null && !ddDrawData.IsDisposed)
            {
                if (ddDrawData.IsReadOnlyRealTime())
                {
                    using (SDCDrawDisplayForm drawDisplayPage = new SDCDrawDisplayForm(ddDrawData))
                    {
                        // The form is shown only if its initialisation succeeds; the using block
                        // disposes it in both cases.
                        if (drawDisplayPage.InitialForm())
                        {
                            drawDisplayPage.ShowDialog();
                        }
                    }
                }
                else
                {
                    if (RunEditForm() == DialogResult.OK)
                    {

                    }
                }
            }
        }

        #endregion

        #region Destroy

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            ddDrawData = null;

            base.Dispose(disposing);
        }

        #endregion
    }
}
