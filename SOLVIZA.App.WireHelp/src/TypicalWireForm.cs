/*
 * Lists three calibration wiring tasks. Tapping one passes its Tag (0, 1 or 2) to the wire helper
 * under "TASK".
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.App.WireHelp
{
	public partial class TypicalWireForm : ucForm
	{
		public TypicalWireForm()
			: base()
		{
			InitializeComponent();
            titleBar.Title = StringsManager.GetString("TypicalWireHelp");
			
		}

        private void OnListItem_tapped(object sender, EventArgs e)
        {
            UI.WireHelper.Helper.show("TASK", Convert.ToInt32((sender as ucListItem).Tag));
        }
	}
}
