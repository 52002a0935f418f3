/*
 * Represents the fieldbus module as an external channel that holds two inner channels, PA and FF,
 * and runs its lifecycle through the IExternalChannel members. DoInitialize resets the hardware
 * and reads the versions and serial number. DoConnect selects the FF channel and subscribes to
 * both channels. DoOnlineWork polls for presence, and DoOfflineWork tears the shared
 * FieldbusService state down again. Most hardware work goes through the static FieldbusService,
 * FieldbusIpcComm and FieldbusIpcApi members rather than a dispatcher. Process value changes from
 * either inner channel are re-raised as the module's own event, and OnModuleStatusChanged fires
 * only when the status really changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using XmasCE.Comm.Dispatcher;
using XmasCE.Application.Core;
using SOLVIZA.Resources;
using System.Drawing;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ExternalModules.Fieldbus;
using XmasCE.Protocols.Universal;
using XmasCE.Comm.Core;
using XmasCE.IO.Log;
using SOLVIZA.Core.Settings;
using XmasCE.Comm;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.Fieldbus
{
    public class FieldbusModule : SOLVIZA.Module.Base.IModule, IExternalChannel
    {
        public event OnModuleStatusChangedEventHandler OnModuleStatusChanged;

        public const int RunningBaudRate = 115200;
        
        public SOLVIZA.Module.Base.ModuleType ModuleType { get { return Base.ModuleType.Fieldbus; } }

        /// <summary>
        /// 为兼容本项目，暂写完
        /// </summary>
        public IDispatcher Dispatcher { get { return null; } }

        private string name;
        /// <summary>
        /// 现场总线名称：SOLVIZA4420-FF
        /// </summary>
        public string Name { get { return name; } }


        public Image Image { get { return null; } }
        private string sn;
        public string SN { get { return sn; } }  //fieldbus module pc

        private iVersion swVersion;
        public iVersion SWVersion { get { return swVersion; } set { swVersion = value; } }

        private iVersion hwVersion;
        public iVersion HWVersion { get { return hwVersion; } }

        private SOLVIZA.Module.Base.ModuleStatus moduleStatus;
        public Module.Base.ModuleStatus ModuleStatus
        {
            get
            {
                return moduleStatus;
            }
            protected set
            {
                // Assigning the current status again is ignored, so subscribers see one event per
                // real transition.
                if (moduleStatus == value)
                    return;

                moduleStatus = value;

                if (OnModuleStatusChanged != null)
                    OnModuleStatusChanged(this, value);
            }
        }


        private ExtNumberType Number = ExtNumberType.ExtA;

        /// <summary>
        /// Builds a new array from the dictionary values on every read.
        /// </summary>
        public IChannel[]  Channels { get { return ChannelDic.Values.ToArray(); } }

        /// <summary>
        /// Holds only the PA and FF channels created in the constructor. LoadChannel and
        /// RegisterModule index it directly, so any other FunctionType throws KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<FunctionType, FieldbusChannel> ChannelDic;


        /// <summary>
        /// Only Ready counts as online; every other status, including the initial -1 value, reports
        /// false.
        /// </summary>
        public bool IsOnline { get { return ModuleStatus == Base.ModuleStatus.Ready; } }

        public bool Initialize()
        {
            return true;
        }

        public SOLVIZA.Module.ExternalModules.Fieldbus.FleldbusCommands Commands
        {
            get; private set;
        }

        /// <summary>
        /// 现场总线的第几通道
        /// </summary>
        public ExtNumberType ExtNumber
        {
            get { return Number; }
        }

        /// <summary>
        /// 现场总线的一个内部通道，对应一个HFC MainBoard的协议通道A(B)
        /// </summary>
        /// <param name="dispatcher"></param>
        public FieldbusModule(IDispatcher dispatcher, ExtNumberType number)
        {
            name = string.Empty;
            sn = string.Empty;  //BoardWide SN
            swVersion = iVersion.Default;
            hwVersion = iVersion.Default;

            // Starts at -1 so that the first SetModuleStatus call with any other value passes the
            // equality check and raises OnModuleStatusChanged.
            moduleStatus = (Base.ModuleStatus)(-1);

            // Each construction gives the two channels new random Guids, so channel identities
            // differ between module instances.
            ChannelDic = new Dictionary<FunctionType, FieldbusChannel>()
            { 
                { FunctionType.PA, new FieldbusChannel(Guid.NewGuid(), "PA", FunctionType.PA, ImagesManager.Channel.PA, ImagesManager.Channel.PA_Active) },
                { FunctionType.FF, new FieldbusChannel(Guid.NewGuid(), "FF H1", FunctionType.FF, ImagesManager.Channel.FF, ImagesManager.Channel.FF_Active) },
                
            };

           
            _currentChannel = null;
            OnProcessValueChanged = null;
            // These two values are set only here and are read back only through
            // RunningPollingInterval and MaxFailerCount.
            _runnigPollingInterval = 100;
            _retryCount = 10;

            //initialize the entity
            Commands = new SOLVIZA.Module.ExternalModules.Fieldbus.FleldbusCommands(dispatcher);
            // Number starts as ExtA but is replaced here, so ExtNumber always reflects the
            // constructor argument.
            Number = number;
        }

        #region Module  OnModuleInitializedEventHandler

        /// <summary>
        /// Uses the dispatcher-based request in Commands, whereas the first branch of DoOnlineWork
        /// tests presence through FieldbusIpcComm.
        /// </summary>
        public bool DoHandShake()
        {
            return Commands.FieldbusModuleOnlineTest();
        }

        bool IExternalChannel.DoInitialize()
        {
            // The reset is followed by a fixed one-second pause before any version query is sent.
            FieldbusService.Entity.FieldbusModuleReset();
            Thread.Sleep(1000);

            string hwVersionStr = null, swVersionPaStr = null, swVersionFfStr, snStr = null;
            // A non-zero return from either query ends initialization with false. If only the PA
            // query fails, the FF version is already stored, but the hardware version and serial
            // number stay unchanged.
            int iError = FieldbusIpcComm.GetFieldbusFFVersionInfo(out swVersionFfStr);
            if (iError != 0)
            {
                return false;
            }
            ChannelDic[FunctionType.FF].SWVersion = new iVersion(swVersionFfStr);

            iError = FieldbusIpcComm.GetFieldbusPAVersionInfo(ref swVersionPaStr, ref snStr, ref hwVersionStr);
            if (iError != 0)
            {
                return false;
            }
            ChannelDic[FunctionType.PA].SWVersion = new iVersion(swVersionPaStr);
            hwVersion = new iVersion(hwVersionStr);
            sn = snStr;

            //设置模块的固件和软件信息
            swVersion.Text = "FF " + FieldbusIpcApi.FetchVersionInformation(swVersionFfStr).Substring(0, 12)  //FF
                             + "/PA " + FieldbusIpcApi.FetchVersionInformation(swVersionPaStr).Substring(0, 12);  //PA

            return true;
        }

        bool IExternalChannel.DoConnect()
        {
            //加载通道信息
            LoadChannel(FunctionType.FF);

            //注册阀门模块第二类硬件的回调
            RegisterModule(true);

            FieldbusService.Entity.FieldbusModuleIsOnline = true;

            return true;
        }

        bool IExternalChannel.DoOnlineWork()
        {
            //baud 575200 three ++++++
            if (!FieldbusService.IpcCreateFlag && !FieldbusService.CommModuleInitFlag)
                return FieldbusIpcComm.FieldbusModuleOnlineTest() == 0;
            else  //baud 19200 monitor real-time information of the current connected device  
            {
                if (FieldbusService.IpcCreateFlag && FieldbusService.CommModuleInitFlag && !FieldbusService.Entity.FieldbusModuleIsUpdate)
                {
                    int commStatus = FieldbusIpcApi.CommModuleSync();
                    if (commStatus >= 0)
                    {
                        return true;
                    }
                }
                else if (FieldbusService.IpcCreateFlag || FieldbusService.Entity.FieldbusModuleIsUpdate)
                {
                    return true;
                }

                return false;
            }
        }

        bool IExternalChannel.DoOfflineWork()
        {
            // An exception skips the remaining teardown steps, such as IpcServerCloseProc and the
            // handler removal, and is only logged with its stack trace. The method still returns
            // true in every case.
            try
            {
                if (CurrentChannel != null)
                {
                    CurrentChannel.StopToRead();
                }

                FieldbusService.SerialCommClient = null;
                FieldbusService.Entity.Dispatcher = null;

                FieldbusService.Entity.FieldbusModuleIsOnline = false;
                FieldbusService.Entity.Dispose();
                FieldbusService.Entity.IpcServerCloseProc(true);

                RegisterModule(false);
            }
            catch (System.Exception e)
            {
                XmasCE.IO.Log.LogHelper.WriteDebug(typeof(FieldbusModule), e.StackTrace);
            }

            return true;
        }

        #endregion

        #region Channels

        private FieldbusChannel _currentChannel;
        /// <summary>
        /// 获取阀门当前工作在什么模式下（PA or FF）
        /// </summary>
        public FieldbusChannel CurrentChannel
        {
            get
            {
                return _currentChannel;
            }
        }

        /// <summary>
        /// 加载阀门模块的某一通道数据
        /// 如果驱动中的走FF了，HFC做相应的状态切换，现在不支持在HFC下做切换
        /// </summary>
        /// <param name="fuctionType"></param>
        /// <returns></returns>
        public bool LoadChannel(FunctionType fuctionType)
        {
            // The previous channel stops reading first, so this method never leaves two inner
            // channels reading at once.
            if (_currentChannel != null)
            {
                _currentChannel.StopToRead();
            }

            _currentChannel = ChannelDic[fuctionType];
            // Connected devices are cleared only when the requested channel matches the service's
            // fieldbus type. For example, loading FF while fieldbusType is FF clears them, but
            // loading FF while it is PA keeps them.
            if (fuctionType == FunctionType.PA && FieldbusService.fieldbusType == FieldbusType.PA
              || fuctionType == FunctionType.FF && FieldbusService.fieldbusType == FieldbusType.FF)
            {
                FieldbusService.Entity.ClearConnectedDevices();
            }

            // Reading starts only when a device address is set. With address 0, the channel is
            // selected but stays idle, and the method still returns true.
            if (FieldbusService.Entity.CurrentConnectDeviceAddr != 0)
            {
                FieldbusService.Entity.StartToReadProcessInfo();
                _currentChannel.StartToRead();
            }
            return true;
        }

        #endregion

        #region Process Action

        public event OnProcessValueChangedEventHandler OnProcessValueChanged;

        /// <summary>
        /// 注册处理硬件回调的委托
        /// </summary>
        /// <param name="isRegister"></param>
        private void RegisterModule(bool isRegister)
        {
            if (isRegister)
            {
                ChannelDic[FunctionType.FF].OnProcessValueChanged += FieldbusModule_OnProcessValueChanged;
                ChannelDic[FunctionType.PA].OnProcessValueChanged += FieldbusModule_OnProcessValueChanged;
            }
            else
            {
                ChannelDic[FunctionType.FF].OnProcessValueChanged -= FieldbusModule_OnProcessValueChanged;
                ChannelDic[FunctionType.PA].OnProcessValueChanged -= FieldbusModule_OnProcessValueChanged;
            }
        }

        //bridge calling
        void FieldbusModule_OnProcessValueChanged(IChannel sender)
        {
            // Passes the sender on unchanged, so module subscribers can tell whether PA or FF
            // produced the value.
            if (OnProcessValueChanged != null)
                OnProcessValueChanged(sender);
        }

        #endregion

        #region   Error Count

        private int _retryCount;
        public int MaxFailerCount
        {
            get
            {
                return _retryCount;
            }
        }

        #endregion

        #region  Monitor the channel readings

        private int _runnigPollingInterval;
        public int RunningPollingInterval
        {
            get
            {
                return _runnigPollingInterval;
            }
        }

        #endregion



        /// <summary>
        /// 设置模块状态
        /// </summary>
        /// <param name="status"></param>
        void IExternalChannel.SetModuleStatus(Module.Base.ModuleStatus status)
        {
            // Goes through the ModuleStatus setter, so repeating the current status raises no
            // event.
            ModuleStatus = status;
        }

    }

}
