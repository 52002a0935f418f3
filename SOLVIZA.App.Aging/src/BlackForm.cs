/*
 * Shows a borderless 480 by 800 form whose only control is a label that covers the whole client
 * area and is painted black with no text.
 */
using SOLVIZA.Core.Settings;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.App.Aging
{
    public class BlackForm : ucForm
    {
        private System.ComponentModel.IContainer components = null;
        private ucLabel ucLabel1;

        public BlackForm()
            : base()
        {
            this.InitializeComponent();

            // Both the form and the full-size label are set black here, after InitializeComponent
            // has created the label, so the whole screen shows black.
            this.BackColor = System.Drawing.Color.Black;
            this.ucLabel1.BackColor = System.Drawing.Color.Black;
            this.ucLabel1.Text = string.Empty;
        }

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
            this.ucLabel1 = new ucLabel();
            this.SuspendLayout();
            // 
            // ucLabel1
            // 
            this.ucLabel1.IsDefaultColorKey = false;
            this.ucLabel1.Location = new System.Drawing.Point(0, 0);
            this.ucLabel1.Name = "ucLabel1";
            this.ucLabel1.Size = new System.Drawing.Size(480, 800);
            this.ucLabel1.TabIndex = 0;
            this.ucLabel1.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            this.ucLabel1.TouchEnabled = false;
            this.ucLabel1.Transparent = false;
            // 
            // BlackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucLabel1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "BlackForm";
            this.Text = "BlackForm";
            this.ResumeLayout(false);
        }
    }
}
