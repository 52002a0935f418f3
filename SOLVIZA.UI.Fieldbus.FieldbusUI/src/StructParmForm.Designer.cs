namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    partial class StructParmForm
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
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

        #region 窗体设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.Indicator = new SOLVIZA.Windows.Forms.ucAutoPageIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Style1;
            this.titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("Setup");
            // 
            // Indicator
            // 
            this.Indicator.Location = new System.Drawing.Point(85, 740);
            this.Indicator.Size = new System.Drawing.Size(310, 35);
            this.Indicator.OnBtnPageTapped += new System.EventHandler(this.lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = new SOLVIZA.Windows.Forms.ucPageIndicator.OnPageIndexChangedHandler(this.IndicatorPageIndexChanged);
            this.Indicator.Visible = true;
            // 
            // SetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.Indicator);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "SetupForm";
            this.Text = "SetupForm";
            this.ResumeLayout(false);
        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucAutoPageIndicator Indicator;
    }
}
