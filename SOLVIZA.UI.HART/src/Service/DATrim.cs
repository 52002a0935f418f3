/*
 * Presents two entries, DA Zero and DA Gain, for a HART channel. Tapping either opens a DAService
 * dialog of the matching DAType on the channel passed to the constructor. Each dialog is shown
 * modally and disposed when it closes. The tapped entry is then returned to its unchecked,
 * inactive state.
 */
using System;

using System.Windows.Forms;

using SOLVIZA.Resources;
using XmasCE.Application.Core;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;

using SOLVIZA.Module.ElectricM.Channels;

namespace SOLVIZA.UI.HART.Service
{
    public class DATrim :ucForm
    {
        #region Properties
        private ucTitleBar titleBar;
        ucListItem lstDAZero;
        ucListItem lstDAGain;



        /// <summary>
        /// Write-only property that forwards straight to the title bar. InitializeComponent creates
        /// the title bar, so the property can be used right after construction.
        /// </summary>
        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.lstDAZero = new ucListItem();
            this.lstDAGain = new ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.LocalizableKeyword;
            this.titleBar.TabIndex = 8;
            // 
            // lstDAZero
            // 
            this.lstDAZero.LocalizableHeadTextKeyword = "HART_DA_Zero";
            this.lstDAZero.Location = new System.Drawing.Point(0, 120);
            this.lstDAZero.Name = "lstDAZero";
            this.lstDAZero.Size = new System.Drawing.Size(480, 75);
            this.lstDAZero.TabIndex = 7;
            this.lstDAZero.Text = "HART_DA_Zero";
            this.lstDAZero.Tapped += new System.EventHandler(this.lstDAZero_Click);
            // 
            // lstDAGain
            // 
            this.lstDAGain.LocalizableHeadTextKeyword = "HART_DA_Gain";
            this.lstDAGain.Location = new System.Drawing.Point(0, 195);
            this.lstDAGain.Name = "lstDAGain";
            this.lstDAGain.Size = new System.Drawing.Size(480, 75);
            this.lstDAGain.TabIndex = 8;
            this.lstDAGain.Text = "HART_DA_Gain";
            this.lstDAGain.Tapped += new EventHandler(this.lstDAGain_Click);
            // 
            // DATrim
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lstDAZero);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lstDAGain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DATrim";
            this.Text = "DATrim";
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Stored unchanged from the constructor and handed to every DAService dialog; it is not
        /// checked for null here.
        /// </summary>
        EMHartChannel hartChannel = null;
        public DATrim(EMHartChannel channel)
        {
            InitializeComponent();

            this.hartChannel = channel;
        }

        private void lstDAZero_Click(object sender, System.EventArgs e)
        {
            // ShowDialog blocks until the trim dialog closes, and only then is the tapped item
            // reset. The using block disposes the dialog afterwards.
            using (SOLVIZA.UI.HART.Service.DAService frm = new DAService(DAType.DA_Zero, this.hartChannel))
            {
                frm.Title = StringsManager.GetString("HART_DA_Zero");
                frm.ShowDialog();

                ucListItem t = sender as ucListItem;
                t.Checked = false;
                t.Active = false;
            } 
        }

        /// <summary>
        /// Mirrors lstDAZero_Click, but with DAType.DA_Gain and the gain title.
        /// </summary>
        private void lstDAGain_Click(object sender, EventArgs e)
        {
            using (SOLVIZA.UI.HART.Service.DAService frm = new DAService(DAType.DA_Gain, this.hartChannel))
            {
                frm.Title = StringsManager.GetString("HART_DA_Gain");
                frm.ShowDialog();

                ucListItem t = sender as ucListItem;
                t.Checked = false;
                t.Active = false;
            }
        }

        /// <summary>
        /// Gives the two rows SetSelectedFeatures values that differ only in the second argument,
        /// (0, 0) for zero and (0, 1) for gain, before calling the base implementation.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            lstDAZero.SetSelectedFeatures(0, 0);
            lstDAGain.SetSelectedFeatures(0, 1);
           
            base.SetKeyboardFunctions();
        }
         
        #endregion
    }
}
