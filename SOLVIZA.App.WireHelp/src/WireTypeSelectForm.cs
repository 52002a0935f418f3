/*
 * Offers a choice between basic and typical wiring help. Each tap opens the matching form as a
 * modal dialog, and this list is shown again once that dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.App.WireHelp
{
    /// <summary>
    /// WireTypeSelectForm
    /// </summary>

    public partial class WireTypeSelectForm : ucForm
    {
        public WireTypeSelectForm()
            :base()
        {
            InitializeComponent();

            titleBar.Title = StringsManager.GetString("WireHelp");
            titleBar.LeftButton.Image = ImagesManager.General.Home;
            titleBar.IsShowHome = false;
        }

        private void LiBasicTapped(object sender, EventArgs e)
        {
            // The using block disposes the form after ShowDialog returns, because a form closed
            // from a modal dialog is not disposed automatically.
            using (BasicWireForm form = new BasicWireForm())
            {
                form.ShowDialog();
            }
        }

        private void liTaskTapped(object sender, EventArgs e)
        {
            using (TypicalWireForm form = new TypicalWireForm())
            {
                form.ShowDialog();
            }
        }

    }
}
