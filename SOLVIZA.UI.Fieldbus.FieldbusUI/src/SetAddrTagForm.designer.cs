using System;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    partial class SetAddrTagForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        private ucButton btnUseTemporaryAddr;
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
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
            this.btnUseTemporaryAddr = new ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = (TitleBarStyle)5;
            this.titleBar.Title = StringsManager.GetString(SOLVIZA.Resources.Settings_Strings.Fieldbus_Device_Settings);
            this.titleBar.RightButton.Image = ImagesManager.General.Ok;
            this.titleBar.RightButton.Tapped += new System.EventHandler(this.RightButton_Tapped);
            this.titleBar.RightButton.DialogResult = System.Windows.Forms.DialogResult.None;

            // 
            // btnUseTemporaryAddr
            // 
            this.btnUseTemporaryAddr.LocalizableTextKeyword = SOLVIZA.Resources.Settings_Strings.Fieldbus_UseTemporaryAddr;
            this.btnUseTemporaryAddr.Location = new System.Drawing.Point(15, 300);
            this.btnUseTemporaryAddr.Name = "btnUseTemporaryAddr";
            this.btnUseTemporaryAddr.TabIndex = 0;
            this.btnUseTemporaryAddr.Text = "Use Temporary Addr";
            this.btnUseTemporaryAddr.TextHeight = 70;
            this.btnUseTemporaryAddr.Size = new System.Drawing.Size(450, 70);
            this.btnUseTemporaryAddr.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnUseTemporaryAddr.TransParent = false;
            this.btnUseTemporaryAddr.Tapped += new EventHandler(this.btnUseTemporaryAddr_Tapped);
            // 
            // SetAddrTagForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnUseTemporaryAddr);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "SetAddrTagForm";
            this.Text = "SetAddrTagForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
