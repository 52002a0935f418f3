/*
 * Presents a window draw item as a list entry. Tapping it builds the window's content through the
 * layout's FillSelf, shows that content in a modal item-list form, and then calls Destroy with the
 * symbol ID again. The constructor also calls Destroy right after the base constructor stores the
 * item. Rebuild refreshes only the head text from the label. Every step first checks that the item
 * exists and is not disposed.
 */
using System;
using System.Windows.Forms;

using SOLVIZA.SDCControls.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.DrawLayoutListItem
{
    public class SDCDrawWindowListItem : SDCDrawLayoutListItem
    {
        protected SDCDrawWindowListItem()
        {
        }

        public SDCDrawWindowListItem(SDCDrawWindow ddData)
            : base(ddData)
        {
            if (ddDrawData != null && !ddDrawData.IsDisposed)
            {
                ddDrawData.Destroy(ddDrawData.SymbolID);
            }
        }

        public override void Rebuild()
        {
            if (ddDrawData != null && !ddDrawData.IsDisposed)
            {
                HeadText = ddDrawData.GetLabel();
            }
        }

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {
            if (ddDrawData != null && !ddDrawData.IsDisposed)
            {
                // Content left from an earlier build is destroyed only when the draw list is
                // non-empty, before FillSelf fills it again.
                if (ddDrawData.DrawList.Count > 0)
                {
                    ddDrawData.Destroy(ddDrawData.SymbolID);
                }

                ((SDCDrawLayout)ddDrawData).FillSelf(ddDrawData.SymbolID, new menuHist { parentStyle = menuItemDrawingStyles.Type2 }, IntPtr.Zero);
                using (SDCDrawItemListForm displayItemForm = new SDCDrawItemListForm(ddDrawData, true))
                {
                    if (displayItemForm.InitialForm())
                    {
                        // The rebuild event stays registered only while the dialog is open.
                        displayItemForm.RegisterRebuildEvent();
                        displayItemForm.ShowDialog();
                        displayItemForm.UnRegisterRebuildEvent();
                    }
                }

                // The item is checked again after the modal dialog, since it may have been
                // disposed while the dialog was shown.
                if (ddDrawData != null && !ddDrawData.IsDisposed)
                    ddDrawData.Destroy(ddDrawData.SymbolID);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
