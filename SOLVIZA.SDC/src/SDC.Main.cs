/*
 * Builds a HART home screen with four tiles: online, offline, device description library and
 * communication settings. The online tile does not open a form itself; it raises
 * OpenOnlineFormEvent so the subscribing host opens it. The offline tile opens a modal dialog and
 * forwards both of the host's handlers to it, so that dialog can raise the same open actions. The
 * library and settings tiles open modal dialogs that are disposed when they close.
 * SDCManager.ExitSdcMainFormFlag is set on every activation and is checked before the online
 * action runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using SOLVIZA.Resources;
using SOLVIZA.SDC.UI;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

using XmasCE.IO.Log;
using XmasCE.OS;

using SDCModule;

namespace SOLVIZA.SDC
{
    using SOLVIZA.UI;
    public class SDCMainHomeForm : ucForm
    {
        #region ControlInit----------------------------------------

        protected ucTitleBar titleBar;
        private IContainer components = null;
        private ucPanel pnl;
        private ucButton btnHartOnline;
        private ucButton btnHartOffline;
        private ucButton btnHartDDLibrary;
        private ucButton btnHartConfig;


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
            this.pnl = new SOLVIZA.Windows.Forms.ucPanel();
            this.btnHartOnline = new SOLVIZA.Windows.Forms.ucButton();
            this.btnHartOffline = new SOLVIZA.Windows.Forms.ucButton();
            this.btnHartDDLibrary = new SOLVIZA.Windows.Forms.ucButton();
            this.btnHartConfig = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.StdStyle;
            this.titleBar.TabIndex = 0;
            // 
            // pnl
            // 
            this.pnl.AutoScroll = true;
            this.pnl.Controls.Add(this.btnHartOnline);
            this.pnl.Controls.Add(this.btnHartOffline);
            this.pnl.Controls.Add(this.btnHartDDLibrary);
            this.pnl.Controls.Add(this.btnHartConfig);
            this.pnl.Location = new System.Drawing.Point(0, 130);
            this.pnl.Name = "pnl";
            this.pnl.Size = new System.Drawing.Size(480, 670);
            // 
            // btnHartOnline
            // 
            this.btnHartOnline.LocalizableTextKeyword = "SDC_HART_Online";
            this.btnHartOnline.Location = new System.Drawing.Point(10, 0);
            this.btnHartOnline.Name = "HartOnline";
            this.btnHartOnline.Size = new System.Drawing.Size(225, 150);
            this.btnHartOnline.TabIndex = 0;
            this.btnHartOnline.Text = "Online";
            this.btnHartOnline.TextHeight = 150;
            this.btnHartOnline.TransParent = false;
            this.btnHartOnline.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnHartOnline.Tapped += new System.EventHandler(this.btnHartOnline_Tapped);
            // 
            // btnHartOffline
            // 
            this.btnHartOffline.LocalizableTextKeyword = "SDC_HART_Offline";
            this.btnHartOffline.Location = new System.Drawing.Point(245, 0);
            this.btnHartOffline.Name = "HartOffline";
            this.btnHartOffline.Size = new System.Drawing.Size(225, 150);
            this.btnHartOffline.TabIndex = 1;
            this.btnHartOffline.Text = "Offline";
            this.btnHartOffline.TextHeight = 150;
            this.btnHartOffline.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnHartOffline.TransParent = false;
            this.btnHartOffline.Tapped += new System.EventHandler(this.btnHartOffline_Tapped);
            // 
            // btnHartDDLibrary
            // 
            this.btnHartDDLibrary.LocalizableTextKeyword = "SDC_HART_DDLibrary";
            this.btnHartDDLibrary.Location = new System.Drawing.Point(10, 160);
            this.btnHartDDLibrary.Name = "btnHartDDLibrary";
            this.btnHartDDLibrary.Size = new System.Drawing.Size(225, 150);
            this.btnHartDDLibrary.TabIndex = 2;
            this.btnHartDDLibrary.Text = "DDLibrary";
            this.btnHartDDLibrary.TextHeight = 150;
            this.btnHartDDLibrary.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnHartDDLibrary.TransParent = false;
            this.btnHartDDLibrary.Tapped += new System.EventHandler(this.btnHartDDLibrary_Tapped);
            // 
            // btnHartConfig
            // 
            this.btnHartConfig.LocalizableTextKeyword = "SDC_HART_Config";
            this.btnHartConfig.Location = new System.Drawing.Point(245, 160);
            this.btnHartConfig.Name = "HartConfig";
            this.btnHartConfig.Size = new System.Drawing.Size(225, 150);
            this.btnHartConfig.TabIndex = 3;
            this.btnHartConfig.Text = "HartConfig";
            this.btnHartConfig.TextHeight = 150;
            this.btnHartConfig.BackColor = ThemesManager.Theme.ButtonBackColor;
            this.btnHartConfig.TransParent = false;
            this.btnHartConfig.Tapped += new System.EventHandler(this.btnHartConfig_Tapped);
            // 
            // SDCDeviceDataUploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCDeviceDataUploadForm";
            this.Text = "SDCDeviceDataUploadForm";
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.pnl);
            this.ResumeLayout(false);

        }

        #endregion

        #endregion ControlInit-----------------------------------------
        protected ucSDCBasePageGrid<SDCListItemData> pageList = new ucSDCBasePageGrid<SDCListItemData>();

        /// <summary>
        /// InitializeComponent must run first because it creates titleBar. The designer's StdStyle
        /// is then replaced with EditStyle, and the title is "HART" followed by the localized setup
        /// string.
        /// </summary>
        public SDCMainHomeForm()
        {
            InitializeComponent();
            this.titleBar.Title = "HART" + StringsManager.GetString("SDC_HART_Setup");
            this.titleBar.Style = TitleBarStyle.EditStyle;
            this.titleBar.LeftButton.Image = ImagesManager.General.Home;
            this.titleBar.IsShowHome = false;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Setting the flag each time this form becomes active re-arms the online tile, since
            // btnHartOnline_Tapped only acts when the flag is true.
            SDCManager.ExitSdcMainFormFlag = true;
        }

        #region Events----
        /// <summary>
        /// Backing field for the event. The tap handlers read it directly and hand it to the
        /// offline dialog. The Synchronized accessors lock on this instance while a handler is
        /// added or removed.
        /// </summary>
        private OpenOnlineFormHandler _OpenOnlineFormEvent = null;
        public event OpenOnlineFormHandler OpenOnlineFormEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _OpenOnlineFormEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _OpenOnlineFormEvent -= value; }
        }

        private OpenOfflineFormHandler _OpenOfflineFormEvent = null;
        public event OpenOfflineFormHandler OpenOfflineFormEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _OpenOfflineFormEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _OpenOfflineFormEvent -= value; }
        }

        private void btnHartOnline_Tapped(object sender, EventArgs e)
        {
            if (SDCManager.ExitSdcMainFormFlag == true)
            {
                // The upload menu mode is reset to Unknown before either the online or the offline
                // path starts.
                SDCModule.SDCModule.SDCInstance.UploadVarMenuMode = UploadVarMenuMode.Unknown;
                // The tile panel stays disabled while subscribers run, so repeated taps cannot
                // start a second action. The finally block re-enables it even if a handler throws,
                // and the exception is only logged, not rethrown.
                this.pnl.Enabled = false;
                try
                {
                    OpenHartOnlineForm();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteDebug(this.GetType(), "OpenHartOnlineForm excute err:" + ex.Message);
                }
                finally
                {
                    this.pnl.Enabled = true;
                }
            }
            else
            {
                LogHelper.WriteDebug(this.GetType(), "SdcMainForm is runing-----");
            }
        }

        private void btnHartOffline_Tapped(object sender, EventArgs e)
        {
            SDCModule.SDCModule.SDCInstance.UploadVarMenuMode = UploadVarMenuMode.Unknown;
            using (HartOfflineForm offlineform = new HartOfflineForm())
            {
                if (_OpenOfflineFormEvent != null)
                {
                    // The host's handlers are forwarded only when an offline handler exists.
                    // Removing before adding keeps each handler from being attached to the dialog
                    // twice.
                    offlineform.OpenOnlineFormEvent -= _OpenOnlineFormEvent;
                    offlineform.OpenOnlineFormEvent += _OpenOnlineFormEvent;
                    offlineform.OpenOfflineFormEvent -= _OpenOfflineFormEvent;
                    offlineform.OpenOfflineFormEvent += _OpenOfflineFormEvent;
                }
                else
                    LogHelper.WriteDebug(this.GetType(), "OpenOfflineFormEvent is null");
                // ShowDialog blocks until the dialog closes, and the using block then disposes it.
                offlineform.ShowDialog();
            }
        }

        private void btnHartDDLibrary_Tapped(object sender, EventArgs e)
        {
            using (CreateUploadVarFileInfoForm createUploadVarFileInfoForm = new CreateUploadVarFileInfoForm())
            {
                createUploadVarFileInfoForm.SetTitle(StringsManager.GetString("SDC_HART_DDLibrary"));
                // Before the library dialog is shown, its DD tap is disabled and its library menu
                // is made visible.
                createUploadVarFileInfoForm.SetDDTappedEnable(false);
                createUploadVarFileInfoForm.SetDDLibraryMenuVisible(true);
                createUploadVarFileInfoForm.ShowDialog();
            }
        }

        private void btnHartConfig_Tapped(object sender, EventArgs e)
        {
            using (HartCommunicationSettingForm hcsform = new HartCommunicationSettingForm())
            {
                hcsform.ShowDialog();
            }
        }

        /// <summary>
        /// 打开Hart在线
        /// </summary>
        private void OpenHartOnlineForm()
        {
            // With no subscriber, the tap does nothing and nothing is logged here.
            if (_OpenOnlineFormEvent != null)
                _OpenOnlineFormEvent();
        }
        /// <summary>
        /// 打开Hart离线
        /// </summary>
        /// <param name="deviceID">设备唯一标识</param>
        private void OpenHartOfflineForm(DeviceIdentity deviceID)
        {
            // Passes the device identity unchanged to every subscriber, or does nothing when there
            // are none.
            if (_OpenOfflineFormEvent != null)
                _OpenOfflineFormEvent(deviceID);
        }
        #endregion
    }

    #region Delegates

    public delegate bool OnCommunicationTestHandler();
    /// <summary>
    /// Receives the identity of the device whose offline form is to be opened.
    /// </summary>
    public delegate void OpenOfflineFormHandler(DeviceIdentity deviceID);
    public delegate void OpenOnlineFormHandler();
    #endregion

}
