/*
 * Shows one method draw item as a list row whose head text is the method's label, set once when
 * the row is built, and runs the method when the row is tapped. Dispose clears the item reference,
 * so later taps do nothing.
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
    public class SDCDrawMethodListItem : SDCDrawBaseListItem
    {
        public SDCDrawMethodListItem(SDCDrawMethod baseData)
            : this()
        {
            ddDrawData = baseData;
            if (ddDrawData is not null && !ddDrawData.IsDisposed)
            {
                HeadText = ddDrawData.GetLabel();
            }
        }

        protected SDCDrawMethodListItem()
        {
        }

        #region Click

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {
            if (ddDrawData is not null && !ddDrawData.IsDisposed)
            {
                // The method runs only if the stored item is a non-disposed SDCDrawMethod; the
                // pattern match also supplies the typed reference needed to call ExecuteMethod.
                if (ddDrawData is SDCDrawMethod methodData)
                {
                    SDCMethodSupport supporter = SDCModule.SDCModule.SDCInstance.MethodSupport as SDCMethodSupport;
                    methodData.ExecuteMethod();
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
