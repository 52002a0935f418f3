namespace SOLVIZA.App.WireHelp
{
    partial class WireTypeSelectForm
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
            this.liBasicWire = new SOLVIZA.Windows.Forms.ucListItem();
            this.liTaskWire = new SOLVIZA.Windows.Forms.ucListItem();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            // 
            // liBasicWire
            // 
            this.liBasicWire.Size = new System.Drawing.Size(480, 70);
            this.liBasicWire.Location = new System.Drawing.Point(0, 120);
            this.liBasicWire.Tapped += new System.EventHandler(this.LiBasicTapped);
            this.liBasicWire.Visible = true;
            this.liBasicWire.LocalizableHeadTextKeyword = "BasicWireHelp";
            // 
            // liTaskWire
            // 
            this.liTaskWire.Size = new System.Drawing.Size(480, 70);
            this.liTaskWire.Location = new System.Drawing.Point(0, 190);
            this.liTaskWire.Tapped += new System.EventHandler(this.liTaskTapped);
            this.liTaskWire.Visible = true;
            this.liTaskWire.LocalizableHeadTextKeyword = "TypicalWireHelp";
            // 
            // WireTypeSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.AutoScroll = false;
            this.Controls.Add(this.liBasicWire);
            this.Controls.Add(this.liTaskWire);
            this.Controls.Add(this.titleBar);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "WireTypeSelectForm";
            this.Text = "WireTypeSelectForm";
            this.ResumeLayout(false);
        }

        private SOLVIZA.Windows.Forms.ucListItem liBasicWire;
        private SOLVIZA.Windows.Forms.ucListItem liTaskWire;
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
    }
}
