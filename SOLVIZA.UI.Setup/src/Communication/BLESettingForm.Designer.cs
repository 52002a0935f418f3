using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Setup.Communication
{
    partial class BLESettingForm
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
            this.lbEnable = new SOLVIZA.Windows.Forms.ucLabelSwitch();
            this.lbMAC = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbName = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(16)))), ((int)(((byte)(19)))), ((int)(((byte)(23)))));
            this.titleBar.Font = new System.Drawing.Font("Lucida Sans Unicode", 12F, System.Drawing.FontStyle.Bold);
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Back;
            this.titleBar.TabIndex = 0;
            // 
            // lbEnable
            // 
            this.lbEnable.HeadText = "Bluetooth_State";
            this.lbEnable.HeadTextAlignment = SOLVIZA.Windows.Forms.Alignment.TopLeft;
            this.lbEnable.HeadTextWidth = 400;
            this.lbEnable.IsShowColon = false;
            this.lbEnable.LocalizableHeadTextKeyword = "Bluetooth_State";
            this.lbEnable.Location = new System.Drawing.Point(0, 120);
            this.lbEnable.Name = "lbEnable";
            this.lbEnable.Size = new System.Drawing.Size(480, 75);
            this.lbEnable.SwitchOn = false;
            this.lbEnable.TabIndex = 6;
            this.lbEnable.TopBorder = false;
            this.lbEnable.OnOptionsSelectedChanged += new SOLVIZA.Windows.Forms.OnOptionsSelectedChangedHandler(this.lbEnable_OnOptionsSelectedChanged);
            // 
            // lbMAC
            // 
            this.lbMAC.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Bar;
            this.lbMAC.LocalizableHeadTextKeyword = "WLAN_Advanced_PhysicalAddress";
            this.lbMAC.Location = new System.Drawing.Point(0, 270);
            this.lbMAC.Name = "lbMAC";
            this.lbMAC.Size = new System.Drawing.Size(480, 75);
            this.lbMAC.TabIndex = 5;
            this.lbMAC.HeadText = "MAC";
            // 
            // lbName
            // 
            this.lbName.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Bar;
            this.lbName.LocalizableHeadTextKeyword = "Bluetooth_Name";
            this.lbName.Location = new System.Drawing.Point(0, 195);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(480, 75);
            this.lbName.TabIndex = 4;
            this.lbName.Text = "Bluetooth_Name";
            // 
            // BLESettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lbEnable);
            this.Controls.Add(this.lbMAC);
            this.Controls.Add(this.lbName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BLESettingForm";
            this.Text = "BLESettingForm";
            this.ResumeLayout(false);

        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucLabelSwitch lbEnable;
        private SOLVIZA.Windows.Forms.ucListItem lbMAC;
        private SOLVIZA.Windows.Forms.ucListItem lbName;

    }
}
