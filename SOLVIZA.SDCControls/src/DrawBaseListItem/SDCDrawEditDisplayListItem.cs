/*
 * Builds a list row for an SDC edit display and opens its page when tapped. The constructor copies
 * the display's label into the row and sets the arrow style. A tap builds the edit display form,
 * shows it modally only when its initialisation succeeds, and disposes it afterwards.
 */
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    /// <summary>
    /// List row for an edit display: its label with an arrow; a tap opens its display and edit
    /// page.
    /// </summary>
    public class SDCDrawEditDisplayListItem : SDCDrawBaseListItem
    {
        public SDCDrawEditDisplayListItem(SDCDrawEditDisplay baseData)
        {
            ddDrawData = baseData;
            // With a null or disposed display the row keeps its defaults: empty head text.
            if (ddDrawData is not null && !ddDrawData.IsDisposed)
            {
                HeadText = ddDrawData.GetLabel();
                ItemStyle = ListItemStyle.DetailArrow;
            }
        }

        public override void SDCListItem_Tapped(object sender, System.EventArgs e)
        {
            // A missing or disposed display makes the tap do nothing, with no fallback to the base
            // handler.
            if (ddDrawData is SDCDrawEditDisplay editDisplay && !editDisplay.IsDisposed)
            {
                using (SDCDrawEditDisplayForm displayForm = new SDCDrawEditDisplayForm(editDisplay))
                {
                    if (displayForm.InitialForm())
                    {
                        displayForm.ShowDialog();
                    }
                }
            }
        }
    }
}
