/*
 * Keeps the display form's title and value in step with its draw item. The constructor subscribes
 * SDCUpdateHelper to the item's SDCControlUpdateEvent, and the Update override rereads the label
 * or the value on the UI thread. Dispose unsubscribes the handler again.
 */
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

using SDCModule;
using SDCModule.SDCDrawClass;

using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;

using XmasCE.IO.Log;
using XmasCE.OS;

using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.DrawBaseListItem;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCDrawDisplayForm : SDCDrawBaseUpdateDisplayForm
    {
        public SDCDrawDisplayForm()
            : base()
        {
        }

        public SDCDrawDisplayForm(SDCDrawBase ddData)
            :base(ddData)
        {
            if (mainDrawData != null)
            {
                // Removing before adding keeps a single subscription even if the handler was
                // already attached.
                mainDrawData.SDCControlUpdateEvent -= SDCUpdateHelper;
                mainDrawData.SDCControlUpdateEvent += SDCUpdateHelper;
            }
        }

        #region Sdc Update Event Handler

        protected override bool Update(UpdateType updateType, int symbolID)
        {
            if (mainDrawData != null)
            {
                // UpdateItem refreshes both title and value, UpdateLabel refreshes only the title,
                // and UpdateDisplayValue refreshes only the value.
                if (updateType == UpdateType.UpdateItem || updateType == UpdateType.UpdateLabel)
                {
                    //Label
                    Title = mainDrawData.GetLabel();
                }
                if (updateType == UpdateType.UpdateItem || updateType == UpdateType.UpdateDisplayValue)
                {
                    // Display Value.
                    if (mainDrawData.DoRefreshActions() == RETURNCODE.SUCCESS)
                    {
                        sdcDisplayBox.Text = mainDrawData.GetDisplayValue();
                        // Uses the same fallback as InitialForm for an empty value on an item
                        // whose status is not GOOD.
                        if (string.IsNullOrEmpty(sdcDisplayBox.Text) && mainDrawData.GetVariableStatus() != instanceDataState.GOOD)
                        {
                            if (mainDrawData.SymbolID == 162)
                                sdcDisplayBox.Text = SDCDrawVariableListItem.g_DevicePollAddr.ToString();
                            else
                                sdcDisplayBox.Text = SDCModule.SDCModule.SDCInstance.GetDefaultDisplayValue(mainDrawData.GetItem());
                        }
                    }
                }
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            // Unsubscribes whether or not disposing is true, so the item's event no longer reaches
            // this form once it is disposed.
            if (mainDrawData != null)
            {
                mainDrawData.SDCControlUpdateEvent -= SDCUpdateHelper;
            }

            base.Dispose(disposing);
        }
        #endregion // Sdc Update Event Handler
    }
}
