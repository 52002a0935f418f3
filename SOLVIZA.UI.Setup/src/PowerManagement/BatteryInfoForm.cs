/*
 * Shows battery readings as a column of rows, filled only when PowerManager raises
 * OnBatteryStatusInfoChanged. The constructor builds the controls, decides whether the current and
 * cycle count rows show, and subscribes to that event. The Closing handler, hooked up at the end
 * of InitializeComponent, removes the subscription, so the form receives updates only while it is
 * open.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.Core.Power;
using XmasCE.OS;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Setup.PowerManagement
{
    public class BatteryInfoForm : ucThreadForm
    {
        private System.ComponentModel.IContainer components;
        private ucTitleBar titleBar;
        private ucListItem lbRemainCapacity;
        private ucListItem lbFullCapacity;
        private ucListItem lbTemperature;
        private ucListItem lbVoltage;
        private ucListItem lbCurrent;
        private ucListItem lbCycleCount;

        /// <summary>detailed (from maintenance) also shows the current and the cycle count.</summary>
        public BatteryInfoForm(bool detailed)
        {
            InitializeComponent();
            // InitializeComponent creates both rows hidden. They sit last in the column, at y 420
            // and 495, so hiding them leaves no gap between the other rows.
            lbCurrent.Visible = lbCycleCount.Visible = detailed;
            PowerManager.OnBatteryStatusInfoChanged += PowerManager_OnBatteryStatusInfoChanged;
        }

        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            // Disabled first so further taps can't start navigation again.
            this.Enabled = false;
            this.ToMainHome();
        }

        private void PowerManager_OnBatteryStatusInfoChanged(object sender, BatteryStatusInfo batteryStatus)
        {
            // Updates run through UIThreadSafe so the controls are touched on the interface
            // thread.
            UIHelper.UIThreadSafe(this, () =>
            {
                lbRemainCapacity.TailText = string.Format("{0} mAh", batteryStatus.RemainingCapacityText);
                // Shows 97% of the reported full capacity, rounded, but never less than the
                // remaining capacity. For example, 3000 gives 2910, and a remaining 2950 shows
                // 2950 instead.
                lbFullCapacity.TailText = string.Format("{0} mAh", Math.Max(Math.Round(batteryStatus.FullCapacity * 0.97), (double)batteryStatus.RemainingCapacity));
                lbTemperature.TailText = string.Format("{0} °C", batteryStatus.TemperatureText);
                lbVoltage.TailText = string.Format("{0} V", batteryStatus.VoltageText);
                lbCurrent.TailText = string.Format("{0} mA", batteryStatus.CurrentText);
                // CycleCount is formatted from its raw value, unlike the other readings, which
                // come from their own text properties.
                lbCycleCount.TailText = string.Format("{0}", batteryStatus.CycleCount);
            });
        }

        private void BatteryInfoForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Without this unsubscribe, the event keeps a reference to the closed form and keeps
            // writing to its controls.
            PowerManager.OnBatteryStatusInfoChanged -= PowerManager_OnBatteryStatusInfoChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each row is 75 pixels tall and stacked from y 120, just below the title bar, which
        /// covers y 50 to 120. Every row is created with Enabled set to false.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.lbRemainCapacity = new ucListItem();
            this.lbFullCapacity = new ucListItem();
            this.lbTemperature = new ucListItem();
            this.lbVoltage = new ucListItem();
            this.lbCurrent = new ucListItem();
            this.lbCycleCount = new ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.titleBar.Font = new System.Drawing.Font("Lucida Sans Unicode", 12F, System.Drawing.FontStyle.Bold);
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = TitleBarStyle.TextWithLine;
            this.titleBar.TabIndex = 0;
            // 
            // lbRemainCapacity
            // 
            this.lbRemainCapacity.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbRemainCapacity.Enabled = false;
            this.lbRemainCapacity.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbRemainCapacity.HeadText = "BatteryMgr_RemainingCapacity";
            this.lbRemainCapacity.ItemStyle = ListItemStyle.Item;
            this.lbRemainCapacity.LocalizableHeadTextKeyword = "BatteryMgr_RemainingCapacity";
            this.lbRemainCapacity.Location = new System.Drawing.Point(0, 120);
            this.lbRemainCapacity.Name = "lbRemainCapacity";
            this.lbRemainCapacity.Size = new System.Drawing.Size(480, 75);
            this.lbRemainCapacity.TabIndex = 2;
            this.lbRemainCapacity.Text = "BatteryMgr_RemainingCapacity";
            // 
            // lbFullCapacity
            // 
            this.lbFullCapacity.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbFullCapacity.Enabled = false;
            this.lbFullCapacity.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbFullCapacity.HeadText = "BatteryMgr_FullCapacity";
            this.lbFullCapacity.ItemStyle = ListItemStyle.Item;
            this.lbFullCapacity.LocalizableHeadTextKeyword = "BatteryMgr_FullCapacity";
            this.lbFullCapacity.Location = new System.Drawing.Point(0, 195);
            this.lbFullCapacity.Name = "lbFullCapacity";
            this.lbFullCapacity.Size = new System.Drawing.Size(480, 75);
            this.lbFullCapacity.TabIndex = 2;
            this.lbFullCapacity.Text = "BatteryMgr_FullCapacity";
            // 
            // lbTemperature
            // 
            this.lbTemperature.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbTemperature.Enabled = false;
            this.lbTemperature.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbTemperature.HeadText = "BatteryMgr_Temperature";
            this.lbTemperature.ItemStyle = ListItemStyle.Item;
            this.lbTemperature.LocalizableHeadTextKeyword = "BatteryMgr_Temperature";
            this.lbTemperature.Location = new System.Drawing.Point(0, 270);
            this.lbTemperature.Name = "lbTemperature";
            this.lbTemperature.Size = new System.Drawing.Size(480, 75);
            this.lbTemperature.TabIndex = 2;
            this.lbTemperature.Text = "BatteryMgr_Temperature";
            // 
            // lbVoltage
            // 
            this.lbVoltage.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbVoltage.Enabled = false;
            this.lbVoltage.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbVoltage.HeadText = "BatteryMgr_Voltage";
            this.lbVoltage.ItemStyle = ListItemStyle.Item;
            this.lbVoltage.LocalizableHeadTextKeyword = "BatteryMgr_Voltage";
            this.lbVoltage.Location = new System.Drawing.Point(0, 345);
            this.lbVoltage.Name = "lbVoltage";
            this.lbVoltage.Size = new System.Drawing.Size(480, 75);
            this.lbVoltage.TabIndex = 2;
            this.lbVoltage.Text = "BatteryMgr_Voltage";
            // 
            // lbCurrent
            // 
            this.lbCurrent.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbCurrent.Enabled = false;
            this.lbCurrent.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbCurrent.HeadText = "BatteryMgr_Current";
            this.lbCurrent.ItemStyle = ListItemStyle.Item;
            this.lbCurrent.LocalizableHeadTextKeyword = "BatteryMgr_Current";
            this.lbCurrent.Location = new System.Drawing.Point(0, 420);
            this.lbCurrent.Name = "lbCurrent";
            this.lbCurrent.Size = new System.Drawing.Size(480, 75);
            this.lbCurrent.TabIndex = 2;
            this.lbCurrent.Text = "BatteryMgr_Current";
            this.lbCurrent.Visible = false;
            // 
            // lbCycleCount
            // 
            this.lbCycleCount.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbCycleCount.Enabled = false;
            this.lbCycleCount.ForeColor = System.Drawing.Color.FromArgb(160, 160, 160);
            this.lbCycleCount.HeadText = "BatteryMgr_CycleCount";
            this.lbCycleCount.ItemStyle = ListItemStyle.Item;
            this.lbCycleCount.LocalizableHeadTextKeyword = "BatteryMgr_CycleCount";
            this.lbCycleCount.Location = new System.Drawing.Point(0, 495);
            this.lbCycleCount.Name = "lbCycleCount";
            this.lbCycleCount.Size = new System.Drawing.Size(480, 75);
            this.lbCycleCount.TabIndex = 2;
            this.lbCycleCount.Text = "BatteryMgr_CycleCount";
            this.lbCycleCount.Visible = false;
            // 
            // BatteryInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lbCycleCount);
            this.Controls.Add(this.lbCurrent);
            this.Controls.Add(this.lbVoltage);
            this.Controls.Add(this.lbTemperature);
            this.Controls.Add(this.lbFullCapacity);
            this.Controls.Add(this.lbRemainCapacity);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "BatteryInfoForm";
            this.Text = "BatteryInfoForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.BatteryInfoForm_Closing);
            this.ResumeLayout(false);

        }
    }
}
