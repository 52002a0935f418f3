/*
 * Display form for an SDCDrawBitEnum that keeps its title equal to the item's label. It does this
 * by listening to the item's update event for as long as the form lives.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using System.Windows.Forms;

namespace SOLVIZA.SDCControls.Forms {
    public class SDCDrawBitEnumDisplayForm : SDCDrawItemListForm {
        protected SDCDrawBitEnumDisplayForm() {
        }

        public SDCDrawBitEnumDisplayForm(SDCDrawBitEnum ddData)
            : base(ddData, false) {
            if (mainDrawData != null && !mainDrawData.IsDisposed) {
                // Removing the handler before adding it keeps it attached only once, even if the
                // same handler was already registered.
                mainDrawData.SDCControlUpdateEvent -= new SDCControlUpdateEventHandler(SDCUpdateHelper);
                mainDrawData.SDCControlUpdateEvent += new SDCControlUpdateEventHandler(SDCUpdateHelper);
            }
        }

        public override bool InitialForm() {
            bool bRet = false;
            if (base.InitialForm()) {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Only draw-data and structure updates reset the title, and the result is always false.
        /// </summary>
        protected override bool Update(UpdateType updateType, int symbolID) {
            if (mainDrawData != null && !mainDrawData.IsDisposed
                && (updateType == UpdateType.DRAWDATA_UPDATE
                || updateType == UpdateType.STRUCTURE_UPDATE)) {
                Title = mainDrawData.GetLabel();
            }
            return false;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
            }

            if (mainDrawData != null) {
                // Detaches the handler so the item stops calling into the disposed form.
                mainDrawData.SDCControlUpdateEvent -= new SDCControlUpdateEventHandler(SDCUpdateHelper);
            }

            base.Dispose(disposing);
        }
    }
}
