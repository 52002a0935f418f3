/*
 * Builds the device's home screen: a panel holding two HART entry buttons above a paged grid of
 * application tiles. The form is added to the shared ucForm list as the foreground form. Tapping a
 * HART button opens a modal flow that puts ChannelManager into a HART mode and walks HartService
 * through checking, connecting, pausing and showing the SDC view. When that dialog returns, the
 * previous mode and process item are put back. Static hooks on SDCManager and ucForm let SDC forms
 * share one status bar and a calibrator view. PowerManager's battery, sleep, resume and shutdown
 * callbacks land here, with low-battery state kept in fields between calls so each warning and the
 * shutdown timer fire once per low-battery episode.
 */
using SOLVIZA.App.Base;
using SOLVIZA.Communication;
using SOLVIZA.Core;
using SOLVIZA.Core.Platform;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Settings;
using SOLVIZA.Documenting;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.RemoteLink;
using SOLVIZA.Resources;
using SOLVIZA.SDC;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Base.CalDD;
using SOLVIZA.UI.Base.Channels;
using SOLVIZA.UI.Calibrator;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Fieldbus;
using SOLVIZA.UI.HART;
using SOLVIZA.UI.HART.HartCommunicatorPreConnection;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SDCModule;
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.OS;
using Timer = System.Windows.Forms.Timer;
using SDCMainForm = SOLVIZA.SDCControls.Forms.SDCMainForm;

namespace SOLVIZA.UI
{
    /// <summary>
    /// Home form. Its constructor wires handlers onto static PowerManager, module and SDCManager
    /// members, so those callbacks reach whichever MainForm was built last.
    /// </summary>
    public class MainForm : SOLVIZA.Windows.Forms.ucWndProcForm
	{
        #region Fields
        private SOLVIZA.Windows.Forms.ucFlipTabControl tabApps;
        private SOLVIZA.Windows.Forms.ucPanel pnl;
        /// <summary>
        /// Holds the calibrator dialog opened from btnCalibrator_Tapped while that dialog is up,
        /// and is null otherwise. OpenCalibrator and CloseCalibratorForm read it to tell whether
        /// the dialog is open.
        /// </summary>
        private CalibratorForm CalibratorForm = null;
        private bool _isFirstShow = false;
        /// <summary>
        /// Guards the HART communicator entry against being entered twice. It is set when the
        /// communicator home dialog opens and cleared when that dialog closes, or when
        /// SearchConnectHartDeviceForm backs out of a cancelled pre-connection.
        /// </summary>
        private bool _HartCommunicatorEntryFlag = false;
        private ucHartOperationInfoButton btnCalDD;
        private ucHartOperationInfoButton btnCommunicatorDD;
        /// <summary>
        /// Polls every 500 ms after load until the form is visible. Only then does battery
        /// monitoring start.
        /// </summary>
        private Timer delayTimer = null;

        /// <summary>
        /// Created on the first shutdown-level battery report and reused afterwards. It is enabled
        /// on each new shutdown alarm and disabled when AC returns or the low state clears.
        /// </summary>
        private Timer lowPowerShutdownTimer = null;
        /// <summary>
        /// The last battery state recorded while the battery was low, compared on the next low
        /// report. These three fields only change while the battery is low, so any change of AC or
        /// battery-ok state during a low spell re-arms the warning.
        /// </summary>
        private bool lastBatteryIsLow = false;
        private bool lastIsACOnline = false;
        private bool lastIsBatteryOk = false;
        /// <summary>
        /// True once the low-energy popup has been shown for the current low spell. A later report
        /// only reaches the shutdown check while this is true.
        /// </summary>
        private bool isBatterAlarmAlramed = false;
        /// <summary>
        /// True once the shutdown sequence has started. It keeps repeated reports from re-disabling
        /// power management and re-running the timer.
        /// </summary>
        private bool isShutdownAlarmed = false;
        /// <summary>
        /// Signalled by the UI-thread delegate in OnPowerToShutdownEvent once the power-off dialog
        /// returns. An AutoResetEvent keeps the signal until one wait takes it, so the waiting
        /// caller resumes whether the dialog finished before or after WaitOne was reached.
        /// </summary>
        private AutoResetEvent powerOffEvent = new AutoResetEvent(false);

        /// <summary>
        /// One fixed id for the SDC synchronizing splash, so the close call in
        /// OnShowHartParamsSynchronizeForm targets the same popup the show call opened.
        /// </summary>
        private Guid _SDCSynchronizingPopupID = Guid.NewGuid();

        private System.ComponentModel.IContainer components = null;
        #endregion Fields

        public MainForm()
        {
            InitializeComponent();
            #region lock
            // The form list and foreground pointer are shared with other ucForm instances, so both
            // are changed under FormListLocker and this form becomes the foreground form before
            // any of its handlers can run.
            lock (SOLVIZA.Windows.Forms.ucForm.FormListLocker)
            {
                SOLVIZA.Windows.Forms.ucForm._ucFormList.Add(this);
                SOLVIZA.Windows.Forms.ucForm._ForegroundForm = this;
            }
            #endregion

            // Layout stays suspended while both HART buttons get their images, texts and handlers
            // and the tab grid is built, then resumes once at the end.
            SuspendLayout();

            #region HttHARTButton
            btnCalDD.SetImage(ImagesManager.Setup.CalDD, ImagesManager.Setup.CalDD_Active);
            btnCalDD.SetTitle(StringsManager.GetString("HART_Automatic_Mode"));
            btnCalDD.SetContent(StringsManager.GetString("Calibaration_Context"));
            btnCalDD.BackgroundImage = ImagesManager.General.HomeHartButtonBackground;
            btnCalDD.BackgroundImageAcitve = ImagesManager.General.HomeHartButtonBackgroundActive;
            btnCalDD.Tapped += new EventHandler(btnCalDD_Tapped);

            btnCommunicatorDD.SetImage(ImagesManager.Application.HartComunicator, ImagesManager.Application.HartComunicator_Active);
            btnCommunicatorDD.SetTitle(StringsManager.GetString("HAR_Manual_Mode"));
            btnCommunicatorDD.SetContent(StringsManager.GetString("Hart_Context"));
            btnCommunicatorDD.BackgroundImage = ImagesManager.General.HomeHartButtonBackground;
            btnCommunicatorDD.BackgroundImageAcitve = ImagesManager.General.HomeHartButtonBackgroundActive;
            btnCommunicatorDD.Tapped += new EventHandler(btnCommunicatorDD_Tapped);
            #endregion HomHARTButton

            // Both modules report into the same handler. OnModuleInitialized checks the finish
            // flags of both, so the waking form is hidden only after the slower of the two
            // reports.
            ElectricityM.OnElectricityMInitialized += new ElectricityM.OnElectricityMInitializedHandle(OnModuleInitialized);
            ElectricityS.OnElectricitySInitialized += new ElectricityS.OnElectricitySInitializedHandle(OnModuleInitialized);

            InterceptHomeKey = true;

            // OnPowerToShutdown is assigned rather than added, so this handler replaces any
            // earlier one. The resume and sleep callbacks are added alongside any others.
            PowerManager.OnPowerToShutdown = new OnPowerToShutdownHandler(OnPowerToShutdownEvent);
            PowerManager.OnPowerResumed += new OnPowerToSleepResumedHandler(this.PowerManager_OnPowerResumed);
            PowerManager.OnPowerToSleeped += new OnPowerToSleepedHandler(this.PowerManager_OnPowerToSleeped);

            // Hooks SDCManager and ucControlCenter to this form's handlers before the tabs are
            // built.
            RegisterHartEvents(true);

            InitialTabApps();
            _isFirstShow = true;
            ResumeLayout();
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
        /// Places the scrolling panel at y 50 with height 358, so it ends at y 408. The
        /// communicator button sits at y 22 and the calibration button at y 198, each 160 tall, so
        /// they end at 182 and 358 inside the panel. The app tabs added later start at y 424 in the
        /// 800-pixel-high client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnl = new SOLVIZA.Windows.Forms.ucPanel();
            this.btnCalDD = new ucHartOperationInfoButton();
            this.btnCommunicatorDD = new ucHartOperationInfoButton();
            this.SuspendLayout();
            // 
            // pnl
            // 
            this.pnl.AutoScroll = true;
            this.pnl.Controls.Add(this.btnCalDD);
            this.pnl.Controls.Add(this.btnCommunicatorDD);
            this.pnl.Location = new System.Drawing.Point(0, 50);
            this.pnl.Name = "pnl";
            this.pnl.Size = new System.Drawing.Size(480, 358);
            // Only now: ucPanel.SuspendLayout reads Handle and so makes the panel's window, which is
            // made at these bounds rather than at a panel's default size and then moved.
            this.pnl.SuspendLayout();
            // 
            // btnCalDD
            // 
            this.btnCalDD.Size = new System.Drawing.Size(404, 160);
            this.btnCalDD.Location = new System.Drawing.Point(38, 198);
            // 
            // btnCommunicatorDD
            // 
            this.btnCommunicatorDD.Size = new System.Drawing.Size(404, 160);
            this.btnCommunicatorDD.Location = new System.Drawing.Point(38, 22);
            this.btnCommunicatorDD.Wrapped = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.pnl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MainForm";
            this.Text = "SOLVIZA";
            this.pnl.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Runs an offline SDC session for a given device identity. The current HART process item
        /// is saved in PreProcessItem, processing is set to NoProcessing while the SDC connection
        /// and form run, and the saved item is put back once ShowSDCForm returns or when SDC was
        /// not ready.
        /// </summary>
        private void OpenHartCommunicatorOfflineForm(DeviceIdentity deviceID)
        {
            var hart = HartService.Entity;

            // Removing before adding keeps one subscription however many times the offline form is
            // opened.
            SDCModule.SDCModule.SDCInstance.SearchConnectHartDeviceEvent -= SearchConnectHartDeviceForm;
            SDCModule.SDCModule.SDCInstance.SearchConnectHartDeviceEvent += SearchConnectHartDeviceForm;


            hart.PreProcessItem = hart.ProccessItem;
            hart.SetProccessItem(HartProcessItem.NoProcessing);
            hart.ConnectToSdcOffline(deviceID);
            if (hart.IsSDCReady)
            {
                hart.ShowSDCForm();
            }
            hart.SetProccessItem(hart.PreProcessItem);
        }

        /// <summary>
        /// Handles SDC's search-and-connect request. It returns false when the HART channel is not
        /// loaded, when the user cancels the pre-connection dialog, when no online device remains,
        /// or on any exception. It returns true with ddInfo holding the online device's
        /// manufacturer, type and revision string once a device is connected.
        /// </summary>
        private bool SearchConnectHartDeviceForm(string uploadFileInfo, ref string ddInfo)
        {
            HartService hart = HartService.Entity;
            try
            {
                // Both modules must have finished initializing successfully, and the current
                // channel must be the HART current channel. Otherwise an error sound plays and a
                // popup is shown.
                if (!(StartConnectHartDeviceProcess() && ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HartCurrentChannel))
                {
                    Sound.Error();
                    UIHelper.UIThread(this, new UIThreadDelegate(delegate()
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("LoadHARTChannel_Failed"), StringsManager.GetString("Information_HART_Communicator"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }), delegate()
                    { });
                    return false;
                }

                // Drops queued HART work before the connection checks start issuing their own
                // requests.
                hart.AsyncWorker.ClearList();

                if (hart.IsHartConnected && hart.HART.OnlineHartDDDevice != null)
                {
                    HartUniversalDevice dev = hart.HART.OnlineHartDDDevice;
                    UniqueIdentifier data = dev.IdentifierInfo;
                    int device_type = data.Device_Type;
                    // Outside HART revision 7, a device type above 255 is cut to its low byte. For
                    // example, manufacturer 0x26, type 0x2612 and revision 3 give device_type
                    // 0x12, and the string "000026_0012_03".
                    if (data.Universal_Revision != HARTRev.Version7 && data.Device_Type > 255)
                        device_type = device_type & 255;
                    ddInfo = string.Format("{0:X6}_{1:X4}_{2:X2}", data.Manufacture_ID, device_type, data.Device_Revision);
                }

                // When ddInfo matches the uploaded file's id, the pre-connection dialog is
                // skipped. That covers both a match with the connected device and the caller
                // passing an equal value when nothing is connected.
                if (ddInfo != uploadFileInfo)
                {
                    using (SDCHartPreConnectionForm sdcConnectionForm = new SDCHartPreConnectionForm(true))
                    {
                        // A cancelled pre-connection restarts HART process reading if the HART
                        // channel is current, restores the channel mode, and clears the
                        // communicator flags that btnCommunicatorDD_Tapped set.
                        if (System.Windows.Forms.DialogResult.OK != sdcConnectionForm.ShowDialog())
                        {
                            if (ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HartCurrentChannel)
                                hart.StartToReadHartProcessInfo();
                            ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                            _HartCommunicatorEntryFlag = false;
                            HartService.Entity.IsHartCommunicatorMode = false;
                        	return false;
                        }
                    }
                }

                // Reads the identity again after the dialog, because the dialog may have connected
                // a different device. Reading is paused before the identity goes back to SDC.
                if (hart.HART.OnlineHartDDDevice != null)
                {
                    hart.PauseToReadHart();
                    HartUniversalDevice dev = hart.HART.OnlineHartDDDevice;
                    UniqueIdentifier data = dev.IdentifierInfo;
                    int device_type = data.Device_Type;
                    if (data.Universal_Revision != HARTRev.Version7 && data.Device_Type > 255)
                        device_type = device_type & 255;
                    ddInfo = string.Format("{0:X6}_{1:X4}_{2:X2}", data.Manufacture_ID, device_type, data.Device_Revision);
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(this.GetType(), string.Format("SearchConnectHartDeviceForm got exception {0}", ex.ToString()));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the online SDC session. It checks the HART channel, offers the pre-connection
        /// dialog when nothing is connected, asks before going on without a DD, and re-polls to
        /// confirm the same device still answers. Then it connects SDC with processing turned off.
        /// </summary>
        private void OpenHartCommunicatorOnlineForm()
        {
            var hart = HartService.Entity;
            try
            {
                if (!(StartConnectHartDeviceProcess() && ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HartCurrentChannel))
                {
                    Sound.Error();
                    UIHelper.UIThread(this, new UIThreadDelegate(delegate()
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("LoadHARTChannel_Failed"), StringsManager.GetString("Information_HART_Communicator"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }), delegate()
                    { });
                    return;
                }

                hart.AsyncWorker.ClearList();

                // Shows the pre-connection dialog only when HART is not connected and there is no
                // online DD device. Cancelling it resumes process-info reading on the HART channel
                // and leaves.
                if (!(hart.IsHartConnected) && hart.HART.OnlineHartDDDevice == null)
                {
					Thread.Sleep(100);
                    using (var form = new HartPreConnectionForm(true))
                    {
                        if (System.Windows.Forms.DialogResult.OK != form.ShowDialog())
                        {
                            if (ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HartCurrentChannel)
                                hart.StartToReadHartProcessInfo();
                            return;
                        }
                    }
                }

                string iconTemp = null, promptTemp = null;
                // IsSDCDDExists hands back the prompt and icon texts to show when no DD is found.
                // Answering Cancel ends the flow there.
                if (!HartService.Entity.IsSDCDDExists(out iconTemp, out promptTemp))
                {
                    if (System.Windows.Forms.DialogResult.Cancel == GlobalPopupManager.ShowMessagePopup(promptTemp, iconTemp, MessageBoxButtons.OKCancel, MessageBoxIcon.Question))
                    {
                        return;
                    }
                }

                if (hart.HART.OnlineHartDDDevice != null)
                {
                    // Polls the device's stored address again. A missing reply or a different
                    // identity means the device was swapped or lost, so its parameter status and
                    // the connected list are cleared and polling and reading restart before the
                    // function returns.
                    var hartNewDev = hart.HART.StartPolling(hart.HART.OnlineHartDDDevice.PollingAddress);
                    if (hartNewDev == null || !hartNewDev.IdentifierInfo.IsEqual(hart.HART.OnlineHartDDDevice.IdentifierInfo))
                    {
                        Sound.Error();
                        UIHelper.UIThread(this, new UIThreadDelegate(delegate()
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("SDC_Device_Reconnect_Message"), StringsManager.GetString("SDC_Device_Reconnect_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }), delegate()
                        { });
                        hart.HART.OnlineHartDDDevice.ClearParamStatus();
                        hart.FreshProccessInfo();
                        hart.HART.ClearAllConnectedDevices();
                        hart.StartToPollDevice();
                        hart.RestartToReadHart();
                        return;
                    }

                    // Saves the current process item and turns processing off while SDC holds the
                    // link. It is restored only when SDC is not ready. On success
                    // IsHartProcessInfoInitialled is set.
                    hart.PreProcessItem = hart.ProccessItem;
                    hart.SetProccessItem(HartProcessItem.NoProcessing);
                    hart.PauseToReadHart();
                    hart.ConnectToSDC();
                    if (hart.IsSDCReady)
                    {
                        hart.ShowSDCForm();
                        HartService.Entity.IsHartProcessInfoInitialled = true;
                    }
                    else
                    {
                        hart.SetProccessItem(hart.PreProcessItem);
                        // The error sound is skipped when the DD load was exited on purpose, as
                        // ExitLoadDDFlag reports.
                        if (!hart.ExitLoadDDFlag)
                        {
                            Sound.Error();
                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(this.GetType(), string.Format("OnMenuHartCommunicator got exception {0}", ex.ToString()));
                hart.SetProccessItem(hart.PreProcessItem);
            }
        }

        /// <summary>
        /// Switches to communicator mode and shows the SDC home dialog modally, routing its online
        /// and offline requests to the two OpenHartCommunicator methods. When the dialog closes it
        /// restores preMode and clears the flags. A tap while the flag is still set only plays an
        /// error sound.
        /// </summary>
        private void btnCommunicatorDD_Tapped(object sender, EventArgs e)
        {
            if (!_HartCommunicatorEntryFlag)
            {
                ChannelManager.Entity.Mode = ManagerMode.HartCommuniator;
                _HartCommunicatorEntryFlag = true;
                HartService.Entity.IsHartCommunicatorMode = true;
                SDCManager.ExitSdcMainFormFlag = true;

                using (SOLVIZA.SDC.SDCMainHomeForm sdcMainHomeForm = new SOLVIZA.SDC.SDCMainHomeForm())
                {
                    sdcMainHomeForm.OpenOnlineFormEvent -= OpenHartCommunicatorOnlineForm;
                    sdcMainHomeForm.OpenOnlineFormEvent += OpenHartCommunicatorOnlineForm;

                    sdcMainHomeForm.OpenOfflineFormEvent -= OpenHartCommunicatorOfflineForm;
                    sdcMainHomeForm.OpenOfflineFormEvent += OpenHartCommunicatorOfflineForm;

                    sdcMainHomeForm.ShowDialog();
                }
                _HartCommunicatorEntryFlag = false;
                ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                HartService.Entity.IsHartCommunicatorMode = false;
            }
            else
                Sound.Error();
        }

        /// <summary>
        /// Loads the HART current channel with its current config and shows the automatic
        /// calibration dialog with the screen locker on. Afterwards it clears queued HART work and
        /// sets the mode back to Normal. Exceptions are only logged.
        /// </summary>
        private void btnCalDD_Tapped(object sender, EventArgs e)
        {
            try
            {
                ChannelManager.Entity.Mode = ManagerMode.HartAutomatic;
                using (ucCalDDForm frm = new ucCalDDForm())
                {
                    ScreenLocker.Entity.Enabled = true;

                    CalDDUtils.Entity.ShowHartForms = HartFormManager.ShowHartForms;
                    ChannelManager.Entity.LoadChannel(FunctionType.HartCurrentChannel, ElectricityM.ChannelDic[FunctionType.HartCurrentChannel].CurrentConfig);
                    // Re-applies the current process item after the channel load.
                    HartService.Entity.SetProccessItem(HartService.Entity.ProccessItem);
                    frm.ShowDialog();

                    HartService.Entity.AsyncWorker.ClearList();
                    ScreenLocker.Entity.Enabled = false;

                    CalibratorForm = null;
                }
                ChannelManager.Entity.Mode = ManagerMode.Normal;
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(this.GetType(), ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Closes the start-up splash by giving it a Cancel result on its own thread, then clears
        /// its singleton. The delay timer is created only once, even if OnLoad ran again.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UIHelper.UIThread(StartingUpForm.Entity, delegate()
            {
                StartingUpForm.Entity.DialogResult = DialogResult.Cancel;
                StartingUpForm.Entity = null;
            });
            #region Set as last form to accept touch

            if (delayTimer == null)
            {
                delayTimer = new Timer();
                delayTimer.Interval = 500;
                delayTimer.Tick += new EventHandler(tmr_Tick);
                delayTimer.Enabled = true;
            }

            #endregion

            base.OnLoad(e);
        }

        /// <summary>
        /// Stops and disposes the delay timer on the first tick where the form is visible. It then
        /// subscribes to battery changes and runs the handler once with the current BatteryInfo, so
        /// a battery that is already low is handled at start-up.
        /// </summary>
        private void tmr_Tick(object sender, EventArgs e)
        {
            if (Visible)
            {
                delayTimer.Enabled = false;
                delayTimer.Dispose();
                delayTimer = null;

                PowerManager.OnBatteryStatusInfoChanged += new OnBatteryStatusInfoChangedHandler(PowerManager_OnBatteryStatusInfoChanged);
                PowerManager_OnBatteryStatusInfoChanged(null, PowerManager.BatteryInfo);

            }
        }

        #region Initialize

        /// <summary>
        /// Lays out Applications.Apps six per page in 2 rows of 3. With 7 apps, 7 % 6 = 1 gives 2
        /// pages, and the second page holds one tile. Columns sit at x 22, 174 and 326 with
        /// 132-pixel-wide buttons, and rows at y 0 and 173. The tab control fills y 424 to 800.
        /// </summary>
        private void InitialTabApps()
        {
            tabApps = new SOLVIZA.Windows.Forms.ucFlipTabControl();
            tabApps.Size = new System.Drawing.Size(480, 376);
            tabApps.Location = new System.Drawing.Point(0, 800 - 376);
            tabApps.Parent = this;
            tabApps.FooterHeight = 30;

            int appsCount = Applications.Apps.Count;
            int tabCount = appsCount % 6 == 0 ? appsCount / 6 : (appsCount / 6) + 1;
            int index = 0;
            for (int i = 0; i < tabCount; i++)
            {
                SOLVIZA.Windows.Forms.ucFlipTabPage tabPage = new SOLVIZA.Windows.Forms.ucFlipTabPage();
                tabApps.Controls.Add(tabPage);
                for (int j = 0; j < 2; j++)
                {
                    for (int k = 0; k < 3 && index < appsCount; k++)
                    {
                        try
                        {
                            SOLVIZA.Windows.Forms.ucButton button = new SOLVIZA.Windows.Forms.ucButton();
                            button.Text = Applications.Apps[index].AppName;
                            button.Image = Applications.Apps[index].AppImage;
                            button.TransParent = true;
                            button.Font = new Font("Lucida Sans Unicode", 16f, System.Drawing.FontStyle.Bold);
                            button.ActiveImage = Applications.Apps[index].AppActiveImage;
                            button.Alignment = SOLVIZA.Windows.Forms.Alignment.TopCenter;
                            button.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
                            button.TextHeight = 70;
                            button.Size = new System.Drawing.Size(132, 173);
                            button.Location = new System.Drawing.Point((22 + k * 152), j * 173);
                            // The app object rides on the button so btnApp_Tapped can find it from
                            // the sender.
                            button.BindingObject = Applications.Apps[index];
                            button.Parent = tabPage;
                            button.Tapped += new EventHandler(btnApp_Tapped);
                            index++;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteDebug(typeof(MainForm), ex.StackTrace);
                            // The index still moves on when a button fails, so the failing app is
                            // skipped instead of being retried in the same slot.
                            index++;
                        }
                    }
                }
            }
            tabApps.SelectedIndex = 0;
        }

        #endregion Initialize

        #region Event handle
        /// <summary>
        /// Opens the app bound to the tapped tile. Anything other than an IApplication binding is
        /// ignored, and exceptions from Open are logged.
        /// </summary>
        private void btnApp_Tapped(object sender, EventArgs e)
        {
            try
            {
                IApplication item = (sender as SOLVIZA.Windows.Forms.ucButton).BindingObject as IApplication;
                if (item != null)
                {
                    item.Open();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(typeof(MainForm), "APP:--" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Entry point for opening the calibrator from outside the UI thread. It runs
        /// btnCalibrator_Tapped on this form only when no calibrator dialog is currently recorded.
        /// </summary>
        public void OpenCalibrator()
        {
            if (CalibratorForm == null)
            {
                UIHelper.UIThread(this, delegate()
                {
                    btnCalibrator_Tapped(null, null);
                }, null);                
            }
        }

        /// <summary>
        /// Ends the open calibrator dialog by giving it a Cancel result. The field is checked again
        /// inside the delegate because the dialog may have closed before the delegate ran.
        /// </summary>
        public void CloseCalibratorForm()
        {
            if (CalibratorForm != null)
            {
                UIHelper.UIThread(this, delegate()
                {
                    if (CalibratorForm != null)
                        CalibratorForm.DialogResult = DialogResult.Cancel;
                }, null);
            }
        }

        /// <summary>
        /// Shows the measurement calibrator modally in Measure mode with the screen locker on. It
        /// hands the menu its HART and fieldbus form openers and starts HART process reading when
        /// the HART channel is current. On close or on error it clears the form reference, unlocks
        /// the screen and returns to Normal mode.
        /// </summary>
        private void btnCalibrator_Tapped(object sender, EventArgs e)
        {
            try
            {
                ChannelManager.Entity.Mode = ManagerMode.Measure;
                using (var frm = new CalibratorForm())
                {
                    ScreenLocker.Entity.Enabled = true;
                    CalibratorForm = frm;

                    ucMeasureMenu.ShowHartForms = HartFormManager.ShowHartForms;
                    ucMeasureMenu.ShowFFPAForms = FieldbusFormManager.ShowFieldbusForms;
                    if (ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.HartCurrentChannel)
                        HartService.Entity.StartToReadHartProcessInfo();
                    frm.ShowDialog();

                    HartService.Entity.AsyncWorker.ClearList();
                    ScreenLocker.Entity.Enabled = false;

                    CalibratorForm = null;
                }
                ChannelManager.Entity.Mode = ManagerMode.Normal;
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(typeof(int), ex.Message + ex.StackTrace);
                CalibratorForm = null;
                ScreenLocker.Entity.Enabled = false;
                ChannelManager.Entity.Mode = ManagerMode.Normal;
            }
        }

        /// <summary>
        /// Shows the data manager dialog modally and disposes it afterwards. Errors are logged with
        /// a DATAM prefix.
        /// </summary>
        private void btnDataManager_Tapped(object sender, EventArgs e)
        {
            try
            {
                using (DataManagerForm dataform = new DataManagerForm())
                {
                    dataform.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(typeof(MainForm), "DATAM:--" + ex.Message + ex.StackTrace);
            }
        }

        
        /// <summary>
        /// True only when the electricity module has both finished initializing and initialized
        /// successfully.
        /// </summary>
        private bool StartConnectHartDeviceProcess()
        {
            bool bResult = false;
            ElectricityM M = ElectricityM.Entity;
            if (!ElectricityM.IsElectricityInitializedFinish ||
                !ElectricityM.IsElectricityInitializedOk)
            {
                return bResult;
            }
			return true;
        }

        /// <summary>
        /// Runs on the UI thread. The first qualifying low report (AC off, battery ok, low) plays a
        /// prompt and shows a warning. A later one at or under the shutdown limit disables power
        /// management, starts a 120-second timer and ticks it at once. When the battery is no
        /// longer both low and off AC, the alarms are cleared, power management comes back on and
        /// the timer stops.
        /// </summary>
        void PowerManager_OnBatteryStatusInfoChanged(object sender, BatteryStatusInfo batteryStatus)
        {
            UIHelper.UIThreadSafe(this, delegate()
            {

                try
                {
                    bool isLow = PowerManager.IsBatteryLowPower(batteryStatus);

                    if (isLow)
                    {
                        // Resets the warning whenever the low state, AC state or battery-ok state
                        // differs from what was last recorded, so a changed situation warns again.
                        if (lastBatteryIsLow != isLow || lastIsACOnline != batteryStatus.IsACOnline || lastIsBatteryOk != batteryStatus.IsBatteryOk)
                        {
                            isBatterAlarmAlramed = false;
                            lastBatteryIsLow = isLow;
                            lastIsACOnline = batteryStatus.IsACOnline;
                            lastIsBatteryOk = batteryStatus.IsBatteryOk;
                        }
                    }


                    // battery is Low
                    if (!batteryStatus.IsACOnline && batteryStatus.IsBatteryOk && isLow)
                    {

                        // Because of the else-if, shutdown is never checked on the report that
                        // shows the warning. It starts on a following report.
                        if (!isBatterAlarmAlramed)
                        {
                            isBatterAlarmAlramed = true;
                            
                            Sound.Prompt();
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Battery_Msg_LowEnergy"), StringsManager.GetString("Battery_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else if (PowerManager.IsBatteryShutDownLimit(batteryStatus))
                        {
                            if (!isShutdownAlarmed)
                            {
                                isShutdownAlarmed = true;

                                PowerManager.SetPowerManagerEnabled(false);

                                if (lowPowerShutdownTimer == null)
                                {
                                    lowPowerShutdownTimer = new Timer();
                                    lowPowerShutdownTimer.Interval = 1000 * 120;
                                    lowPowerShutdownTimer.Tick += new EventHandler(lowPowerShutdownTimer_Tick);
                                }
                                lowPowerShutdownTimer.Enabled = true;
                                // The direct call runs the shutdown check at once instead of
                                // waiting 120 seconds for the first tick.
                                lowPowerShutdownTimer_Tick(null, new EventArgs());
                            }
                        }
                    }// battery is Low
                    else if (isBatterAlarmAlramed && !(!batteryStatus.IsACOnline && isLow))
                    {
                        isBatterAlarmAlramed = false;
                        isShutdownAlarmed = false;
                        PowerManager.SetPowerManagerEnabled(true);

                        if (lowPowerShutdownTimer != null)
                            lowPowerShutdownTimer.Enabled = false;
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.WriteError(typeof(MainForm), "@@PowerManager_OnBatteryStatusInfoChanged@@ -- " + ex.Message + ex.StackTrace);
                }

            });
        }

        /// <summary>
        /// Calls PowerManager's power-off callback on each tick while AC stays offline. When AC
        /// comes back online, the timer is turned off instead.
        /// </summary>
        private void lowPowerShutdownTimer_Tick(object sender, EventArgs e)
        {
            if (!PowerManager.BatteryInfo.IsACOnline)
                PowerManager.PowerOffTimerCallback(null);
            else
                lowPowerShutdownTimer.Enabled = false;
        }

        /// <summary>
        /// Called by PowerManager to ask whether to power off. It shows PowerOffWaitingForm on the
        /// UI thread with touch on, waits for that dialog through powerOffEvent, and reports true
        /// only for an OK result.
        /// </summary>
        private void OnPowerToShutdownEvent(out bool bpowerOff)
        {
            Sound.Touch();

            DialogResult result = DialogResult.None;
            UIHelper.UIThread(this, delegate()
            {
                Utils.TouchEnabled = true;
                result = PowerOffWaitingForm.Show();

                powerOffEvent.Set();
            });
            powerOffEvent.WaitOne();

            bpowerOff = result == DialogResult.OK ? true : false;
        }

        /// <summary>
        /// The bInitOk argument is not read. The waking form is hidden as soon as both modules
        /// report finished, whether or not they succeeded.
        /// </summary>
        void OnModuleInitialized(bool bInitOk)
        {
            if (ElectricityM.IsElectricityInitializedFinish
                && ElectricityS.IsElectricityInitializedFinish)
            {
                UIHelper.UIThread(this, delegate()
                {
                    WakingUpForm.Entity.Hide();
                });
            }
        }

        /// <summary>
        /// Shows the waking form, then wakes the external pressure modules, ElectricityS and
        /// ElectricityM in that order, and restores the backlight to the saved brightness.
        /// OnModuleInitialized hides the waking form once both modules report finished. bIntoSleep
        /// stays false.
        /// </summary>
        private void PowerManager_OnPowerResumed(out bool bIntoSleep)
        {
            UIHelper.UIThread(this, delegate()
            {
                WakingUpForm.Entity.Show();
            });

            SOLVIZA.Module.Pressure.ExternalModules.WakeUp();

            ElectricityS.WakeUp();
            ElectricityM.WakeUp();

            #region User Done

            BackLight.SetBackLightPercent(SystemSettings.Brightness);

            #endregion

            bIntoSleep = false;

        }

        /// <summary>
        /// Puts the external pressure modules and both electricity modules to sleep, turns touch
        /// off on the UI thread, switches the backlight off and reports true through bIntoSleep.
        /// </summary>
        private void PowerManager_OnPowerToSleeped(out bool bIntoSleep)
        {
            #region User Work Do

            SOLVIZA.Module.Pressure.ExternalModules.PowerSleep();

            ElectricityS.PowerSleep();
            ElectricityM.PowerSleep();

            #endregion


            UIHelper.UIThread(this, delegate()
            {
                Utils.TouchEnabled = false;
            }, delegate()
            {
            });

            BackLight.SetBackLightOff();

            bIntoSleep = true;
        }

        #endregion

        #region RegisterHartEvents

        /// <summary>
        /// Registering sets the SDC show-dialog and copy hooks by assignment, replacing earlier
        /// ones. The z-order and synchronize events are removed before being added so each has a
        /// single subscription. Unregistering clears the assigned hooks and removes the synchronize
        /// handler.
        /// </summary>
        protected void RegisterHartEvents(bool isRegister)
        {
            if (true == isRegister)
            {
                SOLVIZA.SDC.SDCManager.OnRegisterSDCMainformShowDialog = new OnRegisterSDCMainformShowDialogEventHandler(OnSDCMainformShowDialog);
                SOLVIZA.SDC.SDCManager.OnZOrderChangedEvent -= new OnZOrderChangedEventHandler(OnZOrderChanged);
                SOLVIZA.SDC.SDCManager.OnZOrderChangedEvent += new OnZOrderChangedEventHandler(OnZOrderChanged);

                SOLVIZA.SDC.SDCManager.OnSynchronizeXmlHartParams -= new OnSynchronizeXmlHartParamsEventHandler(OnShowHartParamsSynchronizeForm);
                SOLVIZA.SDC.SDCManager.OnSynchronizeXmlHartParams += new OnSynchronizeXmlHartParamsEventHandler(OnShowHartParamsSynchronizeForm);

                SOLVIZA.UI.Base.ucControlCenter.OnGetItemValueText = new OnGetItemValueTextEventHandler(OnCopyValueText);
                SOLVIZA.UI.Base.ucControlCenter.OnGetSupportCopy = new OnGetSupportCopyEventHandler(OnGetIsSupportCopy);
            }
            else
            {
                SOLVIZA.SDC.SDCManager.OnRegisterSDCMainformShowDialog = null;
                SOLVIZA.SDC.SDCManager.OnSynchronizeXmlHartParams -= new OnSynchronizeXmlHartParamsEventHandler(OnShowHartParamsSynchronizeForm);

                SOLVIZA.UI.Base.ucControlCenter.OnGetItemValueText = null;
                SOLVIZA.UI.Base.ucControlCenter.OnGetSupportCopy = null;
            }
        }

        /// <summary>
        /// Calibrator view that SDC opens through OnZOrderChanged. It is kept separate from the
        /// instance CalibratorForm field used by the home screen's calibrator.
        /// </summary>
        private static CalibratorForm calibratorForm = null;
        /// <summary>
        /// On register, it routes ucForm activation and closing to the status-bar handlers below.
        /// On unregister, it closes and disposes any SDC calibrator view on that view's thread,
        /// removes both handlers, and disposes the SDC status bar if one was created.
        /// </summary>
        public static void OnSDCMainformShowDialog(bool isRegister)
        {
            if (true == isRegister)
            {
                SOLVIZA.Windows.Forms.ucForm.OnSDCucFormActivated = new SOLVIZA.Windows.Forms.ucForm.OnucFormActivatedEventHandler(OnSDCucFormActivated);
                SOLVIZA.Windows.Forms.ucForm.OnSDCucFormClosing = new SOLVIZA.Windows.Forms.ucForm.OnucFormClosingEventHandler(OnSDCucFormClosing);
            }
            else
            {
                if (null != calibratorForm)
                {
                    UIHelper.UIThread(calibratorForm, delegate()
                    {

                        calibratorForm.DialogResult = DialogResult.OK;
                        calibratorForm.Dispose();
                        calibratorForm = null;
                    }, delegate()
                    { });
                }

                SOLVIZA.Windows.Forms.ucForm.OnSDCucFormActivated = null;
                SOLVIZA.Windows.Forms.ucForm.OnSDCucFormClosing = null;
                if (true == SOLVIZA.UI.Base.ucStatusBar.SDCStatusBarCreated)
                    SOLVIZA.UI.Base.ucStatusBar.SDCEntity.Dispose();
            }
        }

        /// <summary>
        /// Moves the one shared SDC status bar onto the activated form and loads that form's
        /// keyboard functions for its StatusBarRow.
        /// </summary>
        private static void OnSDCucFormActivated(SOLVIZA.Windows.Forms.ucForm form)
        {
            SOLVIZA.UI.Base.ucStatusBar.SDCEntity.ResetFormKeyboardFunctions();
            SOLVIZA.UI.Base.ucStatusBar.SDCEntity.Parent = form;
            SOLVIZA.UI.Base.ucStatusBar.SDCEntity.SetKeyboardFunctions(form.StatusBarRow, 0);
        }

        /// <summary>
        /// Hands the shared status bar back to the nearest earlier form that shows it, searching
        /// from the second-to-last entry of SDCFormList down to the first. With [A shown, B hidden,
        /// C closing], B is skipped and A gets the bar. With one form or none, the parent is left
        /// as it is.
        /// </summary>
        private static void OnSDCucFormClosing(SOLVIZA.Windows.Forms.ucForm form)
        {
            SOLVIZA.UI.Base.ucStatusBar.SDCEntity.ResetFormKeyboardFunctions();
            System.Collections.Generic.List<SOLVIZA.Windows.Forms.ucForm> formsList = SOLVIZA.UI.Components.ucThreadForm.SDCFormList;
            if (formsList.Count > 1)
            {
                for (int i = formsList.Count - 2; i >= 0; i--)
                {
                    if (true == formsList[i].SDCStatusBarVisible)
                    {
                        SOLVIZA.UI.Base.ucStatusBar.SDCEntity.Parent = formsList[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Copy is reported as supported only while an SDC base form has set its copy handler.
        /// </summary>
        protected bool OnGetIsSupportCopy()
        {
            return (null == ucHFCSDCBaseForm.OnCopyValueText) ? false : true;
        }

        /// <summary>
        /// Passes the text to the SDC base form's copy handler and returns its result. It returns
        /// false when no handler is set.
        /// </summary>
        protected bool OnCopyValueText(string valueText)
        {
            bool isSucc = false;
            if (null != ucHFCSDCBaseForm.OnCopyValueText)
            {
                isSucc = ucHFCSDCBaseForm.OnCopyValueText.Invoke(valueText);
            }

            return isSucc;
        }

        /// <summary>
        /// Leaves SDC display and switches to communicator mode. When no SDC calibrator view
        /// exists, one is created, given a back image and shown modally, then disposed and cleared
        /// when it closes. When one already exists, the last form in ucFormList is made foreground
        /// and activated instead.
        /// </summary>
        protected void OnZOrderChanged()
        {
            bool createCalForm = true;
            SDCMainForm.IsShowingSDC = false;
            ChannelManager.Entity.Mode = ManagerMode.HartCommuniator;
            if (null == calibratorForm)
            {
                calibratorForm = new CalibratorForm();
                createCalForm = false;
            }
            calibratorForm.titleBar.LeftButton.Image = ImagesManager.General.Back;
            if (false == createCalForm)
            {
                calibratorForm.ShowDialog();
                if (null != calibratorForm)
                {
                    calibratorForm.Dispose();
                    calibratorForm = null;
                }
            }
            else
            {
                SOLVIZA.Windows.Forms.ucForm._ForegroundForm = SOLVIZA.Windows.Forms.ucForm.ucFormList.Last<SOLVIZA.Windows.Forms.ucForm>();
                LogHelper.WriteDebug(typeof(MainForm), SOLVIZA.Windows.Forms.ucForm._ForegroundForm.Name);
                SOLVIZA.Windows.Forms.GraphicsHelper.Activate(SOLVIZA.Windows.Forms.ucForm._ForegroundForm);

            }
        }

        /// <summary>
        /// Returns to SDC on the SDC main form's own thread. It makes the last SDC form foreground,
        /// activates it and marks SDC as showing again. When no runtime SDC main form exists, it
        /// only logs an error.
        /// </summary>
        protected void BackToSDC(object sender, EventArgs e)
        {
            SDCMainForm sdcMainForm = SDCMainForm.SDCMainFormInstanceRunTime;

            if (sdcMainForm != null)
            {

                sdcMainForm.Invoke(new SOLVIZA.SDCControls.Forms.MethodInvoker(delegate()
                {

                    SOLVIZA.Windows.Forms.ucForm._ForegroundForm = SOLVIZA.UI.Components.ucThreadForm.SDCFormList.Last<SOLVIZA.Windows.Forms.ucForm>();
                    SOLVIZA.Windows.Forms.GraphicsHelper.Activate(SOLVIZA.Windows.Forms.ucForm._ForegroundForm);
                    SDCMainForm.IsShowingSDC = true;
                }));

            }
            else
            {
                LogHelper.WriteError(this.GetType(), "SDCMainform is null in BackToSDC");
            }
        }

        /// <summary>
        /// Shows a splash while HART parameters sync with SDC. When syncing ends, it restores the
        /// channel manager's previous mode and closes that splash.
        /// </summary>
        public void OnShowHartParamsSynchronizeForm(bool isSynchronizing)
        {
            if (isSynchronizing)
            {
                GlobalPopupManager.ShowSplashingPopup(_SDCSynchronizingPopupID, StringsManager.GetString("SDC_Synchronizing"), StringsManager.GetString("HART"));
            }
            else
            {
                SOLVIZA.UI.Base.ChannelManager.Entity.Mode = SOLVIZA.UI.Base.ChannelManager.Entity.preMode;
                GlobalPopupManager.CloseSplashingPopup(_SDCSynchronizingPopupID);
            }
        }

        #endregion

        /// <summary>
        /// Opens the app of that name as its tile on the home screen does (SCPI).
        /// </summary>
        public void StartApp(string appName)
        {
            // The first app whose name equals appName exactly is opened. No match does nothing.
            foreach (IApplication app in Applications.Apps)
            {
                if (app.AppName == appName)
                {
                    app.Open();
                    return;
                }
            }
        }
    }
}
