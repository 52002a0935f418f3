using XmasCE.OS;
namespace SOLVIZA.UI.WireHelper
{
    partial class WireDisplayForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.btnPre = new SOLVIZA.Windows.Forms.ucButton();
            this.btnNext = new SOLVIZA.Windows.Forms.ucButton();
            this.pictureBox = new SOLVIZA.Windows.Forms.ucPictureBox();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // btnPre
            // 
            this.btnPre.CancelSelectedColor = false;
            this.btnPre.IsDefaultColorKey = true;
            this.btnPre.Location = new System.Drawing.Point(0, 740);
            this.btnPre.Name = "btnPre";
            this.btnPre.Size = new System.Drawing.Size(240, 60);
            this.btnPre.TabIndex = 0;
            this.btnPre.TextHeight = 50;
            this.btnPre.TextMarin = 0;
            this.btnPre.TransParent = false;
            this.btnPre.Tapped += new System.EventHandler(this.BtnPreTapped);
            // 
            // btnNext
            // 
            this.btnNext.CancelSelectedColor = false;
            this.btnNext.IsDefaultColorKey = true;
            this.btnNext.Location = new System.Drawing.Point(240, 740);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(240, 60);
            this.btnNext.TabIndex = 1;
            this.btnNext.TextHeight = 50;
            this.btnNext.TextMarin = 0;
            this.btnNext.TransParent = false;
            this.btnNext.Tapped += new System.EventHandler(this.BtnNextTapped);
            // 
            // pictureBox
            // 
            this.pictureBox.Image = null;
            this.pictureBox.KeyColor = System.Drawing.Color.Empty;
            this.pictureBox.Location = new System.Drawing.Point(0, 120);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(480, 620);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox.TabIndex = 3;
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.NoHome;
            this.titleBar.TabIndex = 2;
            // 
            // WireDisplayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.btnPre);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.pictureBox);
            this.Name = "WireDisplayForm";
            this.Text = "WireDisplayForm";
            this.ResumeLayout(false);

        }
    }
}
