/*
 * A role-dependent maintenance menu: the constructor stores the given CalibrationRole, sets
 * localized headings and picks which list items are visible for that role. Each Tapped handler
 * opens one child form modally inside a using block, so the child is disposed once ShowDialog
 * returns. Several handlers forward the stored role to their child form. Some taps are guarded
 * first: a check that the SD card folder exists, a role check, or a check that a file exists.
 * Failures while launching the screen test or the expiration form are logged instead of being
 * thrown to the caller.
 */
#region

using System;
using System.ComponentModel;
using System.IO;

using SOLVIZA.Core;
using SOLVIZA.Marketing.Authoriaztion;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Diagnosis;
using SOLVIZA.UI.Setup.Service.Maintenance;
using SOLVIZA.UI.Setup.Services.Maintenance;
using SOLVIZA.Windows.Forms;

using XmasCE.Application.Core;
using XmasCE.IO.Log;
using XmasCE.OS;

#endregion

namespace SOLVIZA.UI.Setup.Services
{
    public class MaintenanceForm : ucForm
    {
        private ucTitleBar titleBar;
        private ucListItem liAdvancedSettings;
        private ucListItem liMaintenanceRecord;
        private ucListItem liInfo;
        private ucButton btnExit;
        private ucListItem liEngineer;
        private ucListItem liCaliRecord;
        private ucListItem liPMOverRangeRecord;
        private ucListItem liScreenTest;
        private ucListItem liDiagnosisRecord;
        private ucListItem liFieldbusFirmwareUpdate;
        private ucListItem liExpire;

        /// <summary>
        /// Overwritten by the constructor. The tap handlers read it to pass the role on to child
        /// forms and to gate the engineer item.
        /// </summary>
        private CalibrationRole Role = CalibrationRole.Customer;

        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components = null;

        public MaintenanceForm(CalibrationRole role)
        {
            // Must run first because it creates every control. The property assignments below
            // would throw on null controls if it ran later.
            InitializeComponent();

            this.Role = role;

            this.titleBar.Title = StringsManager.GetString("Servcies_Maintenance");
            this.titleBar.Style = TitleBarStyle.OnlyTitle;

            this.liMaintenanceRecord.HeadText = StringsManager.GetString("Maintenance_Record");
            this.liCaliRecord.HeadText = StringsManager.GetString("Maintenance_CalibrationRecord");
            this.liPMOverRangeRecord.HeadText = StringsManager.GetString("PModuleOverRangeHistory");
            this.liAdvancedSettings.HeadText = StringsManager.GetString("Maintenance_AdvancedSettings");
            this.liInfo.HeadText = StringsManager.GetString("Maintenance_RunningInfo");
            this.liEngineer.HeadText = StringsManager.GetString("Maintenance_EngineerSettings");

            // Only the controls named in each branch are changed. All others keep the visibility
            // set in InitializeComponent. For example, liAdvancedSettings starts hidden there and
            // is never set visible here, so it stays hidden for every role.
            if (role == CalibrationRole.Engineer)
            {
                this.liScreenTest.Visible = true;
                this.liEngineer.Visible = true;
                this.btnExit.Visible = true;
                this.liFieldbusFirmwareUpdate.Visible = true;
            }
            else if (role == CalibrationRole.Maintenance)
            {
                this.liEngineer.Visible = false; 
                this.btnExit.Visible = false;
                this.liFieldbusFirmwareUpdate.Visible = true;
            }
            else if (role == CalibrationRole.Marketing)
            {
                this.liAdvancedSettings.Visible = false;
                this.liMaintenanceRecord.Visible = false;
                this.liInfo.Visible = false;
                this.liEngineer.Visible = false;
                this.liCaliRecord.Visible = false;
                this.liPMOverRangeRecord.Visible = false;
                this.liScreenTest.Visible = false;
                this.liDiagnosisRecord.Visible = false;
                this.liFieldbusFirmwareUpdate.Visible = false;
                this.liExpire.Visible = true;
            }
            else
            {
                this.liEngineer.Visible = false;
                this.btnExit.Visible = false;
            }
        }

        private void liMaintenanceRecord_Tapped(object sender, EventArgs e)
        {
            // The repair-record form is opened only when the SD card directory exists. Otherwise
            // an OK popup with a hand icon is shown and nothing else happens.
            if (Directory.Exists(FilePath.SDCard))
            {
                using (var repairInfoMgrForm = new RepairInfoMgrForm(this.Role))
                {
                    repairInfoMgrForm.ShowDialog();
                }
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(
                    StringsManager.GetString("SDCardNotExist"),
                    StringsManager.GetString("Services_Maintenance"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        private void liCaliRecord_Tapped(object sender, EventArgs e)
        {
            using (var caliRecordForm = new CalibrationRecordItemsMgrForm(this.Role))
            {
                caliRecordForm.ShowDialog();
            }
        }

        private void liPMOverRangeRecord_Tapped(object sender, EventArgs e)
        {
            using (var pmOverRangeModuleForm = new PMOverRangeModuleForm(this.Role))
            {
                pmOverRangeModuleForm.ShowDialog();
            }
        }

        private void liInfo_Tapped(object sender, EventArgs e)
        {
            using (RunningInfoForm sysInfoForm = new RunningInfoForm())
            {
                sysInfoForm.ShowDialog();
            }
        }

        private void liEngineer_Tapped(object sender, EventArgs e)
        {
            // Repeats the role check made in the constructor, so a tap does nothing unless the
            // role is Engineer, even if the item is visible.
            if (this.Role == CalibrationRole.Engineer)
            {
                using (MoreForm moreForm = new MoreForm())
                {
                    moreForm.ShowDialog();
                }
            }
        }

        private void liAdvancedSettings_Tapped(object sender, EventArgs e)
        {
            using (AdvancedSettingsForm advancedSettingsForm = new AdvancedSettingsForm(this.Role)) 
            {
                advancedSettingsForm.ShowDialog();
            }
        }

        private void btnExit_Tapped(object sender, EventArgs e)
        {
            // Reachable only through btnExit, which the constructor makes visible for the Engineer
            // role alone.
            ApplicationEx.Exit(true);
        }

        private void liScreenTest_Tapped(object sender, EventArgs e)
        {
            // The executable is looked up in the startup folder. If it is missing, the tap does
            // nothing and shows no message.
            string fileName = string.Format("{0}\\Tools.ScreenCheck.exe", Utility.StartupPath);
            if (File.Exists(fileName))
            {
                try
                {
                    System.Diagnostics.Process.Start(fileName, "");
                }
                catch (Exception x)
                {
                    // Only the exception message is logged, at info level. The exception is
                    // swallowed, so the menu stays open.
                    LogHelper.WriteInfo(typeof(MaintenanceForm), x.Message);
                }
            }
        }

        private void liDiagnosisRecord_Tapped(object sender, EventArgs e)
        {
            using (ViewLogForm viewLogForm = new ViewLogForm())
            {
                viewLogForm.ShowDialog();
            }
        }

        private void liFieldbusFirmwareUpdate_Tapped(object sender, EventArgs e)
        {
            using (FieldbusFirmwareUpdateForm f = new FieldbusFirmwareUpdateForm())
            {
                f.ShowDialog();
            }
        }

        private void liExpire_Tapped(object sender, EventArgs e)
        {
            // The try also covers constructing the form, so a failure in its constructor is logged
            // rather than propagated.
            try
            {
                using (var expire = new AuthorizationExpirationSettingForm())
                {
                    expire.ShowDialog();
                }
            }
            catch (Exception x)
            {
                LogHelper.WriteInfo(typeof(MaintenanceForm), x.Message);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose call (disposing
            // true), not during finalization, and only if the designer created it.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liAdvancedSettings = new SOLVIZA.Windows.Forms.ucListItem();
            this.liMaintenanceRecord = new SOLVIZA.Windows.Forms.ucListItem();
            this.liInfo = new SOLVIZA.Windows.Forms.ucListItem();
            this.btnExit = new SOLVIZA.Windows.Forms.ucButton();
            this.liEngineer = new SOLVIZA.Windows.Forms.ucListItem();
            this.liCaliRecord = new SOLVIZA.Windows.Forms.ucListItem();
            this.liPMOverRangeRecord = new SOLVIZA.Windows.Forms.ucListItem();
            this.liScreenTest = new SOLVIZA.Windows.Forms.ucListItem();
            this.liDiagnosisRecord = new SOLVIZA.Windows.Forms.ucListItem();
            this.liFieldbusFirmwareUpdate = new SOLVIZA.Windows.Forms.ucListItem();
            this.liExpire = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.AddOnlyCloseBtn;
            this.titleBar.TabIndex = 0;
            // 
            // liExpire
            // 
            this.liExpire.Size = new System.Drawing.Size(480, 75);
            this.liExpire.Location = new System.Drawing.Point(0, 120);
            this.liExpire.HeadText = StringsManager.GetString("Expire_ExpireSetting");
            this.liExpire.Visible = false;
            this.liExpire.Tapped += new System.EventHandler(this.liExpire_Tapped);
            // 
            // liScreenTest
            // 
            this.liScreenTest.Location = new System.Drawing.Point(0, 570);
            this.liScreenTest.Size = new System.Drawing.Size(480, 75);
            this.liScreenTest.LocalizableHeadTextKeyword = "ScreenTest";
            this.liScreenTest.Visible = false;
            this.liScreenTest.Tapped += new System.EventHandler(this.liScreenTest_Tapped);
            // 
            // liFieldbusFirmwareUpdate
            // 
            this.liFieldbusFirmwareUpdate.Location = new System.Drawing.Point(0, 645);
            this.liFieldbusFirmwareUpdate.Size = new System.Drawing.Size(480, 70);
            this.liFieldbusFirmwareUpdate.LocalizableHeadTextKeyword = "FieldbusFirmwareUpdate";
            this.liFieldbusFirmwareUpdate.Visible = false;
            this.liFieldbusFirmwareUpdate.Tapped += new System.EventHandler(this.liFieldbusFirmwareUpdate_Tapped);
            // 
            // liDiagnosisRecord
            // 
            this.liDiagnosisRecord.Location = new System.Drawing.Point(0, 420);
            this.liDiagnosisRecord.Size = new System.Drawing.Size(480, 75);
            this.liDiagnosisRecord.LocalizableHeadTextKeyword = "ExceptionLog";
            this.liDiagnosisRecord.Visible = true;
            this.liDiagnosisRecord.Tapped += new System.EventHandler(this.liDiagnosisRecord_Tapped);
            // 
            // liAdvancedSettings
            // 
            this.liAdvancedSettings.LocalizableHeadTextKeyword = "";
            this.liAdvancedSettings.Location = new System.Drawing.Point(0, 345);
            this.liAdvancedSettings.Name = "liAdvancedSettings";
            this.liAdvancedSettings.Size = new System.Drawing.Size(480, 75);
            this.liAdvancedSettings.TabIndex = 1;
            this.liAdvancedSettings.Text = "ucListItem1";
            this.liAdvancedSettings.Tapped += new System.EventHandler(this.liAdvancedSettings_Tapped);
            this.liAdvancedSettings.Visible = false;
            // 
            // liMaintenanceRecord
            // 
            this.liMaintenanceRecord.LocalizableHeadTextKeyword = "";
            this.liMaintenanceRecord.Location = new System.Drawing.Point(0, 120);
            this.liMaintenanceRecord.Name = "liMaintenanceRecord";
            this.liMaintenanceRecord.Size = new System.Drawing.Size(480, 75);
            this.liMaintenanceRecord.TabIndex = 2;
            this.liMaintenanceRecord.Text = "ucListItem2";
            this.liMaintenanceRecord.Tapped += new System.EventHandler(this.liMaintenanceRecord_Tapped);
            // 
            // liInfo
            // 
            this.liInfo.LocalizableHeadTextKeyword = "";
            this.liInfo.Location = new System.Drawing.Point(0, 345);
            this.liInfo.Name = "liInfo";
            this.liInfo.Size = new System.Drawing.Size(480, 75);
            this.liInfo.TabIndex = 3;
            this.liInfo.Text = "ucListItem3";
            this.liInfo.Tapped += new System.EventHandler(this.liInfo_Tapped);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(212, 720);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(242, 75);
            this.btnExit.TabIndex = 4;
            this.btnExit.Text = "Exit To WinCE";
            this.btnExit.TextHeight = 50;
            this.btnExit.TransParent = false;
            this.btnExit.Visible = false;
            this.btnExit.Tapped += new System.EventHandler(this.btnExit_Tapped);
            // 
            // liEngineer
            // 
            this.liEngineer.LocalizableHeadTextKeyword = "";
            this.liEngineer.Location = new System.Drawing.Point(0, 495);
            this.liEngineer.Name = "liEngineer";
            this.liEngineer.Size = new System.Drawing.Size(480, 75);
            this.liEngineer.TabIndex = 5;
            this.liEngineer.Text = "ucListItem3";
            this.liEngineer.Tapped += new System.EventHandler(this.liEngineer_Tapped);
            // 
            // liCaliRecord
            // 
            this.liCaliRecord.LocalizableHeadTextKeyword = "";
            this.liCaliRecord.Location = new System.Drawing.Point(0, 195);
            this.liCaliRecord.Name = "liCaliRecord";
            this.liCaliRecord.Size = new System.Drawing.Size(480, 75);
            this.liCaliRecord.TabIndex = 6;
            this.liCaliRecord.Text = "ucListItem2";
            this.liCaliRecord.Tapped += new System.EventHandler(this.liCaliRecord_Tapped);
            // 
            // liPMOverRangeRecord
            // 
            this.liPMOverRangeRecord.LocalizableHeadTextKeyword = "";
            this.liPMOverRangeRecord.Location = new System.Drawing.Point(0, 270);
            this.liPMOverRangeRecord.Name = "liPMOverRangeRecord";
            this.liPMOverRangeRecord.Size = new System.Drawing.Size(480, 75);
            this.liPMOverRangeRecord.TabIndex = 7;
            this.liPMOverRangeRecord.Text = "ucListItem2";
            this.liPMOverRangeRecord.Tapped += new System.EventHandler(this.liPMOverRangeRecord_Tapped);
            // 
            // MaintenanceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liPMOverRangeRecord);
            this.Controls.Add(this.liCaliRecord);
            this.Controls.Add(this.liEngineer);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.liInfo);
            this.Controls.Add(this.liMaintenanceRecord);
            this.Controls.Add(this.liAdvancedSettings);
            this.Controls.Add(this.liScreenTest);
            this.Controls.Add(this.liDiagnosisRecord);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.liFieldbusFirmwareUpdate);
            this.Controls.Add(this.liExpire);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MaintenanceForm";
            this.Text = "MaintenanceForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
