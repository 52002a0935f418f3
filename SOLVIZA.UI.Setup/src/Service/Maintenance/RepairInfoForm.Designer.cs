using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    partial class RepairInfoForm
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
            this.lbOperator = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbContent = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbBriefInfo = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbDate = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.SpecialButton;
            this.titleBar.TabIndex = 0;
            // 
            // lbOperator
            // 
            this.lbOperator.LocalizableHeadTextKeyword = "Maintenance_RepairOperator";
            this.lbOperator.Location = new System.Drawing.Point(0, 260);
            this.lbOperator.Name = "lbOperator";
            this.lbOperator.Size = new System.Drawing.Size(470, 70);
            this.lbOperator.TabIndex = 3;
            this.lbOperator.Text = "lbOperator";
            this.lbOperator.Tapped += new System.EventHandler(this.lbOperator_Tapped);
            // 
            // lbContent
            // 
            this.lbContent.LocalizableHeadTextKeyword = "Maintenance_RepairContent";
            this.lbContent.Location = new System.Drawing.Point(0, 190);
            this.lbContent.Name = "lbContent";
            this.lbContent.Size = new System.Drawing.Size(470, 70);
            this.lbContent.TabIndex = 3;
            this.lbContent.Text = "lbContent";
            this.lbContent.Tapped += new System.EventHandler(this.lbContent_Tapped);
            // 
            // lbBriefInfo
            // 
            this.lbBriefInfo.LocalizableHeadTextKeyword = "Maintenance_RepairBriefInfo";
            this.lbBriefInfo.Location = new System.Drawing.Point(0, 120);
            this.lbBriefInfo.Name = "lbBriefInfo";
            this.lbBriefInfo.Size = new System.Drawing.Size(470, 70);
            this.lbBriefInfo.TabIndex = 3;
            this.lbBriefInfo.Text = "lbBriefInfo";
            this.lbBriefInfo.Tapped += new System.EventHandler(this.lbBriefInfo_Tapped);
            // 
            // lbDate
            // 
            this.lbDate.LocalizableHeadTextKeyword = "Maintenance_RepairDate";
            this.lbDate.Location = new System.Drawing.Point(0, 330);
            this.lbDate.Name = "lbDate";
            this.lbDate.Size = new System.Drawing.Size(470, 70);
            this.lbDate.TabIndex = 3;
            this.lbDate.Text = "lbDate";
            this.lbDate.Tapped += new System.EventHandler(this.lbDate_Tapped);
            // 
            // RepairInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lbDate);
            this.Controls.Add(this.lbOperator);
            this.Controls.Add(this.lbContent);
            this.Controls.Add(this.lbBriefInfo);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "RepairInfoForm";
            this.Text = "RepairInfoForm";
            this.ResumeLayout(false);

        }

        #endregion
        private ucTitleBar titleBar;
        private Windows.Forms.ucListItem lbOperator;
        private Windows.Forms.ucListItem lbContent;
        private Windows.Forms.ucListItem lbBriefInfo;
        private Windows.Forms.ucListItem lbDate;
    }
}
