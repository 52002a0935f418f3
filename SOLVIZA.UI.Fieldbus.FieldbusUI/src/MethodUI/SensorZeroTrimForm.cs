/*
 * Runs a zero trim of the sensor of one Fieldbus device, selected by the address and function
 * number in the calibration item. The constructor builds the layout, subscribes to the
 * device-offline and module-offline events, and calls InitialForm. InitialForm checks that the
 * device is Ready, loads the display items over IPC, builds the channel control and runs the
 * before-trim step; only then are the channel and the send button shown. The send button runs the
 * trim itself, and closing the form runs the after-trim step when the channel shows a reading.
 * CalInfo, fieldbusType, OnlineDevice and FFStandardChannel are shared by all of these steps.
 */
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using PopupForms = SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.UI.Fieldbus.FieldbusUI.SubUI;
using SOLVIZA.Core;
using XmasCE.Application.Core;
using XmasCE.OS;
using XmasCE.IO.Log;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    public class SensorZeroTrimForm : ucForm
    {
        /// <summary>
        /// Passed unchanged into every T_CaliServiceReq and into the channel control.
        /// </summary>
        private FieldbusType fieldbusType;
        /// <summary>
        /// Supplies currAddress and FuncNum for every request, and its ToString result forms the
        /// resource key for the title.
        /// </summary>
        private T_CalibrationItem CalInfo;
        /// <summary>
        /// Null until InitialForm builds it; a lblValue text that is empty or "---" counts as no
        /// reading and blocks both sending and the after-trim step.
        /// </summary>
        private ucSensorTrimDUTChannelControl FFStandardChannel;
        /// <summary>
        /// Assigned by InitialForm from the service's online-device dictionary and read by
        /// conformUnit.
        /// </summary>
        private FieldbusDevice OnlineDevice;
        private MainMenu mainMenu1;
        private ucTitleBar titleBar;
        private ucLabel lblHint;
        private ucButton btnSend;

        /// <summary>
        /// Identifies the splash popup so it can be closed later; this ID is static and shared by
        /// all instances, while the init-popup ID below is unique to each form.
        /// </summary>
        private static Guid _WritingPopupID = Guid.NewGuid();
        private Guid _FieldbusSensorInitPopupID = Guid.NewGuid();

        #region Units
        /// <summary>
        /// Gives null when the device is not Ready or is single-channel pressure, °C for
        /// temperature devices and kPa for the rest. OnlineDevice must already be assigned;
        /// InitialForm does this before it builds the channel control with this unit.
        /// </summary>
        public Unit conformUnit
        {
            get
            {
                if (OnlineDevice.deviceStatus != DeviceStatus.Ready)
                    return null;

                if (OnlineDevice.deviceType == DeviceCategory.SingleChannelPressure)
                    return null;
                else if (OnlineDevice.deviceType == DeviceCategory.Temperature)
                    return TemperatureUnit.C;
                else
                    return PressureUnit.kPa;
            }
        }
        #endregion
        // Protected members
        private System.ComponentModel.IContainer components = null;

        #region Constructors

        public SensorZeroTrimForm(FieldbusType fieldbusType, T_CalibrationItem item)
        {
            InitializeComponent();

            this.CalInfo = item;
            this.fieldbusType = fieldbusType;

            titleBar.Title = StringsManager.GetString("Fieldbus_Label_" + CalInfo.ToString());
            btnSend.Tapped += new EventHandler(btnSend_Tapped);
            // Removing the handlers before adding them keeps each one attached at most once from
            // this instance; removing a handler that is not attached does nothing.
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent += new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);

            // Runs last because it needs CalInfo, fieldbusType and the controls created above.
            InitialForm();
        }

        private void OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            // The first delegate does the UI work; the second delegate, also passed to
            // UIHelper.UIThread, only detaches this handler.
            UIHelper.UIThread(this, delegate()
            {
                // Closes the initialization splash in case the device drops while InitialForm is
                // still working.
                PopupForms.GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                LogHelper.WriteInfo(typeof(SensorZeroTrimForm), "OnNotifyFieldbusDeviceOffline() Excute-----");
                Sound.Error();
                // The device type fills the placeholder of the localized format string.
                string msg = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), (object)deviceType);
                PopupForms.GlobalPopupManager.ShowMessagePopup(msg, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
            },
               delegate()
               {
                   FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
               }
               );
        }

        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                UIHelper.UIThread(this, delegate()
                {
                    LogHelper.WriteInfo(typeof(SensorZeroTrimForm), "OnNotifyFieldbusModuleOffline() Excute-----");
                    // On module loss the connected-device list and the channel's worker list are
                    // cleared. Setting DialogResult to Abort then ends the modal form, which runs
                    // OnClosing.
                    FieldbusService.Entity.ClearConnectedDevices();
                    if (FFStandardChannel != null)
                    {
                        FFStandardChannel.ucSensorTrimDUTChannelControl_WorkerClearList();
                    }
                    SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);

                    DialogResult = DialogResult.Abort;
                },
                  delegate()
                  {
                      FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                  }
                  );
            }
            catch (Exception)
            {
                // If dispatching fails, the handler is detached here, so later module-offline
                // notices no longer reach this form.
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                Sound.Error();
                LogHelper.WriteDebug(typeof(SensorZeroTrimForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }
        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs before the handlers are detached; its DialogResult is ignored on this path.
            ExitFormProc();
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            base.OnClosing(e);
        }

        private DialogResult ExitFormProc()
        {
            // With no reading on screen there is nothing to finish, so the after-trim step is
            // skipped and Cancel is returned.
            if (FFStandardChannel == null || string.IsNullOrEmpty(FFStandardChannel.lblValue.Text) || FFStandardChannel.lblValue.Text == "---")
            {
                return DialogResult.Cancel;
            }

            // The after-trim request is sent only while the module is online and
            // NotifyFieldbusDeviceOfflineTip returns false. OK is returned whether or not it ran
            // or succeeded, and failures appear only as popups.
            if (FieldbusService.Entity.FieldbusModuleIsOnline && !MainMenuForm.NotifyFieldbusDeviceOfflineTip())
            {
                T_CaliServiceReq request = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
                T_CaliServiceRes response = new T_CaliServiceRes();
                try
                {
                    FieldbusIpcMethod.AfterSensorTrim(ref request, ref response);
                    if (response.rc != 0)
                    {
                        Sound.Error();
                        // The response detail is used as a resource key to look up the message
                        // text.
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(response.GetDetail()), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            return DialogResult.OK;
        }

        private void titleBarLeftButton_Tapped(object sender, System.EventArgs e)
        {
            // Handler for the back button; the form closes with whatever ExitFormProc returns.
            this.DialogResult = ExitFormProc();
        }

        /// <summary>
        /// Each guard returns early and leaves btnSend hidden, so the trim cannot be sent unless
        /// every step succeeds.
        /// </summary>
        private void InitialForm()
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                return;

            if (MainMenuForm.NotifyFieldbusDeviceOfflineTip())
                return;

            // The dictionary lookup comes before the try block, so an exception from the lookup is
            // not handled in this method.
            OnlineDevice = FieldbusService.Entity.dictOnlineDevice[CalInfo.currAddress];
            if (OnlineDevice.deviceStatus != DeviceStatus.Ready)
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_DeviceOffline"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Every exit after this point, including the catch, closes this splash again.
            PopupForms.GlobalPopupManager.ShowSplashingPopup(_FieldbusSensorInitPopupID, StringsManager.GetString("HART_Initial_Sensor_Trim_Proceed"), FieldbusService.ShowMessagePopupTitle);
            try
            {

            T_CaliServiceReq request = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
            T_CalDisplayItem response = new T_CalDisplayItem();
            // A nonzero return code ends initialization without a message.
            if (FieldbusIpcMethod.GetCalDisplayItems(ref request, ref response) != 0)
            {
                PopupForms.GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                return;
            }

            FFStandardChannel = new ucSensorTrimDUTChannelControl(fieldbusType, conformUnit);

            bool bInit = true;
            // Fills the channel control from the display items that were just read; false means
            // loading failed.
            bInit = FFStandardChannel.InitializeControl(response);

            if (bInit == false)
            {
                Sound.Error();
                PopupForms.GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                PopupForms.GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("FF Standard Component Loading Failed"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            LogHelper.WriteInfo(typeof(SensorZeroTrimForm), "FFStandardChannel.InitializeControl OK-----");

            // The device must accept the before-trim request before the channel and the send
            // button appear.
            if (BeforeSensorTrim() == false)
            {
                PopupForms.GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                return;
            }

            SetChannelStyle();

            PopupForms.GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
            }
            catch (Exception ex)
            {
                PopupForms.GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }

        /// <summary>
        /// Returns false and shows the trimmed detail text when the response code is nonzero;
        /// exceptions from the IPC call are passed on to InitialForm's catch.
        /// </summary>
        private bool BeforeSensorTrim()
        {
            bool bSucess = true;
            T_CaliServiceReq request = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
            T_CaliServiceRes response = new T_CaliServiceRes();
            FieldbusIpcMethod.BeforeSensorTrim(ref request, ref response);

            if (response.rc != 0)
            {
                bSucess = false;
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(response.GetDetail().Trim()), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return bSucess;
        }

        private void SetChannelStyle()
        {
            this.SuspendLayout();

            // Removing first means a repeat call does not add the control twice. It is placed at
            // y=120, between the title bar at y=50 and the hint label at y=400.
            this.Controls.Remove(FFStandardChannel);
            if (FFStandardChannel == null)
            {
                return;
            }

            FFStandardChannel.Location = new Point(0, 120);
            this.Controls.Add(FFStandardChannel);

            // The send button stays hidden from InitializeComponent until this point.
            btnSend.Visible = true;
            // Resume drawing with the panel added to the form.
            this.ResumeLayout();
        }

        /// <summary>
        /// Uses the same online guards as InitialForm and also requires a reading on the channel,
        /// so it does nothing before initialization has succeeded.
        /// </summary>
        private void btnSend_Tapped(object sender, System.EventArgs e)
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                return;

            if (MainMenuForm.NotifyFieldbusDeviceOfflineTip())
                return;

            if (string.IsNullOrEmpty(FFStandardChannel.lblValue.Text) || FFStandardChannel.lblValue.Text == "---")
                return;

            PopupForms.GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("Fieldbus_WriteTrimParam"), FieldbusService.ShowMessagePopupTitle);

            T_CaliServiceReq request = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
            T_CaliServiceRes response = new T_CaliServiceRes();
            try
            {
                FieldbusIpcMethod.SensorTrimProceed(ref request, ref response);
            }
            catch (Exception ex)
            {
                // On an exception the splash is closed before the error popup, and the return
                // skips the response check.
                PopupForms.GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            PopupForms.GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
            // A nonzero code shows the detail message; success produces no confirmation popup.
            if (response.rc != 0)
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(response.GetDetail()), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #region Disposed Method

        /// <summary>
        /// Only the components container is disposed here; the offline handlers are detached in
        /// OnClosing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed 480×800 client area with the title bar at y=50, the hint at y=400 and
        /// the hidden send button at y=725. The channel control is added later by SetChannelStyle.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.lblHint = new ucLabel();
            this.btnSend = new ucButton();
            // 
            // titleBar
            // 
            titleBar.Location = new System.Drawing.Point(0, 50);
            titleBar.Name = "titleBar";
            titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.WithBack;
            titleBar.TabIndex = 0;
            // 
            // lblHint
            // 
            lblHint.Location = new System.Drawing.Point(0, 400);
            lblHint.Name = "lblHint";
            lblHint.Size = new System.Drawing.Size(480, 240);
            lblHint.TabIndex = 1;
            lblHint.Text = StringsManager.GetString("Fieldbus_Please ensure that the current external pressure is zero");
            lblHint.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            lblHint.Alignment = SOLVIZA.Windows.Forms.Alignment.CenterMiddle;
            // 
            // btnSend
            // 
            btnSend.Visible = false;
            btnSend.Location = new Point(5, 725);
            btnSend.Size = new Size(470, 70);
            btnSend.Alignment = SOLVIZA.Windows.Forms.Alignment.CenterMiddle;
            btnSend.Font = new System.Drawing.Font("Arial", 26F, FontStyle.Regular);
            btnSend.ForeColor = Color.White;
            btnSend.Name = "Reset Zero";
            btnSend.Image = SOLVIZA.Resources.ImagesManager.General.ZeroNew;

            // 
            // SensorZeroTrimForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(lblHint);
            this.Controls.Add(titleBar);
            this.Controls.Add(btnSend);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SensorZeroTrimForm";
            this.Text = "SensorZeroTrimForm";

            this.ResumeLayout(false);
        }

        #endregion
    }
}
