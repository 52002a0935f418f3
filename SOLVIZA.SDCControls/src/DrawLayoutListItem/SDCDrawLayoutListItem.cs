/*
 * List rows for layout draw items. The layout row takes its heading from the item's label while it
 * is being constructed. The page row adds a tap that opens an SDCDrawItemListForm over the same
 * draw data. Rebuild is an empty virtual hook.
 */
using System;

namespace SOLVIZA.SDCControls.DrawLayoutListItem
{
    using SOLVIZA.SDCControls.Forms;
    using SOLVIZA.SDCControls.Resources;
    using SOLVIZA.SDCControls.DrawBaseListItem;
    using SDCModule;
    using SDCModule.SDCDrawClass;

    public class SDCDrawLayoutListItem : SDCDrawBaseListItem
    {
        public SDCDrawLayoutListItem() { }

        public SDCDrawLayoutListItem(SDCDrawLayout ddData)
            : this()
        {
            this.ddDrawData = ddData;
            // InitialListItem is virtual and called from a constructor. A subclass override
            // therefore runs before that subclass's own constructor body.
            InitialListItem();
        }

        protected virtual void InitialListItem()
        {
            // A null or disposed item leaves HeadText at its default empty string.
            if (ddDrawData != null && !ddDrawData.IsDisposed)
            {
                HeadText = ddDrawData.GetLabel();
            }
        }

        public virtual void Rebuild()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            ddDrawData = null;
            base.Dispose(disposing);
        }
    }

    public class SDCDrawPageListItem : SDCDrawLayoutListItem
    {
        protected SDCDrawPageListItem() : base() { }

        public SDCDrawPageListItem(SDCDrawPage ddData)
            : base(ddData)
        {
        }

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {
            if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
                // The form receives this row's draw data directly; the using block disposes it
                // after the dialog closes.
                using (SDCDrawItemListForm form = new SDCDrawItemListForm(ddDrawData, true))
                {
                    if (form.InitialForm())
                    {
                        form.ShowDialog();
                    }
                }
            }
        }
    }
}
