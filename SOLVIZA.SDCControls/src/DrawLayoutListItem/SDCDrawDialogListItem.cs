/*
 * Rebuilds a dialog's drawing content when its list item is tapped, shows it in a modal item-list
 * form, and tears the content down afterwards. Any earlier content is cleared with Destroy,
 * FillSelf refills it with a history record describing the dialog context, and the form opens only
 * if its InitialForm succeeds.
 */
using System;
using SDCModule;
using SDCModule.SDCDrawClass;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.SDCControls.Resources;
using SOLVIZA.UI.Components;
namespace SOLVIZA.SDCControls.DrawLayoutListItem
{
    public class SDCDrawDialogListItem : SDCDrawLayoutListItem
    {
        protected SDCDrawDialogListItem() { }
        public SDCDrawDialogListItem(SDCDrawDialog ddData) : base(ddData)
        {
            
        }

        public override void SDCListItem_Tapped(object sender, EventArgs e)
        {
            // A null or already disposed data object makes the tap do nothing.
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                // Only SDCDrawDialog data goes further; any other draw type is silently ignored.
                SDCDrawDialog menu = ddDrawData as SDCDrawDialog;
                if (menu != null)
                {
                    // Clears content left over from an earlier fill so that FillSelf starts from
                    // an empty draw list.
                    if (menu.DrawList.Count > 0)
                    {
                        menu.Destroy(menu.SymbolID);
                    }

                    // inMethDlg is true when the dialog has at least one external button, and
                    // expTblDlg follows IsSingleMenuItem.
                    menuHist inputHist = new menuHist()
                    {
                        dlgInPath = true,
                        grpDepthHit = false,
                        inMethDlg = (menu.ExternButtonCount > 0),
                        inPopMenu = false,
                        inReview = false,
                        parentStyle = menuItemDrawingStyles.QUEUE,
                        expTblDlg = menu.IsSingleMenuItem
                    };
                    menu.FillSelf(menu.SymbolID, inputHist, IntPtr.Zero);

                    using (SDCDrawItemListForm form = new SDCDrawItemListForm(ddDrawData, true))
                    {
                        if (form.InitialForm())
                        {
                            form.ShowDialog();
                        }
                    }
                    // The disposal check is repeated after the modal form closes, so Destroy is
                    // only called on data that is still live.
                    if (ddDrawData != null && ddDrawData.IsDisposed == false)
                        menu.Destroy(menu.SymbolID);
                }
            }
        }
    }
}
