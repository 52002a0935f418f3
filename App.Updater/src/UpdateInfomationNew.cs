/*
 * Displays a version table for the app and its modules in one of two layouts, and reports the
 * choice through DialogResult. Each constructor first runs InitializeComponent, which creates the
 * title bar, and then builds a three-column ucTable under it. The constructor counts the rows it
 * will add so that 520 px can be split evenly between them, and only then adds the rows. The
 * pre-update layout reads only a ServiceVersionInfo and compares installed versions with package
 * versions. The post-update layout reads the VersionInfo held by an UpdateInfo and turns each
 * component's UpdateResultInfo into a short mark through GetResult.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace App.Updater
{
    /// <summary>
    /// Two layouts. Before an update it shows installed versus package versions; after an update it
    /// shows the flashed version with a result.
    /// </summary>
    public class UpdateInfomationNew : ucForm
    {
        /// <summary>
        /// Created in InitializeComponent and restyled by each constructor afterwards, so
        /// InitializeComponent must run before any constructor touches its buttons.
        /// </summary>
        ucTitleBar titleBar;
        /// <summary>
        /// In the code here, components is never assigned, so the null check skips that branch and
        /// only base.Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets up only the shared frame: a 480x800 client area with DPI scaling against 96 dpi,
        /// and the title bar across the top. The table is left to the constructors because its
        /// third column differs between the two views.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.SuspendLayout();
            this.titleBar.Location = new Point(0, 0);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new Size(480, 70);
            this.titleBar.TabIndex = 0;
            this.titleBar.Title = "";
            this.AutoScaleDimensions = new SizeF(96.0f, 96.0f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(480, 800);
            this.ControlBox = false;
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "UpdateInfomationNew";
            this.Text = " ";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Stays null because nothing here assigns it, which is why Dispose checks for null first.
        /// </summary>
        IContainer components = null;
        /// <summary>
        /// Assigned by whichever constructor runs; no other method here reads it.
        /// </summary>
        private ucTable table = null;
        /// <summary>
        /// Pre-update view: the left button closes with Cancel and the right button closes with OK.
        /// </summary>
        public UpdateInfomationNew(ServiceVersionInfo serviceInfo)
        {
            // Must come first because the lines that follow dereference titleBar, which
            // InitializeComponent creates.
            this.InitializeComponent();
            // Layout stays suspended while the title and every table row are added, until the
            // ResumeLayout call that ends the constructor.
            this.SuspendLayout();
            this.titleBar.Title = StrResources.GetString("AppUpdate_UpdateInformation");
            this.titleBar.Style = TitleBarStyle.AppUpdater;
            this.titleBar.LeftButton.Tapped += new EventHandler(btnBack_Tapped);
            this.titleBar.RightButton.Tapped += new EventHandler(btnOK_Tapped);
            // Placed below the 70 px title bar. The three columns, 120 + 180 + 180, fill the 480
            // px width.
            table = new ucTable();
            table.Location = new Point(0, 70);
            table.Size = new Size(480, 700);
            // Setting Parent attaches the table to the form's controls; this form never calls
            // Controls.Add for it.
            table.Parent=this;
            // The 60 px header and the row heights below, which sum to at most 520 px, fit inside
            // the 700 px table, which itself sits below the 70 px bar within the 800 px client
            // area.
            table.ColumnHeadHeight = 60;
            table.ColumnHeadAlwaysVisible = false;
            table.AddColumn("", 120);
            table.AddColumn(string.Format("{0}", StrResources.GetString("UpateVersion_Instrument")), 180);
            table.AddColumn(string.Format("{0}", StrResources.GetString("Upate_Pacakge")), 180);

            // Starts at 1 for the app row, which is always added, so the division below never
            // divides by zero.
            int count = 1;
            // Each check here is meant to match one AddRow condition below, so that rowHeight
            // reflects the number of rows added.
            if (serviceInfo.IsEMInfoShow)
                count++;
            if (serviceInfo.IsESInfoShow)
                count++;
            if (serviceInfo.IsTMSInfoShow)
                count++;
            if (serviceInfo.IsACMInfoShow)
                count++;
            // CCA and COA together add one to count, and so do CCB and COB below.
            if (serviceInfo.IsExtCCAModuleUpdate || serviceInfo.IsExtCOAModuleUpdate)
                count++;
            if (serviceInfo.IsExtCCBModuleUpdate || serviceInfo.IsExtCOBModuleUpdate)
                count++;
            if (serviceInfo.IsCDPAModuleUpdate)
                count++;
            if (serviceInfo.IsCDPBModuleUpdate)
                count++;

            // Integer division drops the remainder. For example, count 3 gives 173 px rows, 519 px
            // in total.
            int rowHeight = 520 / count;
            // The package column shows N/A when no app update is offered.
            table.AddRow(rowHeight, StrResources.GetString("AppUpdate_App"),ServiceVersionInfo.LocalAppVersion, serviceInfo.IsAppUpdate ?serviceInfo.AppVersion:"N/A");
            // In this view the CDP rows come straight after the app row. In the post-update view
            // they follow the ACM row, so the two views list rows in different orders.
            if (serviceInfo.IsCDPAModuleUpdate)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_CDPModuleA"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalCDPAModuleVersion) ? "N/A" : ServiceVersionInfo.LocalCDPAModuleVersion, 
                    serviceInfo.IsCDPAModuleUpdate ? serviceInfo.CDPAModuleFWVersion:"N/A");
            }
            if (serviceInfo.IsCDPBModuleUpdate)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_CDPModuleB"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalCDPBModuleVersion) ? "N/A" : ServiceVersionInfo.LocalCDPBModuleVersion,
                    serviceInfo.IsCDPBModuleUpdate ? serviceInfo.CDPBModuleFWVersion :"N/A");
            }
            // A module can be listed with an N/A package when it is shown but has no update.
            if (serviceInfo.IsEMInfoShow)
            {
                // An empty or null installed version is shown as N/A. The package column depends
                // on IsEMModuleUpdate, not on IsEMInfoShow.
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_Electricity_Measure"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalEMModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalEMModuleFWVersion, 
                    serviceInfo.IsEMModuleUpdate ? serviceInfo.EMModuleFWVersion : "N/A");
            }
            if (serviceInfo.IsESInfoShow)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_Electricity_Source"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalESModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalESModuleFWVersion,
                    serviceInfo.IsESModuleUpdate ? serviceInfo.ESModuleFWVersion : "N/A");
            }

            if (serviceInfo.IsTMSInfoShow)
            {
                // Follows the same pattern as the EM and ES rows: installed version or N/A, then
                // package version or N/A.
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_TMSModule"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalTMSModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalTMSModuleFWVersion,
                    serviceInfo.IsTMSModuleUpdate ? serviceInfo.TMSModuleFWVersion : "N/A");
            }
            if (serviceInfo.IsACMInfoShow)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ACMModule"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalACMModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalACMModuleFWVersion, 
                    serviceInfo.IsACMModuleUpdate ? serviceInfo.ACMModuleFWVersion : "N/A");
            }
            
  
            // Rows are added in the order CCA, CCB, COA, COB, so the two CC rows come before the
            // two CO rows.
            if (serviceInfo.IsExtCCAModuleUpdate)
            {
                // A and B share one label, so only their row order tells them apart.
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCCModule"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCCAModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCCAModuleFWVersion, 
                    serviceInfo.IsExtCCAModuleUpdate ? serviceInfo.ExtCCAModuleFWVersion : "N/A");
            }
            if (serviceInfo.IsExtCCBModuleUpdate)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCCModule"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCCBModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCCBModuleFWVersion ,
                    serviceInfo.IsExtCCBModuleUpdate ? serviceInfo.ExtCCBModuleFWVersion : "N/A");
            }
            if (serviceInfo.IsExtCOAModuleUpdate)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCOModule"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCOAModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCOAModuleFWVersion, 
                    serviceInfo.IsExtCOAModuleUpdate ? serviceInfo.ExtCOAModuleFWVersion : "N/A");
            }
            if (serviceInfo.IsExtCOBModuleUpdate)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCOModule"),
                    string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCOBModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCOBModuleFWVersion, 
                    serviceInfo.IsExtCOBModuleUpdate ? serviceInfo.ExtCOBModuleFWVersion : "N/A");
            }
            
            // Passing false applies the pending changes without forcing an immediate layout pass.
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Wired to the right title bar button in the pre-update view only.
        /// </summary>
        private void btnOK_Tapped(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Serves as the back button before an update and as the only visible button after one, so
        /// in both cases it reports Cancel.
        /// </summary>
        private void btnBack_Tapped(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Post-update view. Only the right button is visible, and it closes the form with
        /// DialogResult.Cancel.
        /// </summary>
        public UpdateInfomationNew(UpdateInfo updateInfo)
        {
            this.InitializeComponent();
            this.SuspendLayout();
            // The versions and update flags come from the VersionInfo held by updateInfo. A null
            // VersionInfo would throw on the first flag check below.
            ServiceVersionInfo serviceInfo = updateInfo.VersionInfo;
            this.titleBar.Title = StrResources.GetString("AppUpdate_UpdateInformation");
            // Uses the Close style with an OK image on the right button and hides the left button,
            // so this view offers a single tap.
            this.titleBar.Style = TitleBarStyle.Close;
            this.titleBar.LeftButton.Visible = false;
            this.titleBar.RightButton.Image = ImagesManager.General.Ok;
            this.titleBar.RightButton.Tapped += new EventHandler(btnBack_Tapped);

            table = new ucTable();
            table.Location = new Point(0, 70);
            table.Size = new Size(480, 700);
            table.Parent = this;
            table.ColumnHeadHeight = 60;
            table.ColumnHeadAlwaysVisible = false;
            table.AddColumn("", 120);
            table.AddColumn(string.Format("{0}", StrResources.GetString("UpateVersion_Instrument")), 180);
            // The third column holds the outcome from GetResult rather than a package version.
            table.AddColumn(string.Format("{0}", StrResources.GetString("Upate_Result")), 180);

            int count = 1;
            if (serviceInfo.IsEMInfoShow)
                count++;
            if (serviceInfo.IsESInfoShow)
                count++;
            if (serviceInfo.IsTMSInfoShow)
                count++;
            if (serviceInfo.IsACMInfoShow)
                count++;
            // Ext rows here depend on a firmware file name having been set, not on the update
            // flags.
            if (!string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCCAMoule) || !string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCOAMoule))
                count++;
            if (!string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCCBMoule) || !string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCOBMoule))
                count++;
            if (serviceInfo.IsCDPAModuleUpdate)
                count++;
            if (serviceInfo.IsCDPBModuleUpdate)
                count++;

            // With no optional rows count stays 1, giving one 520 px row; with four rows each is
            // 130 px.
            int rowHeight = 520 / count;
            // Shows the new app version if an update was offered, otherwise the local one.
            table.AddRow(rowHeight, StrResources.GetString("AppUpdate_App"),
                serviceInfo.IsAppUpdate ? serviceInfo.AppVersion : ServiceVersionInfo.LocalAppVersion,
                GetResult(updateInfo.AppUpdateResult));
     
            // The version column shows the flashed version when an EM update was flagged;
            // otherwise it shows the installed version, or N/A if that is empty.
            if (serviceInfo.IsEMInfoShow)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_Electricity_Measure"),
                    serviceInfo.IsEMModuleUpdate ? serviceInfo.EMModuleFWVersion
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalEMModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalEMModuleFWVersion),
                    GetResult(updateInfo.EMModuleResult));
            }
            if (serviceInfo.IsESInfoShow)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_Electricity_Source"),
                    serviceInfo.IsESModuleUpdate ? serviceInfo.ESModuleFWVersion
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalESModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalESModuleFWVersion),
                    GetResult(updateInfo.ESModuleResult));
            }

            // The same fallback applies: the new version if flagged, else the local version, else
            // N/A. The result cell comes from the TMS result.
            if (serviceInfo.IsTMSInfoShow)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_TMSModule"),
                    serviceInfo.IsTMSModuleUpdate ? serviceInfo.TMSModuleFWVersion
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalTMSModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalTMSModuleFWVersion),
                    GetResult(updateInfo.TMSModuleResult));
            }
            if (serviceInfo.IsACMInfoShow)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ACMModule"),
                    serviceInfo.IsACMModuleUpdate ? serviceInfo.ACMModuleFWVersion
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalACMModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalACMModuleFWVersion),
                    GetResult(updateInfo.ACMModuleResult));
            }
            // The check repeats IsCDPAModuleUpdate, so within this block the version cell takes
            // the CDPAModuleFWVersion branch.
            if (serviceInfo.IsCDPAModuleUpdate)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_CDPModuleA"),
                    serviceInfo.IsCDPAModuleUpdate ? string.Format("{0}", serviceInfo.CDPAModuleFWVersion)
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalCDPAModuleVersion) ? "N/A" : ServiceVersionInfo.LocalCDPAModuleVersion),
                    GetResult(updateInfo.CDPAModuleUpdateResult));
            }
            if (serviceInfo.IsCDPBModuleUpdate)
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_CDPModuleB"),
                    serviceInfo.IsCDPBModuleUpdate ? string.Format("{0}", serviceInfo.CDPBModuleFWVersion)
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalCDPBModuleVersion) ? "N/A" : ServiceVersionInfo.LocalCDPBModuleVersion),
                    GetResult(updateInfo.CDPBModuleUpdateResult));
            }
            // Falls back to the local version when the flag is off, and to N/A if that is empty
            // too.
            if (!string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCCAMoule))
            {
                // The row appears whenever a CCA firmware file name is set, even when
                // IsExtCCAModuleUpdate is false. In that case the version cell falls back to the
                // local version.
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCCModule"),
                    serviceInfo.IsExtCCAModuleUpdate ? string.Format("{0}", serviceInfo.ExtCCAModuleFWVersion)
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCCAModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCCAModuleFWVersion), 
                    GetResult(updateInfo.ExtCCAModuleResult));
            }
            if (!string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCCBMoule))
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCCModule"),
                    serviceInfo.IsExtCCBModuleUpdate ? string.Format("{0}", serviceInfo.ExtCCBModuleFWVersion)
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCCBModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCCBModuleFWVersion), 
                    GetResult(updateInfo.ExtCCBModuleResult));
            }
            if (!string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCOAMoule))
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCOModule"),
                    serviceInfo.IsExtCOAModuleUpdate ? string.Format("{0}", serviceInfo.ExtCOAModuleFWVersion)
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCOAModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCOAModuleFWVersion), 
                    GetResult(updateInfo.ExtCOAModuleResult));
            }
            if (!string.IsNullOrEmpty(updateInfo.FullFileNameFirmwareExtCOBMoule))
            {
                table.AddRow(rowHeight, StrResources.GetString("AppUpdate_ExtCOModule"),
                    serviceInfo.IsExtCOBModuleUpdate ? string.Format("{0}", serviceInfo.ExtCOBModuleFWVersion)
                    : (string.IsNullOrEmpty(ServiceVersionInfo.LocalExtCOBModuleFWVersion) ? "N/A" : ServiceVersionInfo.LocalExtCOBModuleFWVersion), 
                    GetResult(updateInfo.ExtCOBModuleResult));
            }

            this.ResumeLayout(false);
        }
        /// <summary>
        /// Success gives "√" and Fail gives "×"; any other code gives "N/A". The result must not be
        /// null, and on Fail its Message must not be null, or a NullReferenceException is thrown.
        /// </summary>
        private string GetResult(UpdateResultInfo result)
        {
            // Starts as N/A so that any code other than Success or Fail keeps that text.
            string strResult = "N/A";
            if (result.Code == UpdateResult.Success)
                strResult = "√";
            else if (result.Code == UpdateResult.Fail)
            {
                // A plain cross is shown on failure, unless the error code replaces it just below.
                strResult = "×";
                // A nonzero code replaces the cross, for example "ERROR5". A code of 0 keeps "×".
                if (result.Message.ErrorCode != 0)
                    strResult = string.Format("ERROR{0}", result.Message.ErrorCode);

            }
            // The returned text fills the third cell of the row as given, for example "√", "×",
            // "ERROR5" or "N/A".
            return strResult;
        }

    }
}
