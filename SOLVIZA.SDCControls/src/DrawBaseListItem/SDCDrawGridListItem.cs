/*
 * Wraps an SDCDrawGrid as a list row. The grid's label becomes the row's head text when the row is
 * built and on label-only updates, and tapping the row opens a modal SDCDrawGridForm for the grid.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SDCModule;
using System;
using System.Windows.Forms;
using SDCModule.SDCDrawClass;
using SOLVIZA.SDCControls.Forms;

namespace SOLVIZA.SDCControls.DrawBaseListItem {
    public class SDCDrawGridListItem : SDCDrawBaseListItem {
        /// <summary>
        /// Stores the grid and copies its label only when the grid is non-null and not disposed;
        /// otherwise HeadText keeps its default.
        /// </summary>
        public SDCDrawGridListItem(SDCDrawGrid baseData) 
            : this() {
                ddDrawData = baseData;
                if (ddDrawData != null && !ddDrawData.IsDisposed) {
                    HeadText = ddDrawData.GetLabel();
                }
            }

        protected SDCDrawGridListItem() {
        }

        public override bool Update(UpdateType updateType, int symbolID) {
            bool rtVal = false;
            if (ddDrawData != null && !ddDrawData.IsDisposed) {
                // Only symbol ID -1 refreshes the label. Any other ID leaves the row unchanged,
                // and the method always returns false.
                if (symbolID == -1) // only label for now
                {
                    HeadText = ddDrawData.GetLabel();
                }
            }
            return rtVal;
        }

        public override void SDCListItem_Tapped(object sender, EventArgs e) {
            if (ddDrawData != null && !ddDrawData.IsDisposed) {
                SDCDrawGrid ddItem = ddDrawData as SDCDrawGrid;
                if (ddItem != null) {
                    // The form is shown only if InitialForm succeeds, and the using block disposes
                    // it once the dialog closes.
                    using (SDCDrawGridForm form = new SDCDrawGridForm(ddItem)) {
                        if (form.InitialForm()) {
                            form.ShowDialog();
                        }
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
