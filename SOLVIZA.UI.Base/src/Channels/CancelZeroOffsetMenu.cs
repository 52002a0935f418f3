/*
 * Builds a two-item popup menu, "cancel zero offset" above "zero", with localized text. The top
 * item gets rounded top corners and the bottom item rounded bottom corners, so together they form
 * one rounded block. Each item also gets a lower border.
 */
using System.Text;
using System.Windows.Forms;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Base.Channels
{
    public partial class CancelZeroOffsetMenu : ucMenu
    {
        public CancelZeroOffsetMenu()
        {
            InitializeComponent();
            SuspendLayout();

            menuItemCancleZeroOffset.Text = StringsManager.GetString("CancleZeroOffset");
            menuItemZero.Text = StringsManager.GetString("Zero");

            menuItemCancleZeroOffset.TopLeftRound = true;
            menuItemCancleZeroOffset.TopRightRound = true;
            menuItemCancleZeroOffset.Round = true;

            menuItemZero.BottomLeftRound = true;
            menuItemZero.BottomRightRound = true;
            menuItemZero.Round = true;

            // Assumes every child control is a ucMenuItem; the designer adds exactly these two
            // items.
            foreach(var m in Controls)
            {
                (m as SOLVIZA.Windows.Forms.ucMenuItem).DownBorder = true;
            }

            ResumeLayout(false);
        }
    }
}
