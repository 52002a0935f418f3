/*
 * Pops up a three-item menu that sets the range mode of a current clamp module. Show stores the
 * module before opening the menu, and a click maps the item's Tag ("0", "1" or "2") to Range25,
 * Range100 or Auto.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Module.Base;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Base.ChannelMenu
{
    public partial class CurrentClampRangesMenu : ucMenu
    {
        CurrentClampModule CCM = null;

        public CurrentClampRangesMenu()
        {
            InitializeComponent();
        }

        public void Show(Control context, CurrentClampModule ccm, MenuPopupDirection popupDirection)
        {
            this.CCM = ccm;
            base.Show(context, popupDirection);
        }

        private void item_Click(object sender, EventArgs e)
        {
            switch ((sender as ucMenuItem).Tag as string)
            {
                case "0":
                    CCM.RangeModule = CurrentClampRangeModule.Range25;
                    break;
                case "1":
                    CCM.RangeModule = CurrentClampRangeModule.Range100;
                    break;
                case "2":
                    CCM.RangeModule = CurrentClampRangeModule.Auto;
                    break;
            }
            // The module is dropped after every click, so each selection needs a new Show call
            // first.
            CCM = null;
        }
    }
}
