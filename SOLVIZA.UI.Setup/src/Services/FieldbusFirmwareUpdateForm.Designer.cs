namespace SOLVIZA.UI.Setup.Services
{
    partial class FieldbusFirmwareUpdateForm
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
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.btnReadFieldbusVersionInfo = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Centered;
            this.titleBar.TabIndex = 0;
            // 
            // btnReadFieldbusVersionInfo
            // 
            this.btnReadFieldbusVersionInfo.Location = new System.Drawing.Point(150, 700);
            this.btnReadFieldbusVersionInfo.Name = "btnReadFieldbusVersionInfo";
            this.btnReadFieldbusVersionInfo.Size = new System.Drawing.Size(300, 80);
            this.btnReadFieldbusVersionInfo.TabIndex = 4;
            this.btnReadFieldbusVersionInfo.Text = "ReadVersionInfo";
            this.btnReadFieldbusVersionInfo.TextHeight = 50;
            this.btnReadFieldbusVersionInfo.TransParent = false;
            this.btnReadFieldbusVersionInfo.Visible = true;
            this.btnReadFieldbusVersionInfo.Tapped += new System.EventHandler(this.btnReadFieldbusVersionInfo_Tapped);
            // 
            // FieldbusFirmwareUpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnReadFieldbusVersionInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FieldbusFirmwareUpdateForm";
            this.Text = "FieldbusFirmwareUpdateForm";
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucButton btnReadFieldbusVersionInfo;

    }
}
