/*
 * Opens the menu's item list in a modal dialog when this list item is tapped, filling the menu's
 * buttons first if its draw list is still empty.
 */
using System;

using SOLVIZA.SDCControls.Forms;

namespace SOLVIZA.SDCControls.DrawLayoutListItem
{
    public class SDCDrawMenuListItem : SDCDrawLayoutListItem
    {
        protected SDCDrawMenuListItem() : base() { }
        
        public SDCDrawMenuListItem(SDCModule.SDCDrawClass.SDCDrawMenu ddData) : base(ddData) { }

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {
            if (ddDrawData != null && !ddDrawData.IsDisposed)
            {
                // 使用PaintLink方式初始化Menu，需要等访问到菜单时执行菜单初始化
                if (ddDrawData.DrawList.Count == 0)
                {
                    // The fill step applies only when the draw data is an SDCDrawMenu; other draw
                    // data with an empty list goes straight to the dialog.
                    var ddDrawMenu = ddDrawData as SDCModule.SDCDrawClass.SDCDrawMenu;
                    if (ddDrawMenu != null)
                    {
                        ddDrawMenu.FillButton();   // 使用PaintLink方式初始化Menu
                    }
                }

                // The dialog is shown only if InitialForm succeeds, and the using block disposes
                // the form in either case.
                using (SDCDrawItemListForm buttonListForm = new SDCDrawItemListForm(ddDrawData, true))
                {
                    if (buttonListForm.InitialForm())
                    {
                        buttonListForm.ShowDialog();
                    }
                }
            }
        }
    }
}
