/*
 * Two list items share one tap handler, and each opens a ReRangeService dialog for the HART
 * channel of ElectricityM.Entity. The boolean Tag set in InitializeComponent (false on liLRV, true
 * on liURV) is the only thing that tells the two items apart.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.ElectricM;

namespace SOLVIZA.UI.HART.Service
{
    /// <summary>
    /// The ReRange item of the service menu: the lower or the upper range value to set, each on
    /// its ReRangeService screen for the HART channel.
    /// </summary>
    public class ReRangeSelectForm : ucForm
    {
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private ucListItem liLRV;
        private ucListItem liURV;

        public ReRangeSelectForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes the title bar's own Title, so no copy is kept here.
        /// </summary>
        public string Title
        {
            get { return titleBar.Title; }
            set { this.titleBar.Title = value; }
        }

        /// <summary>The item's Tag tells the range value: true for the URV.</summary>
        private void listItem_Tapped(object sender, EventArgs e)
        {
            // The service object is disposed when the using block ends, whether or not its dialog
            // was shown.
            using (ReRangeService reRange = new ReRangeService((bool)((ucListItem)sender).Tag, ElectricityM.Entity.HARTChannel))
            {
                // The dialog opens only when InitialForm returns true. Otherwise the tap ends with
                // nothing shown.
                if (reRange.InitialForm())
                {
                    reRange.ShowDialog();
                }
            }
        }

        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liLRV = new ucListItem();
            this.liURV = new ucListItem();
            this.SuspendLayout();
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
            this.liLRV.LocalizableHeadTextKeyword = "HART_LRV_ReRange";
            this.liLRV.Location = new System.Drawing.Point(0, 120);
            this.liLRV.Name = "liLRV";
            this.liLRV.Size = new System.Drawing.Size(480, 75);
            this.liLRV.Tag = false;
            this.liLRV.Tapped += new EventHandler(this.listItem_Tapped);
            this.liURV.LocalizableHeadTextKeyword = "HART_URV_ReRange";
            this.liURV.Location = new System.Drawing.Point(0, 195);
            this.liURV.Name = "liURV";
            this.liURV.Size = new System.Drawing.Size(480, 75);
            this.liURV.Tag = true;
            this.liURV.Tapped += new EventHandler(this.listItem_Tapped);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liURV);
            this.Controls.Add(this.liLRV);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ReRangeSelectForm";
            this.ResumeLayout(false);
        }
    }
}
