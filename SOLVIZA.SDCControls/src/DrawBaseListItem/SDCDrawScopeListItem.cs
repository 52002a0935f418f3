/*
 * A list row for scope draw items. The heading is taken from the item's label, and the detail
 * arrow appears only for the ACCEL type. A tap opens an SDCDrawScopeForm when that form
 * initialises.
 */
using System;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    using SOLVIZA.SDCControls.Forms;
    using SOLVIZA.SDCControls.Resources;
	using SDCModule;
	using SDCModule.SDCDrawClass;

    public class SDCDrawScopeListItem : SDCDrawBaseListItem
    {
        public SDCDrawScopeListItem(SDCDrawScope baseData)
            : this()
        {
            ddDrawData = baseData;

            if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
                HeadText = ddDrawData.GetLabel();

                // GetType here returns a value compared with itemType.ACCEL. ACCEL rows get the
                // detail arrow; every other type gets the plain Normal style.
                if (baseData.GetType() != itemType.ACCEL)
                {
                    this.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Normal;
                }
                else
                {
                    this.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.DetailArrow;
                }
            }
        }

        protected SDCDrawScopeListItem() { }

        public override void SDCListItem_Tapped(object sender, EventArgs e)
		{
			if ((ddDrawData != null) && !ddDrawData.IsDisposed)
			{
                SDCDrawScope scopeData = ddDrawData as SDCDrawScope;
                if (scopeData != null)
                {
                    // The using block disposes the form whether or not it initialised or was
                    // shown.
                    using (SDCDrawScopeForm form = new SDCDrawScopeForm(scopeData))
                    {
                        if ((form != null) && form.InitialForm())
                        {
                            form.ShowDialog();
                        }
                    }
                }
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}

			// Releases the reference to the scope data; base disposal then clears texts and
			// subscribers.
			ddDrawData = null;
			base.Dispose(disposing);
		}
	}
}
