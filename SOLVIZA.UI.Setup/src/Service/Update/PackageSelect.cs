/*
 * Lets the user pick one update package from a list of files. Each package gets a radio button
 * whose Tag holds its full path, and SelectedItem holds the path of the button that is checked.
 * The first package starts out selected.
 */
using System;
using System.IO;
using System.Windows.Forms;

using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Setup.Service.Update
{
    public partial class PackageSelect : ucForm
    {
        public PackageSelect(FileSystemInfo[] packages)
        {
            InitializeComponent();
            this.StatusBarVisible = false;

            this.ucPanel1.AutoScroll = true;
            // packages must hold at least one entry, because packages[0] is read after the loop.
            for (Int32 i = 0; i < packages.Length; i++)
            {
                ucRadioButton rbtn = new ucRadioButton();
                rbtn.Size = new System.Drawing.Size(400, 80);
                // Buttons are stacked 85 pixels apart from y = 75. For example, i = 2 gives y =
                // 245, and the 80-pixel height leaves a 5-pixel gap between buttons.
                rbtn.Location = new System.Drawing.Point(40, (85 * i) + 75);
                rbtn.Tag = packages[i].FullName;
                rbtn.Text = Path.GetFileNameWithoutExtension(packages[i].FullName);
                rbtn.Parent = this.ucPanel1;
                rbtn.CheckedChanged += new EventHandler(rbtn_CheckedChanged);
                if (i == 0)
                    rbtn.Checked = true;
            }
            // Sets the default path directly instead of relying on the checked event of the first
            // button.
            this.selectedItem = packages[0].FullName;
        }

        public String SelectedItem
        {
            get { return selectedItem; }
            set { selectedItem = value; }
        }

        private void rbtn_CheckedChanged(object sender, EventArgs e)
        {
            ucRadioButton rbtn = (ucRadioButton)sender;
            // The event fires on both the button being checked and the one being unchecked, so
            // only the checked button updates the selection.
            if (rbtn.Checked)
                this.selectedItem = (String)rbtn.Tag;
        }

        private String selectedItem;
    }
}
