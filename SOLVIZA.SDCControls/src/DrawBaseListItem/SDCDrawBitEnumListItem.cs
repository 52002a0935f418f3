using SOLVIZA.SDCControls.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;

namespace SOLVIZA.SDCControls.DrawBaseListItem
{
    /// <summary>
    /// List row for a bit enumeration: label and value as an enumeration's row; a tap opens the
    /// bit display page when the value is read-only, else the bits' edit form.
    /// </summary>
    public class SDCDrawBitEnumListItem : SDCDrawEnumListItem
    {
        public SDCDrawBitEnumListItem(SDCDrawBitEnum baseData)
        {
            ddDrawData = baseData;
            if (ddDrawData is not null && !ddDrawData.IsDisposed)
            {
                Update(UpdateType.STRUCTURE, -1);
            }
        }

        public override void SDCListItem_Tapped(object sender, System.EventArgs e)
        {
            if (ddDrawData is SDCDrawBitEnum bitEnum && !bitEnum.IsDisposed && bitEnum.IsReadOnlyRealTime())
            {
                using (SDCDrawBitEnumDisplayForm displayForm = new SDCDrawBitEnumDisplayForm(bitEnum))
                {
                    if (displayForm.InitialForm())
                    {
                        displayForm.ShowDialog();
                    }
                }
            }
            else
            {
                base.SDCListItem_Tapped(sender, e);
            }
        }
    }
}
