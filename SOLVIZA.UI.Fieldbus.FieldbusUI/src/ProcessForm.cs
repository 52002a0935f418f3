/*
 * Shows one fieldbus process variable as a large rounded value with its unit and status, reading
 * it from the connected device through a call queued on the shared FieldbusService async worker.
 * The constructor fills the labels from the setup item, restores the parameter's remembered
 * decimal count, queues ReadProcessCallBack and subscribes to the device-offline and
 * module-offline events. ReadProcessCallBack fetches value and unit over FieldbusIpcApi and posts
 * label updates through UIHelper.UIThread. The two resolution buttons change the decimal count
 * used for rounding, and OnClosing writes it back, empties the worker list and unsubscribes the
 * events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using XmasCE.OS;
using XmasCE.OS.Async;
using XmasCE.IO.Log;
using SOLVIZA.Core;
using SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Pressure;
using SOLVIZA.UI.Components;
using SOLVIZA.Module.Base;
using SOLVIZA.Resources;
using XmasCE.Application.Core;
using SOLVIZA.Module.Fieldbus;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    public class ProcessForm : SOLVIZA.Windows.Forms.ucForm
    {
        ucTitleBar titleBar;
        SOLVIZA.Windows.Forms.ucNumericLabel lblValue;
        SOLVIZA.Windows.Forms.ucButton btnResolutionAdd;
        SOLVIZA.Windows.Forms.ucButton btnResolutionSub;
        SOLVIZA.Windows.Forms.ucLabel lblUnit;
        SOLVIZA.Windows.Forms.ucLabel lblStatus;
        SOLVIZA.Windows.Forms.ucLabel lblStatusValue;

        /// <summary>
        /// Passed to both IPC reads and decides whether a reply is parsed in the FOUNDATION_H1
        /// layout or in the other layout.
        /// </summary>
        SOLVIZA.Module.Fieldbus.FieldbusType fieldbusType;
        
        #region "Construct"
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.lblValue = new SOLVIZA.Windows.Forms.ucNumericLabel();
            this.btnResolutionAdd = new SOLVIZA.Windows.Forms.ucButton();
            this.btnResolutionSub = new SOLVIZA.Windows.Forms.ucButton();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblStatus = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblStatusValue = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.OnlyTitle;
            this.titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("Process");
            // 
            // lblValue
            // 
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.lblValue.IsDefaultColorKey = false;
            this.lblValue.Location = new System.Drawing.Point(0, 320);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(440, 120);
            this.lblValue.TabIndex = 1;
            this.lblValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImage;
            this.lblValue.Visible = true;
            this.lblValue.Font = new System.Drawing.Font("Arial", 68F, System.Drawing.FontStyle.Bold);
            // 
            // lblUnit
            // 
            this.lblUnit.AutoAdjustmentFont = true;
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblUnit.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblUnit.IsDefaultColorKey = false;
            this.lblUnit.Location = new System.Drawing.Point(200, 269);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(225, 50);
            this.lblUnit.TabIndex = 3;
            this.lblUnit.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImage;
            this.lblUnit.Visible = true;
            this.lblUnit.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Bold);
            //
            // btnResolutionAdd
            //
            this.btnResolutionAdd.Image = SOLVIZA.Resources.ImagesManager.General.DecimalAdd5;
            this.btnResolutionAdd.CancelSelectedColor = false;
            this.btnResolutionAdd.Location = new System.Drawing.Point(30, 700);
            this.btnResolutionAdd.Name = "btnMenu";
            this.btnResolutionAdd.Size = new System.Drawing.Size(200, 60);
            this.btnResolutionAdd.TabIndex = 4;
            this.btnResolutionAdd.TextHeight = 80;
            this.btnResolutionAdd.TransParent = false;
            this.btnResolutionAdd.Tapped += new System.EventHandler(this.btnResolutionAdd_Tapped);
            this.btnResolutionAdd.Visible = true;
            this.btnResolutionAdd.BackColor = ThemesManager.Theme.ButtonBackColor;
            //
            // btnResolutionSub
            //
            this.btnResolutionSub.Image = SOLVIZA.Resources.ImagesManager.General.DecimalSub3;
            this.btnResolutionSub.CancelSelectedColor = false;
            this.btnResolutionSub.Location = new System.Drawing.Point(250, 700);
            this.btnResolutionSub.Name = "btnResolutionSub";
            this.btnResolutionSub.Size = new System.Drawing.Size(200, 60);
            this.btnResolutionSub.TabIndex = 5;
            this.btnResolutionSub.TextHeight = 80;
            this.btnResolutionSub.TransParent = false;
            this.btnResolutionSub.Tapped += new System.EventHandler(this.btnResolutionSub_Tapped);
            this.btnResolutionSub.Visible = true;
            this.btnResolutionSub.BackColor = ThemesManager.Theme.ButtonBackColor;
            //
            // lblStatus
            //
            this.lblStatus.LocalizableTextKeyword = "Fieldbus_Status";
            this.lblStatus.AutoAdjustmentFont = true;
            this.lblStatus.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblStatus.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblStatus.IsDefaultColorKey = false;
            this.lblStatus.Location = new System.Drawing.Point(10, 465);
            this.lblStatus.Name = "lblUnit";
            this.lblStatus.Text = "Status:";
            this.lblStatus.Size = new System.Drawing.Size(70, 50);
            this.lblStatus.TabIndex = 6;
            this.lblStatus.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImage;
            this.lblStatus.Visible = false;
            this.lblStatus.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            //
            // lblStatusValue
            //
            this.lblStatusValue.AutoAdjustmentFont = true;
            this.lblStatusValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblStatusValue.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.lblStatusValue.IsDefaultColorKey = false;
            this.lblStatusValue.Location = new System.Drawing.Point(10, 465);
            this.lblStatusValue.Name = "lblStatusValue";
            this.lblStatusValue.Size = new System.Drawing.Size(250, 50);
            this.lblStatusValue.TabIndex = 7;
            this.lblStatusValue.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.TextBeforeImage;
            this.lblStatusValue.Visible = true;
            this.lblStatusValue.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Bold);
            //
            // ProcessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnResolutionAdd);
            this.Controls.Add(this.btnResolutionSub);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblStatusValue);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "ProcessForm";
            this.Text = "ProcessForm";
            this.ResumeLayout(false);
        }
        #endregion

        #region "Dispose "

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion "Dispose "
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set only when the shared resolution dictionary already holds the parameter name;
        /// OnClosing saves decimals only while this is non-null.
        /// </summary>
        string paramName = null;
        string paramValue = null;
        byte decimals = 4;  //eg. if display value = reading value *(1/10^3), the decimals = 3
        /// <summary>
        /// Counts consecutive refresh-connect errors in ReadProcessCallBack; any read not stopped
        /// by that error resets it to zero.
        /// </summary>
        byte readParamFailedCnt = 0;
        public ProcessForm(SOLVIZA.Module.Fieldbus.FieldbusType fieldbusType, FieldbusSetupItemInfo obj)
        {
            InitializeComponent();
            
            // Prefers the translated label and falls back to a resource string lookup keyed by the
            // raw label when the translation is null or empty.
            titleBar.Title = FieldbusSetupItemInfo.GetTranslatedLabel(obj.Label);
            if (string.IsNullOrEmpty(titleBar.Title))
                titleBar.Title = SOLVIZA.Resources.StringsManager.GetString(obj.Label);


            this.fieldbusType = fieldbusType;

            paramValue = (string)obj.Tag;
            // Parameters missing from the dictionary keep the default of 4 decimals, and their
            // resolution is not stored on close.
            if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(obj.Name))
            {
                paramName = obj.Name;   //Save the param current value, and after disp current param, OnClosing(e) will save this param decimals
                decimals = FieldbusService.Entity.dictProcessVariableResolution[obj.Name];
                BtnDecimalImagesDisplayProc(decimals);

            }
            if (!string.IsNullOrEmpty(paramValue))
            {
                // The setup item's Tag holds the last known value as text, shown rounded until a
                // read replaces it.
                lblValue.Text = FieldbusService.ParamRound(paramValue, decimals);
            }
            lblUnit.Text = obj.Unit;
            lblStatusValue.Text = obj.Status;


            readParamFailedCnt = 0;
            // Clearing first leaves this form's read as the only call in the shared worker's list.
            FieldbusService.Entity.AsyncWorker.ClearList();
            XAsyncCall call = new XAsyncCall(obj, ReadProcessCallBack);
            FieldbusService.Entity.AsyncWorker.Add(call);



            // Removing before adding keeps a single subscription even if the handlers were already
            // attached, because delegates with the same target and method compare equal on
            // removal.
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new SOLVIZA.Module.Fieldbus.FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);

            FieldbusService.Entity.OnNotifyDeviceOfflineEvent += new SOLVIZA.Module.Fieldbus.FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);


        }

        /// <summary>
        /// Sets both button images from the decimal count: the add image shows one more decimal,
        /// capped at 5, and the subtract image one fewer, floored at 0, so 3 gives DecimalAdd4 and
        /// DecimalSub2. Values outside 0 to 5 are only logged and leave the images as they were.
        /// </summary>
        private void BtnDecimalImagesDisplayProc(byte decimals)
        {
            if (decimals == 0)
            {
                btnResolutionAdd.Image = SOLVIZA.Resources.ImagesManager.General.DecimalAdd1;
                btnResolutionSub.Image = SOLVIZA.Resources.ImagesManager.General.DecimalSub0;
            }
            else if (decimals == 1)
            {
                btnResolutionAdd.Image = SOLVIZA.Resources.ImagesManager.General.DecimalAdd2;
                btnResolutionSub.Image = SOLVIZA.Resources.ImagesManager.General.DecimalSub0;
            }
            else if (decimals == 2)
            {
                btnResolutionAdd.Image = SOLVIZA.Resources.ImagesManager.General.DecimalAdd3;
                btnResolutionSub.Image = SOLVIZA.Resources.ImagesManager.General.DecimalSub1;
            }
            else if (decimals == 3)
            {
                btnResolutionAdd.Image = SOLVIZA.Resources.ImagesManager.General.DecimalAdd4;
                btnResolutionSub.Image = SOLVIZA.Resources.ImagesManager.General.DecimalSub2;
            }
            else if (decimals == 4)
            {
                btnResolutionAdd.Image = SOLVIZA.Resources.ImagesManager.General.DecimalAdd5;
                btnResolutionSub.Image = SOLVIZA.Resources.ImagesManager.General.DecimalSub3;
            }
            else if (decimals == 5)
            {
                btnResolutionAdd.Image = SOLVIZA.Resources.ImagesManager.General.DecimalAdd5;
                btnResolutionSub.Image = SOLVIZA.Resources.ImagesManager.General.DecimalSub4;
            }
            else
            {
                String sError = "decimals err: " + decimals.ToString();
                XmasCE.IO.Log.LogHelper.WriteDebug(typeof(ProcessForm), sError);
            }

        }
        #region Events

        /// <summary>
        /// On the UI thread, sounds an error and shows a popup naming the offline device type,
        /// without closing the form. If UIHelper.UIThread takes its second delegate instead, the
        /// handler removes itself from the event.
        /// </summary>
        void OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            UIHelper.UIThread(this, delegate
            {
                Sound.Error();
                string tipText = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType);
                GlobalPopupManager.ShowMessagePopup(tipText, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
            },
              delegate
              {

                  FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new SOLVIZA.Module.Fieldbus.FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
              });
        }

        /// <summary>
        /// Empties the service's connected-device list, shows the offline tip and sets DialogResult
        /// to Abort, which ends the form when it is shown modally. Both the second UIThread
        /// delegate and the catch block unsubscribe this handler, so it does not fire again for
        /// this form.
        /// </summary>
        void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                UIHelper.UIThread(this, delegate
                {
                    FieldbusService.Entity.ClearConnectedDevices();
                    SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);
                    DialogResult = DialogResult.Abort;
                },
                  delegate
                  {

                      FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new SOLVIZA.Module.Fieldbus.FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                  });
            }
            catch (Exception)
            {
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new SOLVIZA.Module.Fieldbus.FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                Sound.Error();

                LogHelper.WriteDebug(typeof(ProcessForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }

        #endregion
        /// <summary>
        /// Saves the chosen resolution back to the shared dictionary before the worker list is
        /// cleared and the events detached, so reopening the same parameter restores it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (paramName != null && FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(paramName))
            {
                FieldbusService.Entity.dictProcessVariableResolution[paramName] = decimals;
            }

            FieldbusService.Entity.AsyncWorker.ClearList();


            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new SOLVIZA.Module.Fieldbus.FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);

            base.OnClosing(e);
        }

        /// <summary>
        /// Runs the queued read for the FieldbusSetupItemInfo in call.Param and reports through
        /// callResult: None if the item or its name is null, Error on a failed or empty read, and
        /// UI once label updates are posted.
        /// </summary>
        public  void ReadProcessCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            callResult = XAsyncCallResult.None;
            try
            {
                FieldbusSetupItemInfo obj = call.Param as FieldbusSetupItemInfo;

                if (obj != null && obj.Name != null)
                {
               

                    string value = null;
                    string paramStatus = null;
                    string unit = null;
                    // A refresh-connect error shows dashes and counts a failure; other error codes
                    // fall through, and the returned value text decides the outcome.
                    short result = FieldbusIpcApi.GetParamValue(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, obj.Name, ref value);
                    if (result != (short)FieldbusModuleErrorID.RetErrorNone)
                    {
                        string info = null;
                        byte errorId = FieldbusService.Entity.GetParamReadWriteErrorInfo(result, ref info);
                        if (errorId == (byte)FieldbusModuleErrorID.ErrorReadWrite_RefreshConnect_Error)
                        {
                            UIHelper.UIThread(this, delegate { lblValue.Text = "------"; }, delegate { });
                            callResult = XAsyncCallResult.Error;

                            readParamFailedCnt++;
                            // Once failures exceed FieldbusService.ReadParamMaxRetryTimes, the
                            // worker list is cleared, which removes this read from the queue.
                            if (readParamFailedCnt > FieldbusService.ReadParamMaxRetryTimes)
                                FieldbusService.Entity.AsyncWorker.ClearList();
                            return;
                        }
                    }
                    readParamFailedCnt = 0;
                    if (!string.IsNullOrEmpty(value))
                    {
                  
                        result = FieldbusIpcApi.GetParamUnit(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, obj.Name, ref unit);
                        if (result != (short)FieldbusModuleErrorID.RetErrorNone)
                        {
                            string info = null;
                            byte errorId = FieldbusService.Entity.GetParamReadWriteErrorInfo(result, ref info);
                            if (errorId == (byte)FieldbusModuleErrorID.ErrorReadWrite_RefreshConnect_Error)
                            {
                                // A refresh-connect error while reading the unit blanks the value
                                // instead of showing dashes, and counts toward the same failure
                                // limit.
                                UIHelper.UIThread(this, delegate { lblValue.Text = string.Empty; }, delegate { });
                                callResult = XAsyncCallResult.Error;

                                readParamFailedCnt++;
                                if (readParamFailedCnt > FieldbusService.ReadParamMaxRetryTimes)
                                    FieldbusService.Entity.AsyncWorker.ClearList();
                                return;
                            }
                        }

                        // Both replies are comma-separated lists whose field order depends on the
                        // fieldbus type; a missing unit leaves listUnit empty.
                        List<string> list = new List<string>(value.Split(','));
                        List<string> listUnit = new List<string>();

                        if (!string.IsNullOrEmpty(unit))
                            listUnit = new List<string>(unit.Split(','));

                        // Parsing runs inside the UI delegate, so an index or parse failure, such
                        // as a non-H1 reply without a comma or a non-numeric status, is only
                        // logged and leaves the earlier labels in place.
                        UIHelper.UIThread(this,
                            delegate
                            {
                                try
                                {
                                    // H1 replies carry the value first and a numeric status byte
                                    // second, with the unit in field 0; for example "12.3456,128"
                                    // formats 12.3456 with ParamRound at the current decimals and
                                    // passes 128 to GetValueStatus.
                                    if (fieldbusType == SOLVIZA.Module.Fieldbus.FieldbusType.FOUNDATION_H1)
                                    {
                                        lblValue.Text = FieldbusService.ParamRound(list[0], decimals);

                                        if (listUnit.Count > 0 && !string.IsNullOrEmpty(listUnit[0]))
                                        {
                                            string lblText = listUnit[0].Trim();
                                            lblText = FieldbusService.GetUnitName(lblText);
                                            lblUnit.Text = lblText;
                                        }

                                        if (list.Count > 1)
                                        {
                                            paramStatus = list[1];
                                            if (!string.IsNullOrEmpty(paramStatus))
                                            {
                                                byte status = byte.Parse(paramStatus);
                                                lblStatusValue.Text = FieldbusService.GetValueStatus(status);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Other fieldbus types put the status text first and the
                                        // value second, with the unit in field 1; a status of
                                        // "Good(Not Cascade)" is displayed as "Bad".
                                        lblValue.Text = FieldbusService.ParamRound(list[1], decimals);

                                        if (listUnit.Count > 1)
                                        {
                                            string lblText = listUnit[1].Trim();
                                            lblText = FieldbusService.GetUnitName(lblText);
                                            lblUnit.Text = lblText;
                                        }

                                        if (list[0].Equals("Good(Not Cascade)"))
                                        {
                                            lblStatusValue.Text = "Bad";
                                        }
                                        else
                                            lblStatusValue.Text = list[0];
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.WriteDebug(typeof(ProcessForm), ex.Message);
                                }
                            },
                            delegate
                            {
                            }
                        );

                        callResult = XAsyncCallResult.UI;
                    }
                    else
                    {
                        // An empty value reports Error without counting toward the retry limit.
                        callResult = XAsyncCallResult.Error;
                    }
                }
            }
            catch 
            {
                // Any exception outside the UI delegate reports Error and leaves the failure count
                // unchanged.
                callResult = XAsyncCallResult.Error;
                LogHelper.WriteDebug(typeof(ProcessForm), "ReadProcessCallBack excute err!");
            }
        }
        #region Button control
        /// <summary>
        /// Keeps decimals within 0 to 5; the new count reaches lblValue only on the next successful
        /// read in ReadProcessCallBack.
        /// </summary>
        private void btnResolutionAdd_Tapped(object sender, EventArgs e)
        {
            if (decimals < 5)
            {
                decimals++;
                BtnDecimalImagesDisplayProc(decimals);
            }
        }
        /// <summary>
        /// Lowers the decimal count, stopping at 0, and refreshes the button images; the value
        /// label changes on the next read.
        /// </summary>
        private void btnResolutionSub_Tapped(object sender, EventArgs e)
        {
            if (decimals > 0)
            {
                decimals--;
                BtnDecimalImagesDisplayProc(decimals);
            }
        }
        #endregion
    }
}
