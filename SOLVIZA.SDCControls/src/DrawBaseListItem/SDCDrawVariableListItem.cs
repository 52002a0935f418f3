/*
 * Shows one SDCDrawVariable as a list row with label, value and unit, keeps that text current on
 * structure and value updates, and opens a display or edit form when tapped. Symbol ID 162 is tied
 * to the module's DevicePollingAddr. For universal revision 5 or lower, the row shows that address
 * and may write it back into the variable. For later revisions, the variable's value is copied
 * into DevicePollingAddr. The two static fields are shared by every instance.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SDCModule;
using System;
using System.Windows.Forms;
using SDCModule.SDCDrawClass;
using SOLVIZA.SDCControls.Forms;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Resources;

namespace SOLVIZA.SDCControls.DrawBaseListItem {
    public class SDCDrawVariableListItem : SDCDrawBaseListItem {

        /// <summary>
        /// Counts how many times UpdateOneValue wrote DevicePollingAddr into the variable; it is
        /// shared by all rows.
        /// </summary>
        public static byte SetDefaultPollAddrFlag = 0;
        /// <summary>
        /// Last polling address adopted from a symbol 162 row. UpdateOneValue shows it when that
        /// row's value text is empty and the status is not valid.
        /// </summary>
        public static byte g_DevicePollAddr = 0;

        public SDCDrawVariableListItem(SDCDrawVariable baseData) 
            : this() {
            ddDrawData = baseData;
            if (ddDrawData != null && !ddDrawData.IsDisposed) {
                Update(UpdateType.DRAWDATA_UPDATE, -1); // no symbol id required here
            }
        }

        protected SDCDrawVariableListItem() {
        }

        /// <summary>
        /// DRAWDATA_UPDATE runs both the structure and the value refresh, STRUCTURE_UPDATE runs
        /// only the first, and VARIABLE_UPDATE runs only the second. The result is always false.
        /// </summary>
        public override bool Update(UpdateType updateType, int symbolID) {
            bool refresh = false;
            if (ddDrawData != null && !ddDrawData.IsDisposed) {
                if (updateType == UpdateType.DRAWDATA_UPDATE || updateType == UpdateType.STRUCTURE_UPDATE)
                {
                    UpdateStructure();
                }

                if (updateType == UpdateType.DRAWDATA_UPDATE || updateType == UpdateType.VARIABLE_UPDATE) {
                    UpdateOneValue();
                }
            }
            return refresh;
        }

        protected void UpdateStructure() {
            HeadText = ddDrawData.GetLabel();
            SDCDrawVariable varDDData = ddDrawData as SDCDrawVariable;
            if (varDDData != null) {
                TailText = varDDData.GetDisplayValueWithoutUnit();
                UnitText = varDDData.GetUnit();
            }
            else {
                TailText = ddDrawData.GetDisplayValue();
            }
            // An empty value with a non-valid status falls back to the polling address for symbol
            // 162, and to the module's default display value for any other symbol.
            if (string.IsNullOrEmpty(TailText) && ddDrawData.GetVariableStatus() != instanceDataState.IDS_VALID) {
                if(ddDrawData.SymbolID == 162)
                    TailText = SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString();
                else TailText = SDCModule.SDCModule.SDCInstance.GetDefaultDisplayValue(ddDrawData.GetItem());
            }

            // For revision 5 or lower, symbol 162 is set to DevicePollingAddr whenever the status
            // is valid or the text differs from it, so after this step that row always shows the
            // address.
            if (ddDrawData.SymbolID == 162 && SDCModule.SDCModule.SDCInstance.DeviceIdentity.cUniversalRev <= 5 
                && (ddDrawData.GetVariableStatus() == instanceDataState.IDS_VALID || TailText != SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString())) {
                TailText = SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString();
                LogHelper.WriteDebug(this.GetType(), ddDrawData.GetLabel() + " --PollAddr: " + TailText);
            }

            // Symbol 162 skips highlighting here; UpdateOneValue decides it for that symbol.
            if(ddDrawData.SymbolID != 162) UpdateHighlight();
        }

        protected void UpdateOneValue() {
            // The display text is refreshed only when the refresh actions succeed; the highlight
            // step below runs either way.
            if (ddDrawData.DoRefreshActions() == RETURNCODE.SUCCESS) {
                SDCDrawVariable varDDData = ddDrawData as SDCDrawVariable;
                if (varDDData != null) {
                    TailText = varDDData.GetDisplayValueWithoutUnit();
                    UnitText = varDDData.GetUnit();
                }
                else {
                    TailText = ddDrawData.GetDisplayValue();
                }
                if (string.IsNullOrEmpty(TailText) && ddDrawData.GetVariableStatus() != instanceDataState.IDS_VALID) {
                    if (ddDrawData.SymbolID == 162)
                        TailText = g_DevicePollAddr.ToString();
                    else TailText = SDCModule.SDCModule.SDCInstance.GetDefaultDisplayValue(ddDrawData.GetItem());
                }

                // Applies to revision 5 or lower when no address change or write is pending. The
                // row is set to show DevicePollingAddr, and if the variable's own display value
                // differs, that address is written into the variable. The write goes through a new
                // SDCVariable using the pre-edit, set and post-edit sequence.
                if (ddDrawData.SymbolID == 162 && SDCModule.SDCModule.SDCInstance.DeviceIdentity.cUniversalRev <= 5 && ChangPollAddrFlag == 0 && !WritePollAddrFlag 
                    && TailText != SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString()) {
                    TailText = SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString();
                    if (string.IsNullOrEmpty(ddDrawData.GetDisplayValue()) || ddDrawData.GetDisplayValue() != SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString()) {
                        SDCVariable varDDSetData = new SDCVariable(ddDrawData.GetItem());
                        if (varDDSetData != null && varDDSetData.InitialVariable() == RETURNCODE.SUCCESS) {
                            LogHelper.WriteDebug(this.GetType(), "PollAddr SetEditBoxValue!!!");
                            varDDSetData.DoPreEditActions();
                            varDDSetData.SetEditBoxValue(SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString());
                            varDDSetData.DoPostEditActions();
                            SetDefaultPollAddrFlag = (byte)(SetDefaultPollAddrFlag + 1);
                        }
                    }
                }
            }

            if (ddDrawData.SymbolID != 162) {
                UpdateHighlight();
            }
            else if (ddDrawData.SymbolID == 162) {
                // For later revisions the value text becomes the new polling address; Byte.Parse
                // throws unless TailText is a whole number from 0 to 255.
                if (SDCModule.SDCModule.SDCInstance.DeviceIdentity.cUniversalRev > 5) {
                    UpdateHighlight();
                    SDCModule.SDCModule.SDCInstance.DevicePollingAddr = Byte.Parse(TailText);
                    g_DevicePollAddr = SDCModule.SDCModule.SDCInstance.DevicePollingAddr;
                }
                else { //HACKING FOR UNIVERSAL REV5
                    if (ChangPollAddrFlag != 0 || WritePollAddrFlag) UpdateHighlight();
                    // After a write, the text is adopted as the polling address once the status is
                    // no longer invalid. The write flag is cleared so this happens once per write.
                    if (WritePollAddrFlag && ddDrawData.GetVariableStatus() != instanceDataState.IDS_INVALID) {
                        WritePollAddrFlag = false;
                        SDCModule.SDCModule.SDCInstance.DevicePollingAddr = Byte.Parse(TailText);
                        g_DevicePollAddr = SDCModule.SDCModule.SDCInstance.DevicePollingAddr;
                        LogHelper.WriteDebug(this.GetType(), ddDrawData.GetLabel() + " -----Set PollAddr OK: " + SDCModule.SDCModule.SDCInstance.DevicePollingAddr.ToString());
                    }
                }
            }
        }

        public override void SDCListItem_Tapped(object sender, EventArgs e) {
            if (ddDrawData != null && !ddDrawData.IsDisposed) {
                // Read-only variables open a display form; all others go through RunEditForm,
                // whose result is not used here.
                if (ddDrawData.IsReadOnlyRealTime()) {
                    using (SDCDrawDisplayForm form = new SDCDrawDisplayForm(ddDrawData)) {
                        if (form.InitialForm()) {
                            form.ShowDialog();
                        }
                    }
                }
                else {
                    if (RunEditForm() == DialogResult.OK) {
                    }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
            }
            ddDrawData = null;
            base.Dispose(disposing);
        }
    }
}
