namespace SOLVIZA.UI.Setup.Services
{
    partial class RunningInfoForm
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucListItem liAtm;
        private SOLVIZA.Windows.Forms.ucListItem liBattery;
        private SOLVIZA.Windows.Forms.ucListItem liMainbroad;

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liAtm = new SOLVIZA.Windows.Forms.ucListItem();
            this.liBattery = new SOLVIZA.Windows.Forms.ucListItem();
            this.liMainbroad = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.DoubleArrow;
            this.titleBar.TabIndex = 0;
            // 
            // liAtm
            // 
            this.liAtm.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.SolidLine;
            this.liAtm.LocalizableHeadTextKeyword = "";
            this.liAtm.Location = new System.Drawing.Point(0, 120);
            this.liAtm.Name = "liAtm";
            this.liAtm.Size = new System.Drawing.Size(480, 75);
            this.liAtm.TabIndex = 1;
            // 
            // liBattery
            // 
            this.liBattery.LocalizableHeadTextKeyword = "";
            this.liBattery.Location = new System.Drawing.Point(0, 270);
            this.liBattery.Name = "liBattery";
            this.liBattery.Size = new System.Drawing.Size(480, 75);
            this.liBattery.TabIndex = 2;
            this.liBattery.Text = "ucListItem2";
            this.liBattery.Tapped += new System.EventHandler(this.liBattery_Tapped);
            // 
            // liMainbroad
            // 
            this.liMainbroad.LocalizableHeadTextKeyword = "";
            this.liMainbroad.Location = new System.Drawing.Point(0, 195);
            this.liMainbroad.Name = "liMainbroad";
            this.liMainbroad.Size = new System.Drawing.Size(480, 75);
            this.liMainbroad.TabIndex = 3;
            this.liMainbroad.Text = "ucListItem3";
            this.liMainbroad.Tapped += new System.EventHandler(this.liMainbroad_Tapped);
            // 
            // RunningInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liMainbroad);
            this.Controls.Add(this.liBattery);
            this.Controls.Add(this.liAtm);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "RunningInfoForm";
            this.Text = "RunningInfoForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
