/*
 * Tapping any list item stores that item's Tag as Selection and closes the dialog with OK.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    public partial class TemperatureRefSelectionForm : ucForm
    {
        public TemperatureRefSelectionForm()
        {
            InitializeComponent();
        }

        public RefType Selection { get; private set; }

        void listItem_Tapped(object sender, EventArgs e)
        {
            // Tag holds a boxed int, so it is unboxed to int before the cast to RefType.
            this.Selection = (RefType)(int)((ucListItem)sender).Tag;
            this.DialogResult = DialogResult.OK;
        }
    }
}
