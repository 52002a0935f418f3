using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Setup
{
    partial class SetupForm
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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.panel = new SOLVIZA.Windows.Forms.ucPanel();
            this.liInfo = new SOLVIZA.Windows.Forms.ucListItem();
            this.liPersonal = new SOLVIZA.Windows.Forms.ucListItem();
            this.liServices = new SOLVIZA.Windows.Forms.ucListItem();
            this.liPowerManager = new SOLVIZA.Windows.Forms.ucListItem();
            this.liCommunication = new SOLVIZA.Windows.Forms.ucListItem();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.SpecialButton;
            this.titleBar.TabIndex = 0;
            // 
            // panel
            // 
            this.panel.AutoScroll = true;
            this.panel.Controls.Add(this.liInfo);
            this.panel.Controls.Add(this.liPersonal);
            this.panel.Controls.Add(this.liServices);
            this.panel.Controls.Add(this.liPowerManager);
            this.panel.Controls.Add(this.liCommunication);
            this.panel.Location = new System.Drawing.Point(0, 120);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(480, 680);
            // 
            // liInfo
            // 
            this.liInfo.LocalizableHeadTextKeyword = "";
            this.liInfo.Location = new System.Drawing.Point(0, 320);
            this.liInfo.Name = "liInfo";
            this.liInfo.Size = new System.Drawing.Size(480, 80);
            this.liInfo.TabIndex = 6;
            this.liInfo.Tapped += new System.EventHandler(this.liInfo_Tapped);
            // 
            // liPersonal
            // 
            this.liPersonal.LocalizableHeadTextKeyword = "";
            this.liPersonal.Location = new System.Drawing.Point(0, 80);
            this.liPersonal.Name = "liPersonal";
            this.liPersonal.Size = new System.Drawing.Size(480, 80);
            this.liPersonal.TabIndex = 4;
            this.liPersonal.Tapped += new System.EventHandler(this.liPersonal_Tapped);
            // 
            // liServices
            // 
            this.liServices.LocalizableHeadTextKeyword = "";
            this.liServices.Location = new System.Drawing.Point(0, 160);
            this.liServices.Name = "liServices";
            this.liServices.Size = new System.Drawing.Size(480, 80);
            this.liServices.TabIndex = 2;
            this.liServices.Tapped += new System.EventHandler(this.liServices_Tapped);
            // 
            // liPowerManager
            // 
            this.liPowerManager.LocalizableHeadTextKeyword = "";
            this.liPowerManager.Location = new System.Drawing.Point(0, 240);
            this.liPowerManager.Name = "liPowerManager";
            this.liPowerManager.Size = new System.Drawing.Size(480, 80);
            this.liPowerManager.TabIndex = 1;
            this.liPowerManager.Tapped += new System.EventHandler(this.liPowerManager_Tapped);
            // 
            // liCommunication
            // 
            this.liCommunication.LocalizableHeadTextKeyword = "";
            this.liCommunication.Location = new System.Drawing.Point(0, 0);
            this.liCommunication.Name = "liBLE";
            this.liCommunication.Size = new System.Drawing.Size(480, 80);
            this.liCommunication.TabIndex = 0;
            this.liCommunication.Tapped += new System.EventHandler(this.liCommunication_Tapped);
            // 
            // SetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SetupForm";
            this.Text = "SetupForm";
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucPanel panel;
        private Windows.Forms.ucListItem liInfo;
        private Windows.Forms.ucListItem liPersonal;
        private Windows.Forms.ucListItem liServices;
        private Windows.Forms.ucListItem liPowerManager;
        private Windows.Forms.ucListItem liCommunication;
    }
}
