/*
 * Presents the calibration choices for one pressure channel as three tappable rows and carries out
 * the one chosen. The constructor labels the first row by pressure type and the restore row by
 * role. It then subscribes to the module's status changes, so an offline warning can appear while
 * the form is open; OnClosed removes that subscription. Every tap handler acts only while the
 * module reports IsOnline. It either opens a child calibration dialog or sends a command and
 * reports success or failure in a message popup.
 */
using System;
using System.Text;
using SOLVIZA.UI.Components;
using System.Windows.Forms;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;
using XmasCE.OS;
using XmasCE.IO.Log;
namespace SOLVIZA.UI.Setup.Calibration
{
    public class CaliSelectForm : ucForm
    {
        /// <summary>
        /// Write-only and forwarded straight to the title bar; the title bar's text is later copied
        /// to the child calibration dialogs as their title.
        /// </summary>
        public string Title
        {
            set
            {
                titleBar.Title = value;
            }
        }
        /// <summary>
        /// Passed to MultiCaliForm and to the restore command, and it picks the restore row's
        /// label: Manufacturer shows the restore text, any other role the clear text.
        /// </summary>
        private CalibrationRole Role
        {
            get;
            set;
        }
        private PressureChannel Channel;
        /// <summary>
        /// The same object as Channel, cast to PressureModule; it is used for the online checks,
        /// the status event and the child dialogs.
        /// </summary>
        private PressureModule PM;
        public CaliSelectForm(CalibrationRole role, PressureChannel channel)
        {
            this.InitializeComponent();
            this.Channel = channel;
            this.Role = role;
            base.SuspendLayout();
            this.titleBar.Style = TitleBarStyle.Line2;
            // The first row's meaning depends on pressure type: a GaugeBaro channel gets
            // single-point calibration and every other type gets cancel-zero. liC1_Tapped branches
            // on the same test.
            if (channel.InnerRange.PType == PressureType.GaugeBaro)
            {
                this.liC1.HeadText = StringsManager.GetString("Calibration_SinglePoint");
            }
            else
            {
                this.liC1.HeadText = StringsManager.GetString("Calibration_CancelZero");
            }
            this.liC2.HeadText = StringsManager.GetString("Calibration_MultiplePoints");
            this.liRestore.HeadText = ((role == CalibrationRole.Manufacturer) ? StringsManager.GetString("Calibration_Restore") : StringsManager.GetString("Calibration_Clear"));
            this.PM = (PressureModule)Channel;
            if (this.PM != null)
            {
                // Subscribed here and removed in OnClosed with an equal delegate, so the module
                // stops calling into the form once it is closed.
                this.PM.OnModuleStatusChanged += new OnModuleStatusChangedEventHandler(this.module_OnModuleStatusChanged);
            }
            base.ResumeLayout(false);
        }
        protected override void OnClosed(EventArgs e)
        {
            if (this.PM != null)
            {
                // A new delegate over the same instance method compares equal to the one added in
                // the constructor, so this removes that subscription.
                this.PM.OnModuleStatusChanged -= new OnModuleStatusChangedEventHandler(this.module_OnModuleStatusChanged);
            }
            base.OnClosed(e);
        }
        private void module_OnModuleStatusChanged(IModule sender, ModuleStatus status)
        {
                // The check and the popup are marshalled onto the form's thread through
                // UIThreadSafe before any control is touched.
                XmasCE.OS.UIHelper.UIThreadSafe(this, delegate
                {
                  // Warns only when the module is no longer online and the new status is Offline
                  // or UnDefineNotConnect; every other status change is ignored.
                  if (!this.PM.IsOnline && (status == ModuleStatus.Offline || status == ModuleStatus.UnDefineNotConnect))
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Ext_Offline"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                });
        }
        /// <summary>
        /// For GaugeBaro this opens SingleCaliForm. Otherwise it asks for confirmation, calls
        /// CancelZero on the channel and reports the Boolean result, playing the error sound on
        /// failure. Nothing happens while the module is offline.
        /// </summary>
        private void liC1_Tapped(object sender, EventArgs e)
        {
            if (this.PM.IsOnline)
            {
                if (this.Channel.InnerRange.PType == PressureType.GaugeBaro)
                {
                    if (this.PM != null)
                    {
                        // The child dialog runs modally and is disposed explicitly once ShowDialog
                        // returns.
                        SingleCaliForm singCaForm = new SingleCaliForm(this.PM);
                        singCaForm.Title = this.titleBar.Title;
                        singCaForm.ShowDialog();
                        singCaForm.Dispose();
                    }
                }
                else
                {
                    if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskCancelZero"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        if (!Channel.CancelZero())
                        {
                            Sound.Error();
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_CancelZeroFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_CancelZeroSuccessed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens MultiCaliForm modally with the current role. An exception while creating or
        /// showing it is written to the log rather than leaving the tap handler.
        /// </summary>
        private void liC2_Tapped(object sender, EventArgs e)
        {
            if (this.PM != null)
            {

                if (this.PM.IsOnline)
                {
                    try
                    {
                        MultiCaliForm multiForm = new MultiCaliForm(this.Role, this.PM);
                        multiForm.Title = this.titleBar.Title;
                        multiForm.ShowDialog();
                        multiForm.Dispose();
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteInfo(typeof(int), "font:" + ex.Message + ex.StackTrace);
                    }
                }
            }
        }
        /// <summary>
        /// After confirmation, sends Restore with the module's model, software version and role. A
        /// false result plays the error sound and shows a warning. On success the zero is also
        /// cancelled after the success message.
        /// </summary>
        private void liRestore_Tapped(object sender, EventArgs e)
        {
            if (this.PM.IsOnline)
            {
                if (DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_AskToResotre"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                {
                    PressureModule pm = (PressureModule)Channel;
                    if (pm != null && !pm.PMCommands.Restore(pm.Model, pm.SWVersion, this.Role))
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_Msg_RestoreSucceed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        pm.CancelZero();
                    }
                }
            }
        }
        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Stacks the three rows at y 120, 195 and 270, each 75 high and 480 wide, below the title
        /// bar; the constructor replaces their head texts.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.liC1 = new SOLVIZA.Windows.Forms.ucListItem();
            this.liRestore = new SOLVIZA.Windows.Forms.ucListItem();
            this.liC2 = new SOLVIZA.Windows.Forms.ucListItem();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Centered;
            this.titleBar.TabIndex = 0;
            // 
            // liC1
            // 
            this.liC1.LocalizableHeadTextKeyword = "";
            this.liC1.Location = new System.Drawing.Point(0, 120);
            this.liC1.Name = "liC1";
            this.liC1.Size = new System.Drawing.Size(480, 75);
            this.liC1.TabIndex = 1;
            this.liC1.Text = "ucListItem1";
            this.liC1.Tapped += new System.EventHandler(this.liC1_Tapped);
            // 
            // liRestore
            // 
            this.liRestore.LocalizableHeadTextKeyword = "";
            this.liRestore.Location = new System.Drawing.Point(0, 270);
            this.liRestore.Name = "liRestore";
            this.liRestore.Size = new System.Drawing.Size(480, 75);
            this.liRestore.TabIndex = 2;
            this.liRestore.Text = "ucListItem1";
            this.liRestore.Tapped += new System.EventHandler(this.liRestore_Tapped);
            // 
            // liC2
            // 
            this.liC2.LocalizableHeadTextKeyword = "";
            this.liC2.Location = new System.Drawing.Point(0, 195);
            this.liC2.Name = "liC2";
            this.liC2.Size = new System.Drawing.Size(480, 75);
            this.liC2.TabIndex = 3;
            this.liC2.Text = "ucListItem1";
            this.liC2.Tapped += new System.EventHandler(this.liC2_Tapped);
            // 
            // CaliSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.liC2);
            this.Controls.Add(this.liRestore);
            this.Controls.Add(this.liC1);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CaliSelectForm";
            this.Text = "CaliSelectForm";
            this.ResumeLayout(false);

        }

        private ucListItem liC1;
        private ucListItem liRestore;
        private ucListItem liC2;
    }
}
