/*
 * Engineer settings page listing device identity values and maintenance actions. The constructor
 * builds the rows, replaces their heading text with localized strings, and fills in values from
 * SOLVIZAHost and SystemSettings. Each row's Tapped handler opens a modal dialog; the serial
 * number, model and USB ID rows then show the new value. The CPU switch writes its state straight
 * to SystemSettings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Setup.Services
{
    public class MoreForm : ucForm
    {
        private System.ComponentModel.IContainer components = null;

        private ucTitleBar titleBar;
        private ucListItem liVid;
        private ucListItem liSn;
        private ucListItem liModel;
        private ucListItem liLogoChange;
        private ucListItem liBootLogoChange;
        private ucLabelSwitch lbMultiCPU;
        private ucListItem liEditProfile;
        private ucListItem liSysLog;
        private ucListItem liForwarding;

        public MoreForm()
        {
            InitializeComponent();

            titleBar.Title = StringsManager.GetString("Maintenance_EngineerSettings");
            // Overrides the TitleOnly style set in InitializeComponent, so the title bar is shown
            // in full.
            titleBar.Style = TitleBarStyle.Full;

            liVid.HeadText = "PID VID";
            liSn.HeadText = StringsManager.GetString("SN");
            liModel.HeadText = StringsManager.GetString("Information_Model");
            liBootLogoChange.HeadText = StringsManager.GetString("Maintenance_UpdateBootLogo").Trim();
            liLogoChange.HeadText = StringsManager.GetString("Maintenance_UpdateLogo");
            lbMultiCPU.HeadText = StringsManager.GetString("MultiCPU_Setting");
            liEditProfile.HeadText = StringsManager.GetString("EditConfig");
            liSysLog.HeadText = StringsManager.GetString("Settings_ViewLog");
            liSn.TailText = SOLVIZAHost.SerialNumber;
            liModel.TailText = SOLVIZAHost.Model;
            lbMultiCPU.SwitchOn = SystemSettings.MultiCPU;
            RefreshliVid();
        }

        /// <summary>
        /// Reads the USB VID and PID and shows both as four-digit uppercase hex, so a VID of 0x1A
        /// is shown as "001A".
        /// </summary>
        private void RefreshliVid()
        {
            ushort vid;
            ushort pid;
            XmasCE.OS.Platform.USBFn.GetVIDPID(out vid, out pid);
            string text = string.Format("VID:{0} PID:{1}", vid.ToString("X4"), pid.ToString("X4"));
            liVid.TailText = text;
            // The raw VID is kept as a boxed ushort; liVid_Tapped unboxes it with a (ushort) cast,
            // so storing any other type here would make that cast throw.
            liVid.Tag = vid;

            // Two specific vendor IDs get a fixed name as extra text; every other ID shows
            // "UnKnow".
            if (vid == 0x045E)
                liVid.TailAdditionalText = "Microsoft";
            else if (vid == 0x2E19)
                liVid.TailAdditionalText = "SOLVIZA";
            else
                liVid.TailAdditionalText = "UnKnow";
        }

        private void liVid_Tapped(object sender, EventArgs e)
        {
            using (var dlg = new UI.Setup.Service.Maintenance.VidPidChangeForm((ushort)liVid.Tag))
            {
                dlg.ShowDialog();
            }
            // Reloads the IDs after the dialog closes so the row shows whatever the dialog
            // changed.
            RefreshliVid();
        }

        private void liSn_Tapped(object sender, EventArgs e)
        {
            using (var keyw = new KeypadBox())
            {
                keyw.Title = liSn.HeadText;
                keyw.PadText = SOLVIZAHost.SerialNumber;
                // MaxLength is set to 60; the host value and the row text change only when the
                // keypad returns OK, so cancelling keeps the old serial number.
                keyw.MaxLength = 60;
                if (keyw.ShowDialog() == DialogResult.OK)
                {
                    SOLVIZAHost.SerialNumber = keyw.PadText;
                    liSn.TailText = keyw.PadText;
                }
            }
        }

        private void liModel_Tapped(object sender, EventArgs e)
        {
            using (var keyw = new KeypadBox())
            {
                keyw.Title = liModel.HeadText;
                keyw.PadText = SOLVIZAHost.Model;
                keyw.MaxLength = 60;
                if (keyw.ShowDialog() == DialogResult.OK)
                {
                    SOLVIZAHost.Model = keyw.PadText;
                    liModel.TailText = keyw.PadText;
                }
            }
        }

        private void liLogoChange_Tapped(object sender, EventArgs e)
        {
            using (var dlg = new UI.Setup.Service.Update.UpdateLogoForm())
            {
                dlg.ShowDialog();
            }
        }

        private void liBootLogoChange_Tapped(object sender, EventArgs e)
        {
            using (var dlg = new UI.Setup.Service.Update.UpdateBootLogoForm())
            {
                dlg.ShowDialog();
            }
        }

        private void lbMultiCPU_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Writes the setting on every switch change, with no confirmation step.
            SystemSettings.MultiCPU = lbMultiCPU.SwitchOn;
        }

        private void liEditProfile_Tapped(object sender, EventArgs e)
        {
            // The log viewer below opens this same form with first argument 1 and a different
            // title; this row passes 0.
            using (var dlg = new UI.Setup.Service.Maintenance.EditProfileForm(0, StringsManager.GetString("EditConfig")))
            {
                dlg.ShowDialog();
            }
        }

        private void liSysLog_Tapped(object sender, EventArgs e)
        {
            using (var dlg = new UI.Setup.Service.Maintenance.EditProfileForm(1, StringsManager.GetString("Settings_ViewLog")))
            {
                dlg.ShowDialog();
            }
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
        /// Rows are 480 by 75 pixels, stacked without gaps: each starts 75 below the previous one,
        /// so y runs 120, 195, 270 and on up to 645 for liSysLog.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.liVid = new ucListItem();
            this.liSn = new ucListItem();
            this.liModel = new ucListItem();
            this.liLogoChange = new ucListItem();
            this.liBootLogoChange = new ucListItem();
            this.lbMultiCPU = new ucLabelSwitch();
            this.liEditProfile = new ucListItem();
            this.liSysLog = new ucListItem();
            this.liForwarding = new ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.TitleOnly;
            this.titleBar.TabIndex = 0;
            // 
            // liVid
            // 
            this.liVid.LocalizableHeadTextKeyword = "";
            this.liVid.Location = new System.Drawing.Point(0, 120);
            this.liVid.Name = "liVid";
            this.liVid.Size = new System.Drawing.Size(480, 75);
            this.liVid.TabIndex = 1;
            this.liVid.Text = "ucListItem1";
            this.liVid.Tapped += new System.EventHandler(this.liVid_Tapped);
            // 
            // liSn
            // 
            this.liSn.LocalizableHeadTextKeyword = "";
            this.liSn.Location = new System.Drawing.Point(0, 195);
            this.liSn.Name = "liSn";
            this.liSn.Size = new System.Drawing.Size(480, 75);
            this.liSn.TabIndex = 2;
            this.liSn.Text = "ucListItem2";
            this.liSn.Tapped += new System.EventHandler(this.liSn_Tapped);
            // 
            // liModel
            // 
            this.liModel.LocalizableHeadTextKeyword = "";
            this.liModel.Location = new System.Drawing.Point(0, 270);
            this.liModel.Name = "liModel";
            this.liModel.Size = new System.Drawing.Size(480, 75);
            this.liModel.TabIndex = 3;
            this.liModel.Text = "ucListItem3";
            this.liModel.Tapped += new System.EventHandler(this.liModel_Tapped);
            // 
            // liLogoChange
            // 
            this.liLogoChange.LocalizableHeadTextKeyword = "";
            this.liLogoChange.Location = new System.Drawing.Point(0, 345);
            this.liLogoChange.Name = "liLogoChange";
            this.liLogoChange.Size = new System.Drawing.Size(480, 75);
            this.liLogoChange.TabIndex = 4;
            this.liLogoChange.Text = "liLogoChange";
            this.liLogoChange.Tapped += new System.EventHandler(this.liLogoChange_Tapped);
            // 
            // liBootLogoChange
            // 
            this.liBootLogoChange.LocalizableHeadTextKeyword = "";
            this.liBootLogoChange.Location = new System.Drawing.Point(0, 420);
            this.liBootLogoChange.Name = "liBootLogoChange";
            this.liBootLogoChange.Size = new System.Drawing.Size(480, 75);
            this.liBootLogoChange.TabIndex = 5;
            this.liBootLogoChange.Text = "liBootLogoChange";
            this.liBootLogoChange.Tapped += new System.EventHandler(this.liBootLogoChange_Tapped);
            // 
            // lbMultiCPU
            // 
            this.lbMultiCPU.BackColor = System.Drawing.Color.FromArgb(16, 19, 23);
            this.lbMultiCPU.BottomBorder = false;
            this.lbMultiCPU.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.lbMultiCPU.HeadText = "MultiCPU";
            this.lbMultiCPU.HeadTextAlignment = Alignment.MiddleLeft;
            this.lbMultiCPU.HeadTextWidth = 400;
            this.lbMultiCPU.IsShowColon = false;
            this.lbMultiCPU.LocalizableHeadTextKeyword = "MultiCPU_Setting";
            this.lbMultiCPU.Location = new System.Drawing.Point(0, 495);
            this.lbMultiCPU.Name = "lbMultiCPU";
            this.lbMultiCPU.Size = new System.Drawing.Size(480, 75);
            this.lbMultiCPU.SwitchOn = false;
            this.lbMultiCPU.TabIndex = 10;
            this.lbMultiCPU.TopBorder = false;
            this.lbMultiCPU.OnOptionsSelectedChanged += new OnOptionsSelectedChangedHandler(this.lbMultiCPU_OnOptionsSelectedChanged);
            // 
            // liEditProfile
            // 
            this.liEditProfile.LocalizableHeadTextKeyword = "";
            this.liEditProfile.Location = new System.Drawing.Point(0, 570);
            this.liEditProfile.Name = "liEditProfile";
            this.liEditProfile.Size = new System.Drawing.Size(480, 75);
            this.liEditProfile.TabIndex = 7;
            this.liEditProfile.Text = "liEditProfile";
            this.liEditProfile.Tapped += new System.EventHandler(this.liEditProfile_Tapped);
            // 
            // liSysLog
            // 
            this.liSysLog.LocalizableHeadTextKeyword = "";
            this.liSysLog.Location = new System.Drawing.Point(0, 645);
            this.liSysLog.Name = "liSysLog";
            this.liSysLog.Size = new System.Drawing.Size(480, 75);
            this.liSysLog.TabIndex = 8;
            this.liSysLog.Text = "liSysLog";
            this.liSysLog.Tapped += new System.EventHandler(this.liSysLog_Tapped);
            // 
            // MoreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liModel);
            this.Controls.Add(this.liSn);
            this.Controls.Add(this.liVid);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liLogoChange);
            this.Controls.Add(this.liBootLogoChange);
            this.Controls.Add(this.lbMultiCPU);
            this.Controls.Add(this.liEditProfile);
            this.Controls.Add(this.liSysLog);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MoreForm";
            this.Text = "MoreForm";
            this.ResumeLayout(false);

        }
    }
}
