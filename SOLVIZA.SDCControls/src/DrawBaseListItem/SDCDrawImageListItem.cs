/*
 * A list row for image draw items. It titles itself from the item's label, or from the linked
 * item's label when its own is empty. A tap opens an SDCDrawImageForm, and an error sound plays if
 * that form fails to initialise.
 */
using System;
using System.Drawing;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    using SOLVIZA.SDCControls.Forms;
    using SOLVIZA.SDCControls.Resources;
    using SOLVIZA.Core;
	using SDCModule;
	using SDCModule.SDCDrawClass;

    public class SDCDrawImageListItem : SDCDrawBaseListItem
    {
        /// <summary>
        /// True only when the draw data is an SDCDrawImage and its link item is not null.
        /// </summary>
        public bool HasLinkItem
        {
            get
            {
                if ((ddDrawData != null) && (ddDrawData is SDCDrawImage))
                {
                    SDCDrawImage imageData = ddDrawData as SDCDrawImage;

                    return (imageData.GetImageLinkItem() != null);
                }

                return false;
            }
        }

        public SDCDrawImageListItem(SDCDrawImage baseData)
            : this()
        {
            ddDrawData = baseData;
            if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
                // Sets the initial heading; the override below ignores both arguments.
                this.Update(UpdateType.UpdateHighlight, -1);
            }
        }

        protected SDCDrawImageListItem() { }

        /// <summary>
        /// Returns false in every case. The work is refreshing HeadText, which notifies the grid on
        /// each assignment.
        /// </summary>
        public override bool Update(UpdateType updateType, int symbolID)
        {
            bool fromResult = false;
            if ((ddDrawData != null) && !ddDrawData.IsDisposed)
            {
                HeadText = ddDrawData.GetLabel();

                //Fix Image List Title
                SDCDrawImage imageData = ddDrawData as SDCDrawImage;
                if (imageData != null)
                {
                    // Every image row gets the detail-arrow style.
                    ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.DetailArrow;
                    // For example, an empty own label with a link item labelled "Pump" leaves
                    // HeadText as "Pump".
                    if (string.IsNullOrEmpty(HeadText) && HasLinkItem)
                    {
                        HeadText = imageData.GetImageLinkItem().GetLabel();
                    }
                }
            }
            return fromResult;
        }

        public override void SDCListItem_Tapped(object sender, EventArgs e)
		{
			if ((ddDrawData != null) && !ddDrawData.IsDisposed)
			{
                SDCDrawImage imageData = ddDrawData as SDCDrawImage;
                if (imageData != null)
                {
                    using (SDCDrawImageForm form = new SDCDrawImageForm(imageData))
                    {
                        if (form.InitialForm())
                        {
                            form.ShowDialog();
                        }
                        else
                            Sound.Error();
                    }
                }
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}

			// Goes through the property setter, which skips the IsDynamic copy for null.
			ddDrawData = null;
			base.Dispose(disposing);
		}
    }
}
