namespace SOLVIZA.UI.Base.ChannelMenu
{
    partial class CurrentClampRangesMenu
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

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.MenuRange25 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.MenuRange100 = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.MenuRangeAuto = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.SuspendLayout();
            // 
            // MenuRange25
            // 
            this.MenuRange25.ActiveImage = null;
            this.MenuRange25.AutoAdjustmentFont = true;
            this.MenuRange25.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuRange25.IsDefaultColorKey = true;
            this.MenuRange25.Layout = SOLVIZA.Windows.Forms.TextImageLayout.TextOnly;
            this.MenuRange25.Location = new System.Drawing.Point(0, 0);
            this.MenuRange25.Name = "MenuRange25";
            this.MenuRange25.Size = new System.Drawing.Size(200, 75);
            this.MenuRange25.TabIndex = 0;
            this.MenuRange25.Text = "(-25~25)mA";
            this.MenuRange25.Tag = "0";
            this.MenuRange25.TopLeftRound = true;
            this.MenuRange25.TopRightRound = true;
            this.MenuRange25.BottomLeftRound = false;
            this.MenuRange25.BottomRightRound = false;
            this.MenuRange25.Round = true;
            this.MenuRange25.Border = true;
            this.MenuRange25.DownBorder = true;
            this.MenuRange25.ClickedHandler += new System.EventHandler(this.item_Click);
            // 
            // MenuRange100
            // 
            this.MenuRange100.ActiveImage = null;
            this.MenuRange100.AutoAdjustmentFont = true;
            this.MenuRange100.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuRange100.IsDefaultColorKey = true;
            this.MenuRange100.Layout = SOLVIZA.Windows.Forms.TextImageLayout.TextOnly;
            this.MenuRange100.Location = new System.Drawing.Point(0, 75);
            this.MenuRange100.Name = "MenuRange100";
            this.MenuRange100.Size = new System.Drawing.Size(200, 75);
            this.MenuRange100.TabIndex = 1;
            this.MenuRange100.Text = "(-100~100)mA";
            this.MenuRange100.Round = false;
            this.MenuRange100.Tag = "1";
            this.MenuRange100.TopLeftRound = false;
            this.MenuRange100.TopRightRound = false;
            this.MenuRange100.BottomLeftRound = false;
            this.MenuRange100.BottomRightRound = false;
            this.MenuRange100.Border = true;
            this.MenuRange100.DownBorder = true;
            this.MenuRange100.ClickedHandler += new System.EventHandler(this.item_Click);
            // 
            // MenuRangeAuto
            // 
            this.MenuRangeAuto.ActiveImage = null;
            this.MenuRangeAuto.AutoAdjustmentFont = true;
            this.MenuRangeAuto.BorderColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.MenuRangeAuto.IsDefaultColorKey = true;
            this.MenuRangeAuto.Layout = SOLVIZA.Windows.Forms.TextImageLayout.TextOnly;
            this.MenuRangeAuto.Location = new System.Drawing.Point(0, 150);
            this.MenuRangeAuto.Name = "MenuRangeAuto";
            this.MenuRangeAuto.Size = new System.Drawing.Size(200, 75);
            this.MenuRangeAuto.TabIndex = 2;
            this.MenuRangeAuto.Text = "Auto";
            this.MenuRangeAuto.Tag = "2";
            this.MenuRangeAuto.ClickedHandler += new System.EventHandler(this.item_Click);
            this.MenuRangeAuto.TopLeftRound = false;
            this.MenuRangeAuto.TopRightRound = false;
            this.MenuRangeAuto.BottomLeftRound = true;
            this.MenuRangeAuto.BottomRightRound = true;
            this.MenuRangeAuto.Round = true;
            this.MenuRangeAuto.Border = false;
            // 
            // CurrentClampRangesMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.ClientSize = new System.Drawing.Size(200, 225);
            this.Controls.Add(this.MenuRange25);
            this.Controls.Add(this.MenuRange100);
            this.Controls.Add(this.MenuRangeAuto);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CurrentClampRangesMenu";
            this.Text = "CurrentClampRangesMenu";
            this.ResumeLayout(false);
        }

        #endregion

        public SOLVIZA.Windows.Forms.ucMenuItem MenuRange25;
        public SOLVIZA.Windows.Forms.ucMenuItem MenuRange100;
        public SOLVIZA.Windows.Forms.ucMenuItem MenuRangeAuto;
    }
}
