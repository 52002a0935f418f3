/*
 * Runs a sensor span trim on the fieldbus device at CalInfo.currAddress, with a reference value
 * either fetched from an external pressure module or typed in by hand. The constructor checks that
 * the module and device are online and picks a reference channel by device type. It then reads the
 * control parameter and calibration display items, builds the device channel control and an
 * optional reference control, calls BeforeSensorTrim and lays out the controls. Each fetched or
 * entered value goes through SetControlPoint, which converts it to the parameter's unit and writes
 * it. Send pauses the device channel's worker, runs SensorTrimProceed on a thread-pool thread and
 * restarts the worker afterwards. Closing runs AfterSensorTrim once a trim value is shown, and
 * removes the offline event handlers that the constructor added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Fieldbus.FieldbusUI.SubUI;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Module.Pressure;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using SOLVIZA.Resources;
using XmasCE.OS;
using XmasCE.Conversion;
using Settings = SOLVIZA.Core.Settings;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    public partial class SensorSpanTrimForm : ucForm
    {
        /// <summary>
        /// Tolerance for the range check in btnSend_Tapped, so that rounding noise at a limit does
        /// not prompt: with SensorURV 100, an input of 100.0000005 is accepted silently, but 100.01
        /// asks for confirmation.
        /// </summary>
        private const double DOUBLE_DELTA = 1e-06;
        /// <summary>
        /// Static, so every instance shares one popup id; btnSend_Tapped opens the popup on the UI
        /// thread, and the queued work item closes it.
        /// </summary>
        private static Guid _WritingPopupID = Guid.NewGuid();
        /// <summary>
        /// Static and overwritten by each constructor, so all open forms show the title for the bus
        /// type of the most recently constructed one.
        /// </summary>
        private static String ShowMessagePopupTitle = FieldbusService.ShowMessagePopupTitle;
        /// <summary>
        /// Returns null while the device is not online or its type is UNKNOWN, C for temperature
        /// devices and kPa for everything else. InitialForm turns UNKNOWN into PRESSURE before it
        /// builds the device channel control with this unit, so that control receives kPa for such
        /// devices.
        /// </summary>
        public Unit conformUnit
        {
            get
            {
                if (OnlineDevice.deviceStatus != DeviceStatus.ONLINE)
                {
                    return null;
                }
                if (OnlineDevice.deviceType == DeviceCategory.UNKNOWN)
                {
                    return null;
                }
                // Fieldbus ADD Temperature Channel Begin
                if (OnlineDevice.deviceType == DeviceCategory.TEMPERATURE)
                {
                    return TemperatureUnit.C;
                }
                // Fieldbus ADD Temperature Channel End
                return PressureUnit.kPa;
            }
        }
        #region Private Members
        // Fieldbus ADD Temperature Channel Begin
        private float controlPoint = float.NaN;
        // Fieldbus ADD Temperature Channel End
        private ucSensorTrimDUTChannelControl FFStandardChannel;
        /// <summary>
        /// Created only when a reference channel was selected; the Fetch handler reads values
        /// through it and does nothing more when it is null.
        /// </summary>
        private ucSensorTrimRefChannelControl refChannelControl;
        private XmasCE.Formulae.Temperature.TemperatureSensor transferSensor = null;
        BaseChannel cz;
        /// <summary>
        /// Set by the channel selection in InitialForm; null means no calibrator channel, so the
        /// reference value has to be typed in.
        /// </summary>
        public BaseChannel RefChannel { get => cz; set => cz = value; }
        /// <summary>
        /// Chosen on each send: 0 means no extra step, 1 and 2 pick the PA or FF mode restore that
        /// the queued work runs after a successful trim.
        /// </summary>
        private byte flagDelay = 0;
        #endregion Private Members

        /// <summary>
        /// Looked up in InitialForm from dictOnlineDevice by CalInfo.currAddress; conformUnit reads
        /// its status and type.
        /// </summary>
        FieldbusDevice OnlineDevice;
        /// <summary>
        /// Filled by InitializeControlParam; SetControlPoint returns false while it is null.
        /// </summary>
        Param ControlParam;
        FieldbusType fieldbusType;
        /// <summary>
        /// Per-instance id of the setup splash; InitialForm closes it on every failure after
        /// showing it, and the device-offline handler closes it too.
        /// </summary>
        Guid _FieldbusSensorInitPopupID = Guid.NewGuid();
        T_CalibrationItem CalInfo;
        /// <summary>
        /// Set only when the pressure selection dialog is shown, so that InitialForm can tell a
        /// cancelled dialog (flag true, channel null) from having no module online (flag false,
        /// channel null).
        /// </summary>
        bool SelectionFormDisplayFlag = false;

        private ucTitleBar titleBar;
        private SOLVIZA.UI.Components.Components.ucFetchNumericSmallBox ucInputBox;
        private ucLabel lblHint;
        private ucLabel lblInputHint;
        private ucButton lblSend;
        private ucButton btnSend;
        private System.ComponentModel.IContainer components = null;

        // Fieldbus ADD Temperature Channel Begin
        RefType temperatureChannelSelection = RefType.TemperatureM;
        // Fieldbus ADD Temperature Channel End
        public SensorSpanTrimForm(FieldbusType fieldbusType, T_CalibrationItem Info)
        {
            // Must run first: the fields it creates are used for the title, the event wiring and
            // InitialForm below.
            InitializeComponent();
            CalInfo = Info;
            // The title comes from the resource key "Fieldbus_Label_" followed by
            // CalInfo.ToString(), and the input box later copies it.
            titleBar.Title = StringsManager.GetString("Fieldbus_Label_" + CalInfo.ToString());
            this.fieldbusType = fieldbusType;

            if (this.fieldbusType == FieldbusType.FF_H1)
            {
                ShowMessagePopupTitle = SOLVIZA.Resources.StringsManager.GetString("Fieldbus_FF_H1");
            }
            else
            {
                ShowMessagePopupTitle = SOLVIZA.Resources.StringsManager.GetString("Fieldbus_Profibus_PA");
            }
            ucInputBox.OnBtnFetchTapped += new EventHandler(ucInputBox_OnBtnFetchTapped);
            ucInputBox.OnNumericBoxPadEnterEvent += new SOLVIZA.UI.Components.Components.ucFetchNumericSmallBox.OnNumericBoxPadEnterEventHandler(SetControlPointByNumericBoxPad);
            btnSend.Tapped += new EventHandler(btnSend_Tapped);

            // Removing the handlers before adding them leaves at most one subscription of this
            // form's handlers on the service events.
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent += OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += OnNotifyFieldbusModuleOffline;

            // A failed setup marks the form as cancelled before it is ever shown.
            if (!InitialForm())
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Runs on the UI thread through UIHelper: it closes the setup splash if it is still up and
        /// shows the offline message, but leaves the form open. The second delegate unsubscribes
        /// this handler when UIHelper runs it.
        /// </summary>
        private void OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            UIHelper.UIThread(this, () =>
            {
                GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                LogHelper.WriteInfo(typeof(SensorSpanTrimForm), "OnNotifyFieldbusDeviceOffline() Excute-----");
                Sound.Error();
                string offlinetips = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType);
                GlobalPopupManager.ShowMessagePopup(offlinetips, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
                //设备关闭不退出当前页面
            }, () =>
            {
                FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
            });
        }
        /// <summary>
        /// Losing the module is final for this form: it clears the connected-device list and the
        /// device channel control's worker list, shows the offline tip and closes the form with
        /// Abort. If the UI call throws, the handler still unsubscribes itself and logs the
        /// failure.
        /// </summary>
        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                UIHelper.UIThread(this, () =>
                {
                    FieldbusService.Entity.ClearConnectedDevices();
                    if (FFStandardChannel != null)
                    {
                        FFStandardChannel.ucSensorTrimDUTChannelControl_WorkerClearList();
                    }
                    SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);
                    DialogResult = DialogResult.Abort;
                }, () =>
                {
                    FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                });
            }
            catch (Exception)
            {
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                Sound.Error();
                LogHelper.WriteDebug(typeof(SensorSpanTrimForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }
        /// <summary>
        /// The result of ExitFormProc is discarded here; what matters is that AfterSensorTrim has
        /// its chance to run before the handlers are removed and the close goes on.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            ExitFormProc();
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            base.OnClosing(e);
        }
        /// <summary>
        /// Returns Cancel without touching the device when the trim value label is empty or "---",
        /// which is the case when no trim has started or it failed. Otherwise it calls
        /// AfterSensorTrim only if the module is online and no device-offline tip is raised. It
        /// returns OK even when the device reports an error, after showing that error.
        /// </summary>
        private DialogResult ExitFormProc()
        {
            // Fieldbus FIX Code - Avoid ExitForm() execute (Begin)
            // if sensor trim not success or sensor trim not start just direct exit form
            if (string.IsNullOrEmpty(FFStandardChannel.lblValue.Text) || FFStandardChannel.lblValue.Text == "---")
            {
                return DialogResult.Cancel;
            }
            // Fieldbus FIX Code - Avoid ExitForm() execute (End)

            if (FieldbusService.Entity.FieldbusModuleIsOnline)
                if (!MainMenuForm.NotifyFieldbusDeviceOfflineTip())
                {
                    // The request identifies the device and calibration function from CalInfo and
                    // the bus type; every service call in this form builds its request the same
                    // way.
                    T_CaliServiceReq serviceReq = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
                    T_CaliServiceRes serviceRes = new T_CaliServiceRes();
                    // Fieldbus FIX Code . Move AfterSensorTrim() up to make API execute correctly (Begin)
                    FieldbusIpcMethod.AfterSensorTrim(ref serviceReq, ref serviceRes);
                    // Fieldbus FIX Code . Move AfterSensorTrim() up to make API execute correctly (End)
                    if (serviceRes.rc != 0)
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(serviceRes.GetDetail()), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            return DialogResult.OK;
        }
        private void TitleBarLeftButton_Tapped(object sender, EventArgs e)
        {
            DialogResult = ExitFormProc();
        }
        private void btnSend_Tapped(object sender, EventArgs e)
        {
            // The input box starts at NaN, so pressing Send before any value was fetched or typed
            // does nothing.
            if (double.IsNaN(ucInputBox.Value) || double.IsInfinity(ucInputBox.Value))
                return;
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                return;
            if (MainMenuForm.NotifyFieldbusDeviceOfflineTip())
                return;
            // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (Begin)
            // if sensor trim not success or sensor trim not start just direct exit form
            if (string.IsNullOrEmpty(FFStandardChannel.lblValue.Text) || FFStandardChannel.lblValue.Text == "---")
            {
                return;
            }
            // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (End)
            DialogResult result;

            // Fieldbus FIX Code - Enhance input need consider double decimal issue (Begin)
            if ((ucInputBox.Value > (FFStandardChannel.SensorURV + DOUBLE_DELTA)) || (ucInputBox.Value < (FFStandardChannel.SensorLRV - DOUBLE_DELTA)))
            {
                result = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Input_Value_Out_Of_Range"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result != DialogResult.OK)
                    return;
            }
            // Fieldbus FIX Code - Enhance input need consider double decimal issue (End)

            // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (Begin)
            if (FFStandardChannel != null)
            {
                // The worker is paused here, and the queued work restarts it on both its success
                // path and its exception path, so every pause is matched by a restart once the
                // work item runs.
                FFStandardChannel.ucSensorTrimDUTChannelControl_WorkerPauseThread();
            }
            // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (End)

            GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("Fieldbus_WriteTrimParam"), ShowMessagePopupTitle);

            // The device entry is taken from CurrentConnectDeviceAddr, not CalInfo.currAddress,
            // and the indexer throws if that address is missing. The FF check compares the first
            // ten characters of strDeviceId, so that id needs at least ten characters.
            flagDelay = 0;
            // Fieldbus DiaphragmSeal Modify Begin
            FieldbusDevice fd = FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr];
            if ((FieldbusService.fieldbusType == FieldbusType.PA) && (fd.strIdentNumber == "1039"))
            {
                flagDelay = 1;
            }
            // Fieldbus DiaphragmSeal Modify End
            // Fieldbus FF0x116444/0x157CEC Vendor begin
            else if ((FieldbusService.fieldbusType == FieldbusType.FF_H1) && (fd.strDeviceId.Substring(0, 10) == "0011510644"))
            {
                flagDelay = 2;
            }
            // Fieldbus FF0x116444/0x157CEC Vendor end

            ThreadPool.QueueUserWorkItem(i =>
            {
                try
                {
                    T_CaliServiceReq req = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
                    T_CaliServiceRes res = new T_CaliServiceRes();
                    FieldbusIpcMethod.SensorTrimProceed(ref req, ref res);

                    // Fieldbus FIX Code - Modify code to write OOS mode to STB correctly (Begin)
                    if ((res.rc == 0) && (flagDelay != 0))
                    {
                        // Fieldbus DiaphragmSeal Modify Begin
                        System.Threading.Thread.Sleep(8500);
                        // Only after a successful trim with a flag set: the work waits 8.5
                        // seconds, then PA writes "8" to TRANS1_TARGET_MODE directly, while FF
                        // calls BeforeSensorTrim again, whose own errors show a popup.
                        if (flagDelay == 1)
                        {
                            // It's PA DiaphragmSeal
                            FieldbusIpcApi.SetParamValue(FieldbusService.fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, "TRANS1_TARGET_MODE", "8");
                            LogHelper.WriteDebug(typeof(SensorSpanTrimForm), "PA SET TRANS1_TARGET_MODE to AUTO");
                        }
                        else
                        {
                            // It's FF DiaphragmSeal
                            BeforeSensorTrim();
                            LogHelper.WriteDebug(typeof(SensorSpanTrimForm), "FF SET STB_MODE_BLK.STB_TARGET_MODE to AUTO");
                        }
                        // Fieldbus DiaphragmSeal Modify End
                    }
                    // Fieldbus FIX Code - Modify code to write OOS mode to STB correctly (End)
                    // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (Begin)
                    GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                    // The splash is closed and the worker restarted before the rc check, so any
                    // error message appears with the device channel already running again.
                    if (FFStandardChannel != null)
                    {
                        FFStandardChannel.ucSensorTrimDUTChannelControl_WorkerRestartThread();
                    }
                    // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (End)

                    if (res.rc != 0)
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(res.GetDetail()), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged; the user sees the splash close with no message.
                    LogHelper.WriteDebug(typeof(SensorSpanTrimForm), "SensorTrimProceed Error: " + ex.Message);

                    // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (Begin)
                    GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                    if (FFStandardChannel != null)
                    {
                        FFStandardChannel.ucSensorTrimDUTChannelControl_WorkerRestartThread();
                    }
                    // Fieldbus FIX Code - Avoid ucSensorTrimDUTChannelControl WorkThread crash (End)
                }
            });
        }
        /// <summary>
        /// The steps are ordered: module and device checks, reference channel choice, splash,
        /// control parameter, display items, device channel control, reference control,
        /// BeforeSensorTrim, then layout. Every false return after the splash is shown closes it. A
        /// failed reference control only shows its details and setup carries on.
        /// </summary>
        private bool InitialForm()
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                return false;

            if (MainMenuForm.NotifyFieldbusDeviceOfflineTip())
            {
                return false;
            }
            // The indexer throws if CalInfo.currAddress is not in dictOnlineDevice.
            OnlineDevice = FieldbusService.Entity.dictOnlineDevice[CalInfo.currAddress];
            // offline tips and back
            if (OnlineDevice.deviceStatus != DeviceStatus.ONLINE)
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_DeviceOffline"), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            // Unknown devices are handled as pressure devices from here on, both for the channel
            // choice and for conformUnit.
            if (OnlineDevice.deviceType == DeviceCategory.UNKNOWN)
                OnlineDevice.deviceType = DeviceCategory.PRESSURE;

            switch (OnlineDevice.deviceType)
            {
                case DeviceCategory.PRESSURE:
                    RefChannel = SelectPressureChannel();
                    lblHint.Text = StringsManager.GetString("Fieldbus_Please apply external pressure") + "  ";
                    break;
                case DeviceCategory.TEMPERATURE:
                    RefChannel = SelectTemperatureChannel();
                    lblHint.Text = StringsManager.GetString("Fieldbus_Please apply external temperature") + "  ";
                    break;
                default:
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Unknown_Device_Type"), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
            }
            // Fieldbus Temperature Module Begin
            bool checkRangeAndReset = false;
            // A null reference channel ends setup for a temperature device unless ExtRef was
            // chosen. For a pressure device it ends setup only when a selection dialog was shown
            // and cancelled; with no module online, setup continues with manual entry.
            if (RefChannel == null)
            {
                if ((OnlineDevice.deviceType == DeviceCategory.TEMPERATURE && temperatureChannelSelection != RefType.ExtRef)
                    || (OnlineDevice.deviceType == DeviceCategory.PRESSURE && SelectionFormDisplayFlag == true))
                {
                    DialogResult = DialogResult.Cancel;
                    return false;
                }
                else if (OnlineDevice.deviceType == DeviceCategory.PRESSURE
                    || (OnlineDevice.deviceType == DeviceCategory.TEMPERATURE && temperatureChannelSelection == RefType.ExtRef))
                {
                    checkRangeAndReset = false;
                }
            }
            // Fieldbus Temperature Module End
            GlobalPopupManager.ShowSplashingPopup(_FieldbusSensorInitPopupID, StringsManager.GetString("HART_Initial_Sensor_Trim_Proceed"), FieldbusService.ShowMessagePopupTitle);
            bool result = true;

            result = InitializeControlParam();
            if (!result)
            {
                Sound.Error();
                GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Param_Initialization_Failed"), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            bool bInitSensor = false;
            bool bInitRef = false;
            controlPoint = 20;

            T_CaliServiceReq serviceReq = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
            T_CalDisplayItem sensorInitInfo = new T_CalDisplayItem();

            // Any result other than HFCIPC_SUCCESS ends setup; only a log line and a sound report
            // it.
            if (FieldbusIpcMethod.GetCalDisplayItems(ref serviceReq, ref sensorInitInfo) != (int)FieldbusResultCode.HFCIPC_SUCCESS)
            {
                LogHelper.WriteInfo(typeof(SensorSpanTrimForm), "GetCalDisplayItems Failed-----");
                Sound.Error();
                GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                return false;
            }

            // The device status was checked above and UNKNOWN was replaced, so conformUnit here is
            // C for temperature and kPa otherwise.
            FFStandardChannel = new ucSensorTrimDUTChannelControl(fieldbusType, conformUnit);
            result = FFStandardChannel.InitializeControl(sensorInitInfo);
            if (result)
            {
                bInitSensor = true;
                if (RefChannel != null)
                {
                    refChannelControl = new ucSensorTrimRefChannelControl();
                    // Fieldbus Temperature Module Begin
                    // Check is select Internal Resistor or not
                    checkRangeAndReset = (CalInfo.GetMethodCode() == MethodType.TEMPERATURE);
                    result = refChannelControl.InitializeControl(checkRangeAndReset, FFStandardChannel.ConformTrimUnit, controlPoint, RefChannel
                            , transferSensor, out bInitRef, out ChannelConfigDetails checkRefDetails);
                    if (result == false)
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(Helper.GetChannelConfigDetailsText(checkRefDetails), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // Fieldbus Temperature Module End
                }
            }
            else
            {
                LogHelper.WriteInfo(typeof(SensorSpanTrimForm), "ucSensorTrimDUTChannelControl.InitializeControl() Failed-----");
            }
            // Only a failed device channel control ends setup; a missing or failed reference
            // control does not.
            if (!bInitSensor)
            {
                Sound.Error();
                GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
                return false;
            }
            // Errors from BeforeSensorTrim show a popup but do not make setup fail.
            BeforeSensorTrim();
            SetChannelStyle();
            ucInputBox.Title = titleBar.Title;
            GlobalPopupManager.CloseSplashingPopup(_FieldbusSensorInitPopupID);
            return true;
        }
        /// <summary>
        /// The reference reading is used only when its unit equals the trim unit and its PV text
        /// parses. The input box then takes the larger of the two decimal counts (a reference with
        /// 3 decimals and a device with 2 gives 3), and the value is written as the control point
        /// at once. An unparseable reading only sounds an error.
        /// </summary>
        private void ucInputBox_OnBtnFetchTapped(object sender, EventArgs e)
        {
            if (refChannelControl != null && refChannelControl.RefChannel != null)
            {
                double tempValue = double.NaN;
                if (refChannelControl.RefChannel.Unit == FFStandardChannel.ConformTrimUnit)
                {
                    if (TextConverter.TryParse(refChannelControl.RefChannel.PVText, out tempValue))
                    {
                        if (refChannelControl.RefChannel.Decimals > FFStandardChannel.Decimals)
                            ucInputBox.Decimals = refChannelControl.RefChannel.Decimals;
                        else
                            ucInputBox.Decimals = FFStandardChannel.Decimals;
                        ucInputBox.Value = tempValue;
                        SetControlPoint(tempValue);
                    }
                    else
                    {
                        Sound.Error();
                    }
                }
                else
                {
                    RefType SelectModule = refChannelControl.RefChannelType;
                }
            }
            // Fieldbus Temperature Module Begin
            else if (temperatureChannelSelection != RefType.ExtRef && OnlineDevice.deviceType != DeviceCategory.PRESSURE)
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Param_Null"), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Fieldbus Temperature Module End
        }
        /// <summary>
        /// With one module online, that module is returned without a dialog; only PB online returns
        /// PB. ExtDiff is added only when PA and PB are both online and the module is enabled,
        /// giving three choices. A dialog appears whenever there are two or more.
        /// </summary>
        /// <summary>
        /// Asks for the temperature reference. The reference control takes pressure channels only,
        /// so every choice returns null: the external reference goes on with the value entered by
        /// hand, a cancelled dialog or a channel of the calibrator ends the setup.
        /// </summary>
        private BaseChannel SelectTemperatureChannel()
        {
            using (TemperatureRefSelectionForm frm = new TemperatureRefSelectionForm())
            {
                temperatureChannelSelection = frm.ShowDialog() == DialogResult.OK ? frm.Selection : RefType.TemperatureM;
            }
            return null;
        }

        /// <summary>
        /// Modules are added in the order PA, PB, Diff, and currChannel follows the last one added.
        /// With none online it returns null without a dialog and leaves SelectionFormDisplayFlag
        /// false. Diff is added without checking its own IsOnline.
        /// </summary>
        private BaseChannel SelectPressureChannel()
        {
            PressureModule onlineExtPA = ExternalModules.Entity.ExtPA;
            PressureModule onlineExtPB = ExternalModules.Entity.ExtPB;
            DifferentialPressureModule onlineDifferentialPressure = ExternalModules.Entity.ExtDiff;

            List<PressureChannel> modules = new List<PressureChannel>();
            PressureChannel currChannel = null;
            if (onlineExtPA.IsOnline)
            {
                modules.Add(onlineExtPA);
                currChannel = onlineExtPA;
            }
            if (onlineExtPB.IsOnline)
            {
                modules.Add(onlineExtPB);
                currChannel = onlineExtPB;
            }
            if (Settings.DifferentialPressureModuleConfig.Enable && modules.Count == 2)
            {
                modules.Add(ExternalModules.Entity.ExtDiff);
                currChannel = ExternalModules.Entity.ExtDiff;
            }
            if (modules.Count > 1)
            {
                using (ChannelSelectionForm frm = new ChannelSelectionForm(modules.ToArray()))
                {
                    // Set before the dialog opens, so InitialForm treats a null result after this
                    // point as a cancellation.
                    SelectionFormDisplayFlag = true;
                    if (frm.ShowDialog() != DialogResult.OK)
                    {
                        currChannel = null;
                    }
                    else
                    {
                        // Every choice offered is a PressureChannel, so the cast holds for any
                        // selection from this list.
                        currChannel = (PressureChannel)frm.SelectedChannel;
                    }
                }
            }
            if (currChannel == null)
            {
                // read Internal Pressure
                ucInputBox.Mode = 0; // the layout with Fetch beside the input
            }
            return currChannel;
        }
        /// <summary>
        /// Reads the control parameter's name from the device into 64-byte buffers, builds the
        /// Param from that name and then fills in its unit by ref. It returns false if the read
        /// does not succeed or no Param is built; the unit lookup result is not checked.
        /// </summary>
        private bool InitializeControlParam()
        {
            bool result = false;
            T_CaliServiceReq cpReq = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
            T_ParamResponse Readresp = new T_ParamResponse();
            Readresp.m_strName = new byte[64];
            Readresp.m_strValueBuffer = new byte[64];

            if (FieldbusIpcMethod.GetControlParam(ref cpReq, ref Readresp) == (int)FieldbusResultCode.HFCIPC_SUCCESS)
            {
                ControlParam = FieldbusIpcMethod.InitialParam(fieldbusType, cpReq.Address, Readresp.GetName());
                if (ControlParam != null)
                {
                    FieldbusIpcMethod.GetParamUnitEx(fieldbusType, CalInfo.currAddress, ControlParam.strName, ref ControlParam.strUnit);
                    result = true;
                }
            }
            return result;
        }
        /// <summary>
        /// Resolves the parameter's unit by name, falling back to the device's unit id when the
        /// name is unknown and the id is positive. It then converts the value from the trim unit
        /// into that unit, for example from kPa when the parameter is kept in bar. If no unit
        /// resolves, the value is sent unconverted. Both callers ignore the returned bool; failures
        /// surface only as popups.
        /// </summary>
        private bool SetControlPoint(double currentRefValue)
        {
            if (ControlParam == null)
            {
                return false;
            }
            Unit unitOfRef = Units.GetUnitByName(ControlParam.strUnit);
            if (unitOfRef == null)
            {
                LogHelper.WriteDebug(typeof(SensorSpanTrimForm), "SetControlPoint() Units.GetUnitByName Failed:" + ControlParam.strUnit);
                int unitID = 0;
                FieldbusIpcApi.GetParamUnitID(fieldbusType, CalInfo.currAddress, ControlParam.strName, ref unitID);
                if (unitID > 0)
                {
                    unitOfRef = FieldbusUnit.GetUnitById(unitID);
                    LogHelper.WriteDebug(typeof(SensorSpanTrimForm), ControlParam.strName + " unitID : " + unitID.ToString());
                }
            }

            double convResult = currentRefValue;
            if (unitOfRef != null && unitOfRef != FFStandardChannel.ConformTrimUnit)
            {
                FFStandardChannel.ConformTrimUnit.Convert(currentRefValue, unitOfRef, out convResult);
            }

            T_CaliServiceReq serviceReq = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
            T_ParamRequest myReq = new T_ParamRequest(fieldbusType, CalInfo.currAddress, (byte)ParamRequestType.SET, ControlParam.index);
            myReq.SetParamName(ControlParam.strName);
            // The value is sent as text produced by double.ToString(), so it follows the current
            // culture's number format.
            myReq.SetParamValue(convResult.ToString());
            myReq.SetParamUnit(ControlParam.strUnit);
            T_CaliServiceRes serviceRes = new T_CaliServiceRes();

            try
            {
                FieldbusIpcMethod.SetControlPoint(ref serviceReq, ref myReq, ref serviceRes);
                if (serviceRes.rc != 0)
                {
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(serviceRes.GetDetail()), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }

            }

            catch (Exception ex)
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Removing both controls before adding them again keeps repeated calls from stacking
        /// duplicates. The device channel control sits at y 120 and the reference control at y 325.
        /// The hint gets the allowable LRV for an LRV method, the allowable URV otherwise,
        /// formatted with RangeDecimals, followed by the trim unit.
        /// </summary>
        private void SetChannelStyle()
        {
            SuspendLayout();
            Controls.Remove(FFStandardChannel);
            Controls.Remove(refChannelControl);
            if (FFStandardChannel == null)
            {
            }
            else
            {
                FFStandardChannel.Location = new System.Drawing.Point(0, 120);// 120

                Controls.Add(FFStandardChannel);
                if (CalInfo.GetMethodCode() == MethodType.LRV)
                {
                    lblHint.Text += TextFormat.Format(FFStandardChannel.AllowableLrv, FFStandardChannel.RangeDecimals);
                }
                else
                {
                    lblHint.Text += TextFormat.Format(FFStandardChannel.AllowableUrv, FFStandardChannel.RangeDecimals);
                }

                lblHint.Text += " ";
                if (FFStandardChannel.ConformTrimUnit != null)
                    lblHint.Text += FFStandardChannel.ConformTrimUnit.ToString();


                // With no reference control, layout resumes here and nothing more is added.
                if (refChannelControl == null)
                {
                    ResumeLayout();
                    return;
                }
                refChannelControl.Location = new System.Drawing.Point(0, 325); // 120+200
                Controls.Add(refChannelControl);
                ResumeLayout();
            }
        }
        /// <summary>
        /// Invoked when a value is confirmed on the input box's numeric pad, so typed values reach
        /// the device just as fetched ones do.
        /// </summary>
        private void SetControlPointByNumericBoxPad(double currentRefValue)
        {
            SetControlPoint(currentRefValue);
        }
        /// <summary>
        /// Called once at the end of setup and again from the send work item on the FF mode restore
        /// path; failures only show a popup and are not returned to either caller.
        /// </summary>
        private void BeforeSensorTrim()
        {
            T_CaliServiceReq serviceReq = new T_CaliServiceReq(CalInfo.currAddress, CalInfo.FuncNum, fieldbusType);
            T_CaliServiceRes serviceRes = new T_CaliServiceRes();

            try
            {
                FieldbusIpcMethod.BeforeSensorTrim(ref serviceReq, ref serviceRes);
                if (serviceRes.rc != 0)
                {
                    Sound.Error();
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(serviceRes.GetDetail().Trim()), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            catch (Exception ex)
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(ex.Message), ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes only the designer container; the channel controls created at run time
            // belong to Controls once they are added.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.ucInputBox = new SOLVIZA.UI.Components.Components.ucFetchNumericSmallBox();
            this.lblHint = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblInputHint = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblSend = new SOLVIZA.Windows.Forms.ucButton();
            this.btnSend = new SOLVIZA.Windows.Forms.ucButton();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.LeftButtonAndTitle;
            this.titleBar.TabIndex = 30;
            // 
            // lblHint
            // 
            this.lblHint.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Regular);
            this.lblHint.Location = new System.Drawing.Point(5, 563);
            this.lblHint.Size = new System.Drawing.Size(470, 40);
            this.lblHint.Alignment = SOLVIZA.Windows.Forms.Alignment.Left | SOLVIZA.Windows.Forms.Alignment.LeftCenter;
            this.lblHint.Name = "Hint";
            this.lblHint.Text = "Please apply the outside reference : ";
            this.lblHint.Visible = true;

            // 
            // lblInputHint
            // 
            this.lblInputHint.Font = new System.Drawing.Font("Arial", 16F, System.Drawing.FontStyle.Regular);
            this.lblInputHint.Location = new System.Drawing.Point(5, 598);
            this.lblInputHint.Size = new System.Drawing.Size(470, 40);
            this.lblInputHint.Alignment = SOLVIZA.Windows.Forms.Alignment.Left | SOLVIZA.Windows.Forms.Alignment.LeftCenter;
            this.lblInputHint.Name = "InputHint";
            this.lblInputHint.Text = StringsManager.GetString("Fieldbus_Input standard value");
            this.lblInputHint.Visible = true;
            // ucInputBox
            this.ucInputBox.BottomBorder = true;
            this.ucInputBox.Location = new System.Drawing.Point(0, 631);
            this.ucInputBox.Name = "ucInputBox";
            this.ucInputBox.Size = new System.Drawing.Size(480, 90);
            this.ucInputBox.TabIndex = 27;
            this.ucInputBox.Value = double.NaN;
            this.ucInputBox.SetFetchNumericSmallBoxHeight(70);

            // btnSend.

            this.btnSend.Location = new System.Drawing.Point(5, 725);
            this.btnSend.Size = new System.Drawing.Size(470, 70);
            this.btnSend.Alignment = SOLVIZA.Windows.Forms.Alignment.Center | SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.btnSend.ForeColor = System.Drawing.Color.White;
            this.btnSend.Name = "Send";
            this.btnSend.Image = SOLVIZA.Resources.ImagesManager.General.SendNew;

            // lblSend
            this.lblSend.Location = new System.Drawing.Point(10, 723);
            this.lblSend.Size = new System.Drawing.Size(380, 75);
            this.lblSend.Alignment = SOLVIZA.Windows.Forms.Alignment.RightCenter;
            this.lblSend.Name = "lblSend";
            this.lblSend.Image = SOLVIZA.Resources.ImagesManager.General.Send;
            this.lblSend.Visible = false;
            this.lblSend.Parent = this.btnSend;
            this.lblSend.Tapped += new System.EventHandler(this.btnSend_Tapped);
            this.lblSend.BackColor = ThemesManager.Theme.ButtonBackColor;

            //
            // SensorSpanTrimForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucInputBox);
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.lblInputHint);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.lblSend);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SensorTrimProceed";
            this.Text = "SensorTrimProceed";
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
