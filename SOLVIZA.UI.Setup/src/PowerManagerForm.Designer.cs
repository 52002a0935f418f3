using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;

namespace SOLVIZA.UI.Setup
{
    partial class PowerManagerForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.progressBar = new SOLVIZA.Windows.Forms.ucProgressBar();
            this.btnDown = new SOLVIZA.Windows.Forms.ucButton();
            this.btnUp = new SOLVIZA.Windows.Forms.ucButton();
            this.liBrightness = new SOLVIZA.Windows.Forms.ucListItem();
            this.liBatteryInfo = new SOLVIZA.Windows.Forms.ucListItem();
            this.liPowerSave = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbBackLightOff = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbBatteryInfo = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbAutoSleep = new SOLVIZA.Windows.Forms.ucListItem();
            this.lbAutoPowerOff = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TabPage;
            this.titleBar.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.DisplayFormat = SOLVIZA.Windows.Forms.DisplayFormat.Percent;
            this.progressBar.Location = new System.Drawing.Point(80, 185);
            this.progressBar.Name = "progressBar";
            this.progressBar.ProgressBar = SOLVIZA.Resources.ImagesManager.Setup.ProgressBar;
            this.progressBar.ProgressBarSolid = SOLVIZA.Resources.ImagesManager.Setup.ProgressBarSolid;
            this.progressBar.Size = new System.Drawing.Size(320, 30);
            this.progressBar.TabIndex = 11;
            this.progressBar.TransParent = false;
            // 
            // btnDown
            // 
            this.btnDown.Location = new System.Drawing.Point(0, 160);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(80, 80);
            this.btnDown.TabIndex = 9;
            this.btnDown.TextHeight = 50;
            this.btnDown.TransParent = true;
            this.btnDown.Tapped += new System.EventHandler(this.btnDown_Tapped);
            // 
            // btnUp
            // 
            this.btnUp.Location = new System.Drawing.Point(400, 160);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(80, 80);
            this.btnUp.TabIndex = 10;
            this.btnUp.TextHeight = 50;
            this.btnUp.TransParent = true;
            this.btnUp.Tapped += new System.EventHandler(this.btnUp_Tapped);
            // 
            // liBrightness
            // 
            this.liBrightness.HeadText = "PowerMgr_Brightness";
            this.liBrightness.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Huge;
            this.liBrightness.LocalizableHeadTextKeyword = "PowerMgr_Brightness";
            this.liBrightness.Location = new System.Drawing.Point(0, 125);
            this.liBrightness.Name = "liBrightness";
            this.liBrightness.Size = new System.Drawing.Size(480, 30);
            this.liBrightness.TabIndex = 12;
            // 
            // liBatteryInfo
            // 
            this.liBatteryInfo.HeadText = "PowerMgr_BatteryInfo";
            this.liBatteryInfo.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Huge;
            this.liBatteryInfo.LocalizableHeadTextKeyword = "PowerMgr_BatteryInfo";
            this.liBatteryInfo.Location = new System.Drawing.Point(0, 250);
            this.liBatteryInfo.Name = "liBatteryInfo";
            this.liBatteryInfo.Size = new System.Drawing.Size(480, 30);
            this.liBatteryInfo.TabIndex = 13;
            // 
            // liPowerSave
            // 
            this.liPowerSave.HeadText = "BatteryMgr_EnergySaving";
            this.liPowerSave.ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.Huge;
            this.liPowerSave.LocalizableHeadTextKeyword = "BatteryMgr_EnergySaving";
            this.liPowerSave.Location = new System.Drawing.Point(0, 355);
            this.liPowerSave.Name = "liPowerSave";
            this.liPowerSave.Size = new System.Drawing.Size(480, 30);
            this.liPowerSave.TabIndex = 13;
            // 
            // lbBackLightOff
            // 
            this.lbBackLightOff.LocalizableHeadTextKeyword = "PowerMgr_BacklightOff";
            this.lbBackLightOff.Location = new System.Drawing.Point(0, 385);
            this.lbBackLightOff.Name = "lbBackLightOff";
            this.lbBackLightOff.Size = new System.Drawing.Size(480, 75);
            this.lbBackLightOff.TabIndex = 14;
            this.lbBackLightOff.Text = "PowerMgr_BacklightOff";
            this.lbBackLightOff.Tapped += new System.EventHandler(this.lbBackLightOff_Tapped);
            // 
            // lbBatteryInfo
            // 
            this.lbBatteryInfo.Location = new System.Drawing.Point(0, 280);
            this.lbBatteryInfo.Name = "lbBatteryInfo";
            this.lbBatteryInfo.Size = new System.Drawing.Size(480, 75);
            this.lbBatteryInfo.TabIndex = 14;
            this.lbBatteryInfo.Text = "PowerMgr_BatteryInfo";
            this.lbBatteryInfo.Tapped += new System.EventHandler(this.lbBatteryInfo_Tapped);
            // 
            // lbAutoSleep
            // 
            this.lbAutoSleep.LocalizableHeadTextKeyword = "PowerMgr_AutoSleepAfterLightOff";
            this.lbAutoSleep.Location = new System.Drawing.Point(0, 460);
            this.lbAutoSleep.Name = "lbAutoSleep";
            this.lbAutoSleep.Size = new System.Drawing.Size(480, 75);
            this.lbAutoSleep.TabIndex = 14;
            this.lbAutoSleep.Text = "PowerMgr_AutoSleep";
            this.lbAutoSleep.Tapped += new System.EventHandler(this.lbAutoSleep_Tapped);
            // 
            // lbAutoPowerOff
            // 
            this.lbAutoPowerOff.LocalizableHeadTextKeyword = "PowerMgr_AutoPowerOffAfterSleep";
            this.lbAutoPowerOff.Location = new System.Drawing.Point(0, 535);
            this.lbAutoPowerOff.Name = "lbAutoPowerOff";
            this.lbAutoPowerOff.Size = new System.Drawing.Size(480, 75);
            this.lbAutoPowerOff.TabIndex = 14;
            this.lbAutoPowerOff.Text = "PowerMgr_AutoPowerOff";
            this.lbAutoPowerOff.Tapped += new System.EventHandler(this.lbAutoPowerOff_Tapped);
            // 
            // PowerManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liPowerSave);
            this.Controls.Add(this.liBatteryInfo);
            this.Controls.Add(this.liBrightness);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.lbBatteryInfo);
            this.Controls.Add(this.lbAutoPowerOff);
            this.Controls.Add(this.lbAutoSleep);
            this.Controls.Add(this.lbBackLightOff);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PowerManagerForm";
            this.Text = "PowerManagerForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.PowerManagerForm_Closing);
            this.ResumeLayout(false);
        }

        #endregion

    }
}
