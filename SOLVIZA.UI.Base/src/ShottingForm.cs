/*
 * ShottingForm is an empty, borderless 480×800 form built on ucThreadForm with auto-scroll on and
 * the status bar hidden. It adds no controls of its own.
 */
using SOLVIZA.UI.Components;
using System.Windows.Forms;

namespace SOLVIZA.UI.Base
{
    public class ShottingForm : ucThreadForm
    {
        private System.ComponentModel.IContainer components = null;

        public ShottingForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ShottingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.StatusBarVisible = false;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ShottingForm";
            this.Text = "ShottingForm";
            this.ResumeLayout(false);
        }
    }
}
