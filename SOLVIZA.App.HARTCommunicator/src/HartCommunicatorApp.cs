/*
 * Opens the HART communicator. It switches ChannelManager to Hart mode and checks that the
 * electricity module is ready. If no device is connected, it shows the pre-connection dialog. It
 * then branches into manual SDC mode or the calibrator, based on HARTModeSelectForm's choice. An
 * entry flag and HartService.IsHartCommunicatorMode are set on entry. Each exit path clears them
 * and, on most paths, restores ChannelManager's mode from preMode. Any exit without an early
 * return plays the error sound: a repeated call, a caught exception, or manual mode with no online
 * DD device.
 */
using System;
using System.Drawing;
using System.Threading;

using XmasCE.IO.Log;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Base;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.HART;
using SOLVIZA.UI.HART.HartCommunicatorPreConnection;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.App.Base;
using SOLVIZA.Core;
using SOLVIZA.Fieldbus.HART;
using SOLVIZA.UI.Calibrator;
using System.Windows.Forms;

namespace SOLVIZA.App.HARTCommunicator
{
    public class HARTCommunicatorApp : ApplicationBase
    {
        private ManagerMode _preMode = ManagerMode.Measure;

        /// <summary>
        /// 是否正处于HART通讯器功能入口处，用来避免在入口处被双击进入多次的问题
        /// </summary>
        private bool _HartCommunicatorEntryFlag = false;

        public override string AppName
        {
            get { return StringsManager.GetString("SDC_HART_Setup"); }
        }

        public override Image AppImage
        {
            get { return ImagesManager.Application.HartComunicator; }
        }

        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.HartComunicator_Active; }
        }

         public override void Open()
         {
            HartService hartService = HartService.Entity;
            // While a previous Open has not finished, the flag is true and the call drops straight
            // to the error sound at the end.
            if (!_HartCommunicatorEntryFlag)
            {
                // No earlier mode is saved here; every restore reads
                // ChannelManager.Entity.preMode.
                ChannelManager.Entity.Mode = ManagerMode.Hart;

                _HartCommunicatorEntryFlag = true;
                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = true;
                try
                {
                    // The channel type is checked only when StartConnectHartDeviceProcess returns
                    // true, thanks to short-circuit evaluation.
                    if (!StartConnectHartDeviceProcess() || ElectricityM.Entity.CurrentChannel.FunctionType != FunctionType.Hart)
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("LoadHARTChannel_Failed"), StringsManager.GetString("Information_HART_Communicator"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                        _HartCommunicatorEntryFlag = false;
                        SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = false;
                        return;
                    }



                    //在此处添加清空列表的逻辑，目的是任何情况下进入HART通讯器，都会将之前的HSE报警信息清空
                    hartService.AsyncWorker.ClearList();

                    // The pre-connection dialog is shown only when no device is connected;
                    // otherwise the flow goes straight to mode selection.
                    if (!hartService.IsHartConnected)
                    {
                        #region 未连接时打开PreConnection连接页面

                        //在入口实现界面的切换延迟
                        Thread.Sleep(1000);
                        using (HartPreConnectionForm hartPreConnectionForm = new HartPreConnectionForm(true))
                        {
                            var result = hartPreConnectionForm.ShowDialog();
                            // On a non-OK result, background reading of process info restarts if
                            // the channel is still Hart, and then the entry state is undone.
                            if (result != DialogResult.OK)
                            {
                                if (ElectricityM.Entity.CurrentChannel.FunctionType == FunctionType.Hart)
                                    hartService.StartToReadHartProcessInfo();
                                ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                                _HartCommunicatorEntryFlag = false;
                                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = false;
                                return;
                            }
                        }
                        #endregion
                    }
                    using (var selectForm = new HARTModeSelectForm())
                    {
                        if (selectForm.ShowDialog() == DialogResult.OK)
                        {
                            // Index 0 selects manual mode; any other value takes the calibrator
                            // branch.
                            if (selectForm.SelectIndex == 0)// Manual Mode
                            {
                                #region Manual Mode

                                // With no online DD device, nothing inside the try runs. The
                                // common reset after the catch then runs, followed by the error
                                // sound.
                                if (hartService.HART.OnlineHartDDDevice != null)
                                {
                                    // The device is polled again at its stored address. A null
                                    // result or a different identifier means the device changed or
                                    // dropped since the DD was loaded.
                                    var polledDevice = hartService.HART.StartPolling(hartService.HART.OnlineHartDDDevice.PollingAddress);

                                    if (polledDevice == null || !polledDevice.IdentifierInfo.IsEqual(hartService.HART.OnlineHartDDDevice.IdentifierInfo))
                                    {
                                        Sound.Error();
                                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("SDC_Device_Reconnect_Message"), StringsManager.GetString("SDC_Device_Reconnect_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                                        // Clears parameter status and refreshes process info, then
                                        // restarts polling and reading, so background work resumes
                                        // with fresh state before the early return.
                                        hartService.HART.OnlineHartDDDevice.ClearParamStatus();

                                        hartService.FreshProccessInfo();
                                        hartService.StartToPollDevice();
                                        hartService.RestartToReadHart();
                                        ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                                        _HartCommunicatorEntryFlag = false;
                                        SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = false;
                                        return;
                                    }
                                    else
                                    {
                                        #region Manual Mode

                                        // Keeps the current item so it can be restored when the
                                        // SDC is not ready, or in the catch block.
                                        hartService.PreProcessItem = hartService.ProccessItem;
                                        hartService.SetProccessItem(HartProcessItem.SDCReady);
                               
                                        // Background reading is paused before ConnectToSDC. The
                                        // success path below does not resume it.
                                        hartService.PauseToReadHart();
                                        hartService.ConnectToSDC();
                                        // On success only the two flags below are cleared;
                                        // ChannelManager's mode is not restored on this path.
                                        if (hartService.IsSDCReady)
                                        {
                                            hartService.ShowSDCForm();

                                            HartService.Entity.IsHartProcessInfoInitialled = true;
                                        }
                                        else
                                        {
                                            hartService.SetProccessItem(hartService.PreProcessItem);

                                            // The error sound is skipped when ExitLoadDDFlag is
                                            // set.
                                            if (!hartService.ExitLoadDDFlag)
                                                Sound.Error();

                                            ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                                            _HartCommunicatorEntryFlag = false;

                                        }
                                        #endregion
                                    }
                                    // Reached by both outcomes of the SDC attempt; this is the
                                    // only place the success path clears the entry state.
                                    _HartCommunicatorEntryFlag = false;
                                    SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = false;
                                    return;
                                }

                                #endregion
                            }
                            else
                            {
                                #region Calibrator Mode

                                // Calibration mode is set before the calibrator form opens and
                                // replaced by preMode once it closes.
                                ChannelManager.Entity.Mode = ManagerMode.Calibration;
                                //进入HART模式的自动校准功能
                                using (CalibratorForm calibratorForm = new CalibratorForm())
                                {
                                    // The screen locker is enabled only while the calibrator
                                    // dialog is open.
                                    ScreenLocker.Entity.Enabled = true;

                                    // Hands the measure menu the delegate it uses to open HART
                                    // forms from inside the calibrator.
                                    SOLVIZA.UI.Base.Channels.ucMeasureMenu.ShowHartForms = HartFormManager.ShowHartForms;

                                    // Reloads the HART channel with the configuration already held
                                    // for it in ChannelDic.
                                    ChannelManager.Entity.LoadChannel(FunctionType.Hart, ((BaseChannel)ElectricityM.ChannelDic[FunctionType.Hart]).CurrentConfig);

                                    // Re-applies the current process item unchanged.
                                    HartService.Entity.SetProccessItem(HartService.Entity.ProccessItem);

                                    calibratorForm.ShowDialog();

                                    ScreenLocker.Entity.Enabled = false;
                                }
                                ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                                _HartCommunicatorEntryFlag = false;
                                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = false;
                                return;
                                #endregion
                            }
                        }
                        else
                        {
                            // Mode selection was cancelled: state is undone and the current
                            // process item is applied again.
                            ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;

                            _HartCommunicatorEntryFlag = false;
                            SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = false;

                            hartService.SetProccessItem(hartService.ProccessItem);

                            return;
                            
                        }
                    }

                }
                catch (Exception ex)
                {

                    LogHelper.WriteInfo(this.GetType(), string.Format("OnMenuHartCommunicator got exception {0}", ex.ToString()));

                    // PreProcessItem holds the value last saved in manual mode, which may come
                    // from an earlier call.
                    hartService.SetProccessItem(hartService.PreProcessItem);
                }
                // Common reset for the exception path and for manual mode with no online DD
                // device.
                ChannelManager.Entity.Mode = ChannelManager.Entity.preMode;
                _HartCommunicatorEntryFlag = false;
                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.IsHartCommunicatorMode = false;
            }
            Sound.Error();
        }

         /// <summary>
         /// Returns true only when electricity initialization has both finished and succeeded; in
         /// every other case it returns false.
         /// </summary>
         private bool StartConnectHartDeviceProcess()
         {
             bool isFreshDeviceOk = false;
            
             var electricM = ElectricityM.Entity;

             if (ElectricityM.IsElectricityInitializedFinish && ElectricityM.IsElectricityInitializedOk)
             {
                 //有线电子模式下有电子在线并连接
                 return true;
             }
             return isFreshDeviceOk;
         }
    }

}
