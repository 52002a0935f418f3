/*
 * Modal chooser for one package among several. The constructor adds a radio button per package to
 * a scrolling panel, each holding the package's full path in Tag and its name without extension as
 * text. Checking a button copies that path into selectedItem, which SelectedItem returns. The
 * title bar's right and left buttons close the dialog with OK or Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace App.Updater
{
    /// <summary>
    /// Chooses one of several service packages: one radio button per package under the title bar,
    /// the first chosen at start. SelectedItem is the chosen package's full path.
    /// </summary>
    public class PackSelectForm : ucForm
    {
        ucTitleBar titleBar;
        ucPanel panel;
        IContainer components = null;
        private string selectedItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.panel = new ucPanel();
            this.SuspendLayout();
            this.titleBar.Location = new Point(0, 0);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new Size(480, 70);
            this.panel.AutoScroll = true;
            this.panel.Location = new Point(0, 70);
            this.panel.Name = "panel";
            this.panel.Size = new Size(480, 730);
            this.AutoScaleDimensions = new SizeF(96.0f, 96.0f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(480, 800);
            this.ControlBox = false;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "PackSelectForm";
            this.Text = "PackSelectForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// packages must have at least one entry, because packages[0] is read after the loop.
        /// </summary>
        public PackSelectForm(FileSystemInfo[] packages)
        {
            this.InitializeComponent();
            this.SuspendLayout();
            this.titleBar.Title = StrResources.GetString("Update_FirmwareSelect");
            this.titleBar.Style = TitleBarStyle.AppUpdater;
            this.titleBar.LeftButton.Tapped += new EventHandler(btnBack_Tapped);
            this.titleBar.RightButton.Tapped += new EventHandler(btnOK_Tapped);
            for (int i = 0; i < packages.Length; i++)
            {
                ucRadioButton rbtn = new ucRadioButton();
                rbtn.Size = new Size(400, 80);
                // Buttons are 80 px high on an 85 px pitch starting at y=5, so the third sits at
                // y=175. The panel scrolls once the buttons pass its 730 px height.
                rbtn.Location = new Point(40, (85 * i) + 5);
                rbtn.Tag = packages[i].FullName;
                rbtn.Text = Path.GetFileNameWithoutExtension(packages[i].FullName);
                rbtn.Parent = this.panel;
                // The handler is attached before the first button is checked, so that button's Tag
                // is already taken when the loop ends. The assignment after the loop sets the same
                // path.
                rbtn.CheckedChanged += new EventHandler(rbtn_CheckedChanged);
                if (i == 0)
                    rbtn.Checked = true;
            }
            this.selectedItem = packages[0].FullName;
            this.ResumeLayout(false);
        }

        public string SelectedItem
        {
            get { return selectedItem; }
        }

        private void rbtn_CheckedChanged(object sender, EventArgs e)
        {
            ucRadioButton rbtn = (ucRadioButton)sender;
            // Only the button turning on changes the choice, and the one turning off is ignored.
            if (rbtn.Checked)
                this.selectedItem = (string)rbtn.Tag;
        }

        private void btnOK_Tapped(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form and becomes the return value of
            // ShowDialog.
            this.DialogResult = DialogResult.OK;
        }

        private void btnBack_Tapped(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
