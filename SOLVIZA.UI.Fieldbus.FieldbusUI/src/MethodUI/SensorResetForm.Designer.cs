namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.Drawing;
    using SOLVIZA.UI;
    using SOLVIZA.Core;
    using SOLVIZA.Resources;
    using SOLVIZA.Windows.Forms;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.UI.Fieldbus.FieldbusUI;
    using SOLVIZA.Module.Fieldbus;
    using XmasCE.OS;
    using XmasCE.IO.Log;

    public class SensorResetForm : ucForm
    {
        private IContainer components = null;
        private MainMenu mainMenu1;
        private T_CalibrationItem CalInfo;
        private FieldbusType fieldbusType;

        private ucTitleBar titleBar;
        private ucLabel ucLabel;
        private ucButton btnSend;

        private string DisplayTitle = null;
        
        private Guid _FieldbusSensorInitPopupID = Guid.NewGuid();

        private static Guid _WritingPopupID = Guid.NewGuid();

        public SensorResetForm(FieldbusType fieldbusType, T_CalibrationItem item)
        {
            //这里即是构造函数中的初始化
            InitializeComponent();
            this.CalInfo = item;
            this.fieldbusType = fieldbusType;
            this.DisplayTitle = StringsManager.GetString("Fieldbus_Label_" + item.ToString());
            this.ucLabel.Text = StringsManager.GetString("AskToFactoryReset");

            this.titleBar.Title = this.DisplayTitle;

            
            btnSend.Tapped += SendButton_Tapped;

            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent += new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            InitialForm();
        }

        private void OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            UIHelper.UIThread(this, delegate()
            {
                GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                LogHelper.WriteInfo(typeof(SensorResetForm), "OnNotifyFieldbusDeviceOffline() Excute-----");
                Sound.Error();
                string message = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType);
                GlobalPopupManager.ShowMessagePopup(message, FieldbusService.ShowMessagePopupTitle,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk, 8000);            
            }, delegate()
            {
                FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            });
        }
        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                UIHelper.UIThread(this, delegate()
                {
                    FieldbusService.Entity.ClearConnectedDevices();
                    SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);
                    DialogResult = DialogResult.Abort;
                }, delegate()
                {
                    FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                });
            }
            catch (Exception)
            {
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                Sound.Error();
                LogHelper.WriteDebug(typeof(SensorResetForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }

        private void SendButton_Tapped(object sender, EventArgs e)
        {
            if (FieldbusService.Entity.FieldbusModuleIsOnline && !MainMenuForm.NotifyFieldbusDeviceOfflineTip())
            {
                T_CaliServiceReq req = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, this.fieldbusType);
                T_CaliServiceRes res = new T_CaliServiceRes();

                try
                {
                    string splashText = this.DisplayTitle + "...";
                    GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, splashText, FieldbusService.ShowMessagePopupTitle);
                    FieldbusIpcMethod.SensorTrimProceed(ref req, ref res);
                    GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                    if (res.rc != 0)
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(res.GetDetail()), FieldbusService.ShowMessagePopupTitle,
                                                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                catch (Exception ex)
                {
                    GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), FieldbusService.ShowMessagePopupTitle,
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }

            base.DialogResult = DialogResult.OK;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (FieldbusService.Entity.FieldbusModuleIsOnline && !MainMenuForm.NotifyFieldbusDeviceOfflineTip())
            {
                T_CaliServiceReq req = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, this.fieldbusType);
                T_CaliServiceRes res = new T_CaliServiceRes();

                try
                {
                    FieldbusIpcMethod.AfterSensorTrim(ref req, ref res);
                    if (res.rc != 0)
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(res.GetDetail()), FieldbusService.ShowMessagePopupTitle,
                                                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                catch (Exception ex)
                {
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), FieldbusService.ShowMessagePopupTitle,
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }

            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            base.OnClosing(e);
        }
        private void InitialForm()
        {
            if (FieldbusService.Entity.FieldbusModuleIsOnline && !MainMenuForm.NotifyFieldbusDeviceOfflineTip())
            {
                GlobalPopupManager.ShowSplashingPopup(this._FieldbusSensorInitPopupID,
                                     StringsManager.GetString("HART_Initial_Sensor_Trim_Proceed"),
                                     FieldbusService.ShowMessagePopupTitle);

                BeforeSensorTrim();
                GlobalPopupManager.CloseSplashingPopup(this._FieldbusSensorInitPopupID);
            }
        }
        private bool BeforeSensorTrim()
        {
            T_CaliServiceReq req = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, this.fieldbusType);
            T_CaliServiceRes res = new T_CaliServiceRes();

            try
            {
                FieldbusIpcMethod.BeforeSensorTrim(ref req, ref res);
                if (res.rc != 0)
                {
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(res.GetDetail().Trim()), FieldbusService.ShowMessagePopupTitle,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        
                    return false;
                }
            }
            catch (Exception ex)
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), FieldbusService.ShowMessagePopupTitle,
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            return true;
        }
        /// <summary>
        /// 清除所有正在使用的资源。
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
            this.ucLabel = new ucLabel();
            this.btnSend = new ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.Connect;
            this.titleBar.TabIndex = 0;
            // 
            // ucLabel
            //
            this.ucLabel.Location = new System.Drawing.Point(60, 300);
            this.ucLabel.Name = "ucLabel";
            this.ucLabel.Size = new System.Drawing.Size(360, 200);
            this.ucLabel.TabIndex = 1;
            this.ucLabel.Name = "FF_Confirm";
            this.ucLabel.Text = "Are you sure for this?";
            this.ucLabel.TextImageRelationStyle = TextImageRelationStyle.TextOverImage;
            //
            //btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(5, 725);
            this.btnSend.Size = new System.Drawing.Size(470, 70);
            this.btnSend.Alignment = Alignment.MiddleLeft;
            this.btnSend.ForeColor = Color.White;
            this.btnSend.Name = "Send";

            this.btnSend.Image = ImagesManager.General.SendNew;
            //
            // SensorResetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucLabel);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.btnSend);

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FFSensorReset";
            this.Text = "FFSensorReset";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
