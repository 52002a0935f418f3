/*
 * Wraps a string draw item as a list entry whose head text is the item's label, read once in the
 * constructor only if the item exists and is not disposed.
 */
using System.Windows.Forms;

using SDCModule;
using SDCModule.SDCDrawClass;
using SOLVIZA.SDCControls.Forms;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    public class SDCDrawStringListItem : SDCDrawBaseListItem
    {
        public SDCDrawStringListItem(SDCDrawString baseData)
            : this()
        {
            this.ddDrawData = baseData;
            if (ddDrawData != null && !ddDrawData.IsDisposed)
            {
                HeadText = ddDrawData.GetLabel();
            }
        }

        protected SDCDrawStringListItem()
        {
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

            }
            // The reference is cleared whether or not disposing is true.
            ddDrawData = null;

            base.Dispose(disposing);
        }
    }
}
