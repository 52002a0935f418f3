/*
 * Wraps the native SDC library for a single shared module instance, reached through SDCInstance.
 * On start it hands the library function pointers for managed callbacks and pins each delegate in
 * a GCHandle list, then starts the library for the configured device. Close runs the same steps in
 * reverse on a background thread. Start and close pass through an auto-reset event that acts as a
 * gate, and both report their outcome through SDCModuleOperatingInfo. Between start and close,
 * most wrappers act on CurrentSDCDLL.CurrentDevice, including the upload-to-XML and
 * upload-variable reads that report progress through a callback and a timeout timer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;
using XmasCE.OS;
using XmasCE.IO.Log;
using SDCModule.SDCDataExchange;
using SDCModule.SDCDrawClass;
using SDCModule.SDCSupportModule;

namespace SDCModule
{
    /// <summary>
    /// Most device wrappers below return a neutral value (false, -1, RETURNCODE.FAILURE or an empty
    /// string) when CurrentSDCDLL.CurrentDevice is zero, which is the case before a successful
    /// StartSDCModule.
    /// </summary>
    public class SDCModule : IDisposable
    {
        #region 事件

        #region Delegate Function

        /// <summary>
        /// Delegate types whose instances are passed to native code as function pointers; an
        /// instance must stay reachable for as long as the native side may call it.
        /// </summary>
        protected delegate void DisableAppCommunicationRequestSyncEventHandler();

        protected delegate void EnableAppCommunicationRequestSyncEventHandler();

        /// <summary>
        /// The native side calls this to ask whether automatic communication is allowed;
        /// IsAppCommunicationEnabled fills the out value.
        /// </summary>
        protected delegate void IsAppCommunicationEnabledSyncEventHandler(out bool isAppCommEnabled);
        /// <summary>
        /// Receives the length of new log text written into the buffer returned by GetLogBuffPtr.
        /// </summary>
        private delegate void UpdateLogEventHandler(UInt16 logInfoLen);
        public delegate void NotifyUIDeviceStatusUpdateExtendTabAsyncEventHandler();

        public delegate void UpdateUICommStatusAsyncEventHandler(byte commStatus);

        public delegate void UpdateUIDeviceStatusAsyncEventHandler(byte deviceStatus);

        #endregion

        #region event handle
        /// <summary>
        /// 回调函数指针，SIS-HMI通过该指针获取SDC模块的信息（状态信息等）
        /// 回调的函数将处理SDC模块的加载、关闭、DD获取、通信异常等信息
        /// </summary>
        /// <remarks>
        /// SDC模块结束后，SIS-HMI将利用此通道得知SDC模块的结束事件
        /// 利用此通道，SIS-HMI可以获取一些自甘的状态信息，如：DD异常，通信失败重试（设备no-response）
        /// 失败信息包括：结果代码，通信状态码（设备no-response），设备状态
        /// </remarks>
        public SDCModuleOperatingInfoEventHandler SDCModuleOperatingInfo;

        /// <summary>
        /// Must hold exactly one target before start: RegisterModuleSupport fails without it, and
        /// startup then reports the NoResponse bit.
        /// </summary>
        public NotifyUIUpdateAsyncEventHandler NotifyUIUpdateAsyncEvent;
        /// <summary>
        /// The constructor binds these three fields to this class's own handlers, so native status
        /// pushes land in StandardCommStatus, StandardDeviceStatus and ExtendDeviceStatus.
        /// </summary>
        protected UpdateUICommStatusAsyncEventHandler UpdateUICommStatusAsyncEvent;

        protected UpdateUIDeviceStatusAsyncEventHandler UpdateUIDeviceStatusAsyncEvent;

        protected NotifyUIDeviceStatusUpdateExtendTabAsyncEventHandler NotifyUIDeviceStatusUpdateExtendTabAsyncEvent;

        /// <summary>
        /// Set in the constructor to this class's methods; RegisterModuleSupport requires each to
        /// be non-null with a single target.
        /// </summary>
        private IsAppCommunicationEnabledSyncEventHandler IsAppCommunicationEnabledSyncEvent { get; set; }

        private DisableAppCommunicationRequestSyncEventHandler DisableAppCommunicationRequestSyncEvent { get; set; }

        private EnableAppCommunicationRequestSyncEventHandler EnableAppCommunicationRequestSyncEvent { get; set; }

        /// <summary>
        /// Of the delegates RegisterModuleSupport requires, this is the one the caller must supply;
        /// null or a multicast value makes module registration fail.
        /// </summary>
        public SystemSleepEventHandler SystemSleepEvent { get; set; }

        /// <summary>
        /// 下载或HIM主动更新模式时在刷新非Cmd48变量后的主机轮询地址的通知
        /// </summary>
        public byte DevicePollingAddr = 0; //增加HMI轮询地址

        /// <summary>
        /// Saved by GetDeviceUploadVarMenuData so TimeCallBackHandler, on a thread-pool thread, can
        /// report a timeout to the same callback.
        /// </summary>
        private OnNotifyDeviceUploadProcessEventHandler onNotifyDeviceUploadProcessEvent;
        /// <summary>
        /// Passed by ref to the upload-variable progress callback, which can set it to stop
        /// GetDeviceUploadVarMenuData at the next item; UploadDeviceData uses its own local flag
        /// instead.
        /// </summary>
        private bool isUserCancel = false;
        /// <summary>
        /// 1 while GetDeviceUploadVarMenuData is reading, 0 after it reaches 100 percent or times
        /// out; the timer reports a timeout only while it is 1.
        /// </summary>
        private byte saveUploadVarFlag = 0;

        /// <summary>
        /// Created stopped in the constructor, started by GetDeviceUploadVarMenuData and stopped
        /// again with Change(-1, TimePeriod).
        /// </summary>
        private Timer timer = null;

        /// <summary>
        /// Counts timer callbacks, one per TimePeriod; it is reset to 0 each time an
        /// upload-variable read starts.
        /// </summary>
        private byte timeCount = 0; //time counter ,unit is ms

        private int TimePeriod = 1000;

        /// <summary>
        /// With TimePeriod 1000 and a first tick after 50 ms, timeCount reaches 81 and exceeds this
        /// limit at about 80.05 s, when the timeout is reported.
        /// </summary>
        private byte MaxTimeCount = 80;
        public string UploadFileNamePath = string.Empty;
        public SearchConnectHartDeviceHandler SearchConnectHartDeviceEvent;
        public Byte SendUploadVarFlag = 0;

        /// <summary>
        /// Kept in a field of the singleton so the delegate handed to RegisterUpdateLogEvent stays
        /// reachable while native code holds its pointer.
        /// </summary>
        private UpdateLogEventHandler updateLogEventHandler;

        /// <summary>
        /// Gives the native library the log-update callback; RegisterUpdateLogEvent (the instance
        /// method) calls it after fetching the buffer pointer.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "RegisterUpdateLogEvent", CharSet = CharSet.Unicode)]
        static extern void RegisterUpdateLogEvent([MarshalAs(UnmanagedType.FunctionPtr)] UpdateLogEventHandler updateLogEventHandler);
        /// <summary>
        /// Returns the address of the native log buffer, stored in FdiServerLogBuffPtr.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "GetLogBuffPtr")]
        private static extern IntPtr GetLogBuffPtr();
        #region  SDCModule ...

        /// <summary>
        /// Fills the SDCDLL structure passed by ref and takes both strings as UTF-16 pointers;
        /// StartSDCModule ORs a nonzero return into its result code, so any nonzero value counts as
        /// failure.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "StartSDCDLL")]
        protected static extern UInt32 StartSDCDLL(ref SDCDLL currentSDCDLL, [MarshalAs(UnmanagedType.LPWStr)] String DDlanguageCode, [MarshalAs(UnmanagedType.LPWStr)] string DDLibraryPath, DeviceIdentity deviceID);

        /// <summary>
        /// StartSDCModule calls this just before StartSDCDLL, so the library starts in the mode
        /// held by DeviceEditMode.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "SetDeviceEditMode")]
        protected static extern void SetDeviceEditMode(DeviceEditMode deviceEditMode);

        /// <summary>
        /// These critical-parameter and language entry points are public static, so callers can use
        /// them without going through SDCInstance.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "ReadCriticalParams")]
        public static extern bool ReadCriticalParams();

        [DllImport("SDCDll.dll", EntryPoint = "GetCriticalParamsStatus")]
        public static extern bool GetCriticalParamsStatus();

        [DllImport("SDCDll.dll", EntryPoint = "ReadCriticalParamsOnline")]
        public static extern bool ReadCriticalParamsOnline();

        [DllImport("SDCDll.dll", EntryPoint = "IsDeviceExist")]
        public static extern bool IsDeviceExist(DeviceIdentity deviceID);

        [DllImport("SDCDll.dll", EntryPoint = "SDCLanguageChangeProc")]
        public static extern bool SDCLanguageChangeProc();
        //hcf界面 语言切换流程函数 参考《Microsoft Word - SDC低层修改驱动添加模块的函数20080607.docx》文档

        #endregion

        #region Register function
        [DllImport("SDCDll.dll", EntryPoint = "RegisterIsAppCommunicationEnabledSyncEventHandler")]
        protected static extern bool RegisterIsAppCommunicationEnabledSyncEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] IsAppCommunicationEnabledSyncEventHandler isAppCommunicationEnabledEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterSendCommandSyncEventHandler")]
        protected static extern bool RegisterSendCommandSyncEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] SDCSupportModule.SendCommandSyncEventHandler sendCommandEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterNotifyUIUpdateAsyncEventHandler")]
        protected static extern bool RegisterNotifyUIUpdateAsyncEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] NotifyUIUpdateAsyncEventHandler notifyUIUpdateEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterDisableAppCommunicationRequestSyncEventHandler")]
        protected static extern bool RegisterDisableAppCommunicationRequestSyncEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] DisableAppCommunicationRequestSyncEventHandler disableAppCommunicationRequestEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterEnableAppCommunicationRequestSyncEventHandler")]
        protected static extern bool RegisterEnableAppCommunicationRequestSyncEventHandler(
            [MarshalAs(UnmanagedType.FunctionPtr)] EnableAppCommunicationRequestSyncEventHandler enableAppCommunicationRequestEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterHandleCommRetrySyncEventHandler")]
        protected static extern bool RegisterHandleCommRetrySyncEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] SDCSupportModule.HandleCommRetrySyncEventHandler handleCommRetrySyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterNotifyCommErrorResponseCodeSyncEventHandler")]
        protected static extern bool RegisterNotifyCommErrorResponseCodeSyncEventHandler(
             [MarshalAs(UnmanagedType.FunctionPtr)] SDCSupportModule.NotifyCommErrorResponseCodeSyncEventHandler notifyCommErrorResponseCodeSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterNotifyErrorResponseCodeSyncEventHandler")]
        protected static extern bool RegisterNotifyErrorResponseCodeSyncEventHandler(
            [MarshalAs(UnmanagedType.FunctionPtr)] SDCSupportModule.NotifyErrorResponseCodeSyncEventHandler notifyErrorResponseCodeSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterNotifyHostNoResponseSyncEventHandler")]
        protected static extern bool RegisterNotifyHostNoResponseSyncEventHandler(
            [MarshalAs(UnmanagedType.FunctionPtr)] SDCSupportModule.NotifyHostNoResponseSyncEventHandler notifyHostNoResponseSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterNotifyUIAbnormalDeviceStatusSyncEventHandler")]
        protected static extern bool RegisterNotifyUIAbnormalDeviceStatusSyncEventHandler(
            [MarshalAs(UnmanagedType.FunctionPtr)] SDCSupportModule.NotifyUIAbnormalDeviceStatusSyncEventHandler notifyUIAbnormalDeviceStatusSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterNotifyUIDeviceStatusUpdateExtendTabAsyncEventHandler")]
        protected static extern bool RegisterNotifyUIDeviceStatusUpdateExtendTabAsyncEventHandler(
            [MarshalAs(UnmanagedType.FunctionPtr)] NotifyUIDeviceStatusUpdateExtendTabAsyncEventHandler NotifyUIDeviceStatusUpdateExtendTabAsyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterUpdateUICommStatusAsyncEventHandler")]
        protected static extern bool RegisterUpdateUICommStatusAsyncEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] UpdateUICommStatusAsyncEventHandler UpdateUICommStatusAsyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterUpdateUIDeviceStatusAsyncEventHandler")]
        protected static extern bool RegisterUpdateUIDeviceStatusAsyncEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] UpdateUIDeviceStatusAsyncEventHandler UpdateUIDeviceStatusAsyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterSDCModuleOperatingInfoEventHandler")]
        protected static extern bool RegisterSDCModuleOperatingInfoEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] SDCModuleOperatingInfoEventHandler sdcModuleOperatingInfoEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterSystemSleepEventHandler")]
        protected static extern bool RegisterSystemSleepEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] SystemSleepEventHandler systemSleepEvent);

        /// <summary>
        /// These declarations have no MarshalAs attribute; delegate parameters of P/Invoke calls
        /// are marshalled as function pointers by default, as the attributed ones are.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "RegisterCloseMethodDialogSyncEventHandler")]
        protected static extern bool RegisterCloseMethodDialogSyncEventHandler(SDCSupportModule.CloseMethodDialogSyncEventHandler closeMethodDialogSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterVariableChangeWarningSyncEventHandler")]
        protected static extern bool RegisterVariableChangeWarningSyncEventHandler(SDCSupportModule.VariableChangeWarningSyncEventHandler variableChangeWarningSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterConstructMethodDialogSyncEventHandler")]
        protected static extern bool RegisterConstructMethodDialogSyncEventHandler(SDCSupportModule.ConstructMethodDialogSyncEventHandler constructMethodDialogSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterConstructMethodMenuSyncEventHandler")]
        protected static extern bool RegisterConstructMethodMenuSyncEventHandler(SDCSupportModule.ConstructMethodMenuSyncEventHandler constructMenuDialogSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterShowMethodsDataSyncEventHandler")]
        protected static extern bool RegisterShowMethodsDataSyncEventHandler(SDCSupportModule.ShowMethodsDataSyncEventHandler showMethodsDataSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterGetUIImageSizeSyncEventHandler")]
        protected static extern bool RegisterGetUIImageSizeSyncEventHandler(SDCSupportModule.GetUIImageSizeSyncEventHandler getUIImageSizeSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterGetUIStringSizeSyncEventHandler")]
        protected static extern bool RegisterGetUIStringSizeSyncEventHandler(SDCSupportModule.GetUIStringSizeSyncEventHandler getUIStringSizeSyncEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterNotifyMethodExecutingEventHandler")]
        protected static extern bool RegisterNotifyMethodExecutingEventHandler(SDCSupportModule.NotifyMethodExecutingEventHandler notifyMethodExecutingEvent);

        [DllImport("SDCDll.dll", EntryPoint = "RegisterGeneralLogEventHandler")]
        protected static extern bool RegisterGeneralLogEventHandler([MarshalAs(UnmanagedType.FunctionPtr)] SDCSupportModule.GeneralLogEventHandler generalLogEvent);

        #endregion

        #region  Dealegate Unregister Fuction

        /// <summary>
        /// Pushes the refresh period into the native library; only SetUpdatePeriod calls it, so the
        /// constructor's UpdatePeriod of 500 is not sent on its own.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "SetUpdatePeriodStatic")]
        protected static extern void SetUpdatePeriodStatic(int updatePeriod);

        /// <summary>
        /// Thin imports behind PauseSDCModuleMainThreads and ContinueSDCModuleMainThreads.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "PauseSDCMainThreads")]
        protected static extern void PauseSDCMainThreads();

        [DllImport("SDCDll.dll", EntryPoint = "ContinueSDCMainThreads")]
        protected static extern void ContinueSDCMainThreads();

        /// <summary>
        /// Called by CloseSDCModule before any callback is deregistered.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "CloseSDCDLL")]
        protected static extern bool CloseSDCDLL();

        /// <summary>
        /// Switched on just before StartSDCDLL and off during close, before the callbacks are
        /// deregistered.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "EnableSupportModules")]
        protected static extern void EnableSupportModules(bool isEnableSupportModules);

        /// <summary>
        /// CloseSDCModule calls each Deregister* import after closing the library; the pinned
        /// delegate handles are freed only after these calls.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "DeregisterModuleSupport")]
        protected static extern bool DeregisterModuleSupport();

        [DllImport("SDCDll.dll", EntryPoint = "DeregisterCommSupport")]
        protected static extern bool DeregisterCommSupport();

        /*
            * NAME:	DeregisterCommunicationSupport()
            * 
            * DESCRIPTION:	取消通信事件注册函数
            * 
            * PARAMETERS:   none
            * 
            * RETURN VALUE:
            * 
            */
        [DllImport("SDCDll.dll", EntryPoint = "DeregisterThreadSupport")]
        protected static extern bool DeregisterThreadSupport();

        /*
            * NAME:	DeregisterThreadSupport()
            * 
            * DESCRIPTION:	取消线程事件注册函数
            * 
            * PARAMETERS:   none
            * 
            * RETURN VALUE:
            * 
            */
        [DllImport("SDCDll.dll", EntryPoint = "DeregisterMethodSupport")]
        protected static extern bool DeregisterMethodSupport();
        [DllImport("SDCDll.dll", EntryPoint = "DeregisterLogSupport")]
        protected static extern bool DeregisterLogSupport();
        [DllImport("SDCDll.dll", EntryPoint = "DeregisterFileSupport")]
        protected static extern bool DeregisterFileSupport();
        #endregion
        #endregion

        #region 功能

        #region SDC

        /// <summary>
        /// Private so that instances come only from SDCInstance. The constructor sets defaults and
        /// binds the internal callbacks, but registers nothing with native code.
        /// </summary>
        private SDCModule()
        {
            // Long-lived handles are freed only at close. The once handles are also freed before
            // each re-registration on a later start.
            delegateGCHandleList = new List<GCHandle>();
            delegateOnceGCHandleList = new List<GCHandle>();

            // The event is auto-reset and starts signalled. A successful wait in
            // StartSDCModuleAcquireThread takes it, and StartSDCModule and CloseSDCModule signal
            // it again when they finish.
            SDCModuleOperatingEvent = Native.CreateEvent(IntPtr.Zero, false, true, string.Empty);
            Native.SetEvent(SDCModuleOperatingEvent);

            // Language and library path passed to StartSDCDLL unless the caller changes them
            // before start.
            SDCLanguage = "|en zz|";
            SDCDDLibraryPath = "\\Storage_Card\\hcf\\ddl\\library";

            // Start waits up to 10 s for the gate. Close sleeps once for the ready-to-close time
            // when the module is not ready.
            WaitSDCModuleStartTimeInMS = 10 * 1000;
            WaitSDCModuleReadyToCloseTimeInMS = 2 * 1000;
            WaitSDCModuleCloseTimeInMS = 2 * 1000;

            SDCModuleState = SDCModuleOperatingState.Closed;
            CurrentSDCDLL = new SDCDLL();
            // All support flags stay false until StartSDCModule registers the matching callbacks.
            IsCommunicationSupport = IsFileSupport = IsMethodSupport = IsThreadSupport = IsLogSupport = false;
            // An empty stack with auto refresh not disabled means IsAppCommunicationEnabled
            // follows only the device status.
            commStack = new Stack<bool>();
            isDisableAutoRefresh = false;
            isDisposed = false;

            // Bound before any registration because RegisterModuleSupport checks these fields for
            // a single target.
            NotifyUIDeviceStatusUpdateExtendTabAsyncEvent = NotifyUIDeviceStatusUpdateExtendTabAsync;
            UpdateUICommStatusAsyncEvent = UpdateUICommStatusAsync;
            UpdateUIDeviceStatusAsyncEvent = UpdateUIDeviceStatusAsync;
            DisableAppCommunicationRequestSyncEvent = DisableAppCommunicationRequest;
            EnableAppCommunicationRequestSyncEvent = EnableAppCommunicationRequest;
            IsAppCommunicationEnabledSyncEvent = IsAppCommunicationEnabled;
            UpdatePeriod = 500;

            // 实例化计时器 
            timer = new Timer(TimeCallBackHandler, null, Timeout.Infinite, 1000);

            // Online is the default; setting Offline makes the read methods ask the library for
            // offline values and ReadVarValue return default display strings.
            DeviceEditMode = DeviceEditMode.Online;
        }

        /// <summary>
        /// The finalizer takes the same cleanup path as Dispose, since Dispose(bool) does not
        /// branch on its argument.
        /// </summary>
        ~SDCModule()
        {
            Dispose(false);
        }

        /// <summary>
        /// Runs only once per object because isDisposed is checked first and set last. It starts an
        /// asynchronous close for a running singleton and clears the static instance, so the next
        /// SDCInstance read builds a new object.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                //no needs to dispose twice
                return;
            }

            if (sdcInstance != null)
            {
                // Only Online and Started modules have a library or callbacks to tear down. The
                // close thread is started but not waited for.
                if (sdcInstance.SDCModuleState == SDCModuleOperatingState.Online
                    || sdcInstance.SDCModuleState == SDCModuleOperatingState.Started)
                {
                    sdcInstance.RunCloseSDCModuleThread();
                    sdcInstance = null;
                }
                else
                {
                    sdcInstance = null;
                }
            }

            // Releases the gate event handle.
            if (SDCModuleOperatingEvent != IntPtr.Zero)
            {
                Native.CloseHandle(SDCModuleOperatingEvent);
            }

            isDisposed = true;
        }

        /// <summary>
        /// Double-checked locking: the first null test avoids the lock on later reads, and the
        /// second inside the lock stops two racing threads from each building an instance.
        /// </summary>
        public static SDCModule SDCInstance
        {
            get
            {
                //lock for multi-thread
                if (sdcInstance == null)
                {
                    lock (syncObject)
                    {
                        if (sdcInstance == null)
                        {
                            sdcInstance = new SDCModule();
                        }
                    }
                }
                return sdcInstance;
            }
        }

        /// <summary>
        /// Moves from Closed to StartingUp, then to Online on full success or to Started when any
        /// result bit is set, and through Closing back to Closed.
        /// </summary>
        public SDCModuleOperatingState SDCModuleState { get; set; }

        /// <summary>
        /// Replaced only when StartSDCDLL is attempted, so between sessions it keeps the last
        /// started structure.
        /// </summary>
        public SDCDLL CurrentSDCDLL { get; set; }

        /// <summary>
        /// Support interfaces the caller sets before start. A null interface is skipped, except
        /// that a null CommunicationSupport leaves the CommunicationSupport result bit set and
        /// blocks the later modules.
        /// </summary>
        public ISDCCommunicationSupport CommunicationSupport { get; set; }

        public ISDCMethodSupport MethodSupport { get; set; }

        public ISDCThreadSupport ThreadSupport { get; set; }

        public ISDCLogSupport LogSupport { get; set; }

        public ISDCFileSupport FileSupport { get; set; }

        /// <summary>
        /// Each Is*Support flag records the outcome of the matching registration in the last full
        /// registration pass of StartSDCModule.
        /// </summary>
        public bool IsModuleSupport { get; protected set; }

        public bool IsCommunicationSupport { get; protected set; }

        public bool IsThreadSupport { get; protected set; }

        public bool IsMethodSupport { get; protected set; }

        public bool IsLogSupport { get; protected set; }

        public bool IsFileSupport { get; protected set; }

        public string SDCLanguage
        {
            get { return language; }
            set { language = value; }
        }

        /// <summary>
        /// An empty string restores the default path; a null value throws when its Length is read.
        /// </summary>
        public string SDCDDLibraryPath
        {
            get { return libraryPath; }
            set
            {
                if (value.Length == 0)
                {
                    libraryPath = "\\Storage_Card\\hcf\\ddl\\library";
                }
                else
                {
                    libraryPath = value;
                }
            }
        }

        public uint WaitSDCModuleStartTimeInMS { get; set; }

        public uint WaitSDCModuleCloseTimeInMS { get; set; }

        public uint WaitSDCModuleReadyToCloseTimeInMS { get; set; }

        /// <summary>
        /// Returns only whether the work item was queued. The start result arrives later through
        /// SDCModuleOperatingInfo and SDCModuleState.
        /// </summary>
        public bool RunStartSDCModuleThread()
        {
            return ThreadPool.QueueUserWorkItem(new WaitCallback(StartSDCModuleAcquireThread));
        }

        /// <summary>
        /// Returns the started background thread, or null when creating or starting it threw (the
        /// exception is logged). As a background thread it does not keep the process alive.
        /// </summary>
        public Thread RunCloseSDCModuleThread()
        {
            Thread closeSDCModuleThread = null;

            try
            {
                closeSDCModuleThread = new Thread(CloseSDCModule);
                closeSDCModuleThread.IsBackground = true;
                closeSDCModuleThread.Start();
            }
            catch (Exception e)
            {
                LogHelper.WriteFatal(GetType(), string.Format("RunCloseSDCModuleThread get exception {0}", e));
            }

            return closeSDCModuleThread;
        }

        /// <summary>
        /// Suppresses finalization after cleanup so Dispose(false) does not run again from the
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// True only when a device is open, the library reports it online and auto refresh has not
        /// been disabled.
        /// </summary>
        public bool IsAutoCommunicationEnable
        {
            get
            {
                bool isAppCommEnabled;
                IsAppCommunicationEnabled(out isAppCommEnabled);
                return isAppCommEnabled;
            }
        }

        #region SDC相关函数

        /// <summary>
        /// Thin wrappers with no device check; they act on the library's own threads.
        /// </summary>
        public void PauseSDCModuleMainThreads()
        {
            PauseSDCMainThreads();
        }

        public void ContinueSDCModuleMainThreads()
        {
            ContinueSDCMainThreads();
        }

        #endregion

        #region   device id

        public DeviceIdentity DeviceIdentity { get; set; }

        /// <summary>
        /// Note: *Use lock for multi-thread environment
        /// <br>
        /// 注意：*在多线程环境中使用锁哦
        /// </summary>
        /// <value>The device tag.</value>
        public string DeviceTag { get; set; }

        #endregion

        #region   操作设备接口函数

        /// <summary>
        /// Each device action below is skipped silently when no device is open.
        /// </summary>
        public void DoIdle()
        {
            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero)
            {
                SDCDeviceInterface.SDChCddbDeviceDoIdle(CurrentSDCDLL.CurrentDevice);
            }
        }

        public void AbortChanges()
        {
            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero)
            {
                SDCDeviceInterface.SDChCddbDeviceAbortUIChanges(CurrentSDCDLL.CurrentDevice);
            }
        }

        /// <summary>
        /// Commits every pending UI change, whereas CommitChange commits only the one variable it
        /// is given.
        /// </summary>
        public void CommitChanges()
        {
            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero)
            {
                SDCDeviceInterface.SDChCddbDeviceCommitUIChanges(CurrentSDCDLL.CurrentDevice);
            }
        }

        /// <summary>
        /// 提交变量修改（不自动回写）
        /// </summary>
        public void CommitChange(IntPtr hCVarPtr)
        {
            // Needs both an open device and a nonzero variable pointer; otherwise nothing is
            // committed.
            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero
                && hCVarPtr != IntPtr.Zero)
            {
                SDCDeviceInterface.SDChCddbDeviceCommitUIOneChange(CurrentSDCDLL.CurrentDevice, hCVarPtr);
            }
        }

        #endregion

        #region   获得设备状态函数
        /// <summary>
        /// Without a device the result is false, with a null list and a bit count of 0.
        /// </summary>
        public bool GetExtendDeviceStatus(out List<ResponseCode> deviceStatusList, out int deviceStatusBitCount)
        {
            deviceStatusBitCount = 0;
            deviceStatusList = null;
            bool result = false;
            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero)
            {
                result = SDCDeviceInterface.GetExtendDeviceStatus(CurrentSDCDLL.CurrentDevice, out deviceStatusList, out deviceStatusBitCount);
            }
            return result;
        }

        /// <summary>
        /// -1 means no device is open; otherwise it is the library's standard communication status.
        /// </summary>
        public int GetStandardCommStatus()
        {
            int standardCommStatus = -1;
            IntPtr device = CurrentSDCDLL.CurrentDevice;
            if (device != IntPtr.Zero)
            {
                standardCommStatus = SDCDeviceInterface.SDChCddbDeviceGetStandardCommStatus(device);
            }
            return standardCommStatus;
        }
        /// <summary>
        /// 获取设备名称
        /// </summary>
        /// <returns></returns>
        public string GetDeviceName()
        {
            // Empty when no device is open.
            string str = string.Empty;
            IntPtr device = CurrentSDCDLL.CurrentDevice;
            if (device != IntPtr.Zero)
            {
                str = SDCDeviceInterface.GetDeviceName(device);
            }
            return str;
        }

        /// <summary>
        /// Returns -1 without a device, as GetStandardCommStatus does.
        /// </summary>
        public int GetStandardDeviceStatus()
        {
            int standardDeviceStatus = -1;
            IntPtr device = CurrentSDCDLL.CurrentDevice;
            if (device != IntPtr.Zero)
            {
                standardDeviceStatus = SDCDeviceInterface.SDChCddbDeviceGetStandardDeviceStatus(device);
            }
            return standardDeviceStatus;
        }

        #endregion

        #region   刷新变量接口函数

        /// <summary>
        /// False when no device is open, otherwise the library's answer for the whole device.
        /// </summary>
        public bool IsVariablesChanged()
        {
            bool result = false;
            IntPtr device = CurrentSDCDLL.CurrentDevice;
            if (device != IntPtr.Zero)
            {
                result = SDCDeviceInterface.SDChCddbDeviceIsVariablesChanged(device);
            }
            return result;
        }

        /// <summary>
        /// Stops at the first changed variable. For example, if the second of five pointers reports
        /// a change, the last three are not queried. A null or empty list, or no device, gives
        /// false.
        /// </summary>
        public bool IsSpecificVariablesChanged(List<IntPtr> variableList)
        {
            bool result = false;
            if (variableList != null && variableList.Count > 0)
            {
                IntPtr device = CurrentSDCDLL.CurrentDevice;
                if (device != IntPtr.Zero)
                {
                    foreach (IntPtr hCVarPtr in variableList)
                    {
                        if (SDChCVarInterface.SDChCVarIsChanged(hCVarPtr))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the variables.<br />
        /// *当且仅当FDI的配置菜单的诊断菜单的取值方式为手动读取时使用
        /// <br/>
        /// 读取变量（放回结果状态码)
        /// 异步读取指令
        /// </summary>
        /// <param name="variablesToRead">变量列表</param>
        /// <returns></returns>
        public RETURNCODE ReadVariables(List<IntPtr> variablesToRead)
        {
            // FAILURE is returned without calling the library when there is no device or the list
            // is null or empty.
            RETURNCODE result = RETURNCODE.FAILURE;
            IntPtr device = CurrentSDCDLL.CurrentDevice;

            if (device != IntPtr.Zero
                && variablesToRead != null
                && variablesToRead.Count > 0)
            {
                result = SDCDeviceInterface.ReadVariables(device, variablesToRead);
            }
            return result;
        }

        /// <summary>
        /// HMI is responsible for setting up for when to call ServiceReads
        /// You can call ::SDChCddbDeviceHasActiveVariables() to be notified when Cmd48 variables are available.
        /// <br />
        /// 当且仅当调用::SDChCddbDeviceReadActiveVariables()函数实现刷新放回true时才需要调用此函数发送命令
        /// 异步读取指令
        /// </summary>
        public bool ServiceReads()
        {
            // False without a device; otherwise it is whatever the library reports for the queued
            // reads.
            bool result = false;
            IntPtr device = CurrentSDCDLL.CurrentDevice;

            if (device != IntPtr.Zero)
            {
                result = SDCDeviceInterface.ServiceReads(device);
            }
            return result;
        }

        /// <summary>
        /// 同一设备的command 48的状态(if hCddbDevice==null return RETURNCODE.FAILURE) <br />
        /// Returns the status of command 48 for the device.
        /// </summary>
        /// <returns>A RETURNCODE or the special value that means "no status yet".<br/>
        /// returns RETURNCODE_SUCCESS if hCddbDevice is not a Cmd48 Device</returns>
        public RETURNCODE StaleCmd48Status()
        {
            // Without a device the result is FAILURE rather than one of the library's status
            // values.
            RETURNCODE result = RETURNCODE.FAILURE;
            IntPtr device = CurrentSDCDLL.CurrentDevice;
            if (device != IntPtr.Zero)
            {
                result = SDCDeviceInterface.SDChCddbDeviceStaleCmd48Status(device);
            }
            return result;
        }

        /// <summary>
        /// 标记设备active变量刷新
        /// </summary>
        /// <returns>
        /// RETURNCODE_SUCCESS if hCddbDevice isn't a CMD-48 device<br />
        /// RETURNCODE_ON_LINE_DEVICE, RETURNCODE_ABORT, or RETURNCODE_SUCCESS.
        /// </returns>
        public RETURNCODE StaleActiveVariables()
        {
            RETURNCODE result = RETURNCODE.FAILURE;
            IntPtr device = CurrentSDCDLL.CurrentDevice;
            if (device != IntPtr.Zero)
            {
                result = SDCDeviceInterface.SDChCddbDeviceStaleActiveVariables(device);
            }
            return result;
        }

        /// <summary>
        /// 同时见browsing的变量添加到刷新列表
        /// </summary>
        /// <param name="variableList">需要刷新的变量列表</param>
        public RETURNCODE RefreshActiveVariableList(List<IntPtr> variableList)
        {
            // Only a null list is rejected; an empty list is passed on to the library.
            RETURNCODE result = RETURNCODE.FAILURE;
            IntPtr device = CurrentSDCDLL.CurrentDevice;
            if (device != IntPtr.Zero && variableList != null)
            {
                result = SDCDeviceInterface.RefreshActiveVariableList(device, variableList);
            }
            return result;
        }

        /// <summary>
        /// <para>[THREAD: IDLE] Called by the HART server to pass new device data to the CDDB.</para>
        /// <para>Called by methods that start their own communications such as Tricklecharge.</para>
        /// </summary>
        public RETURNCODE Publish(uint updatePeriod)
        {
            // Publishes only while automatic communication is enabled; otherwise it returns
            // FAILURE without calling the library.
            RETURNCODE result = RETURNCODE.FAILURE;
            IntPtr device = CurrentSDCDLL.CurrentDevice;

            bool isAppCommEnabled = false;
            IsAppCommunicationEnabled(out isAppCommEnabled);

            if (device != IntPtr.Zero)
            {
                if (isAppCommEnabled)
                {
                    result = SDCDeviceInterface.SDChCddbDevicePublish(device, updatePeriod);
                }
            }

            return result;
        }

        #endregion

        #region 外部禁止、使能Dd文件对设备的自动刷新函数

        /// <summary>
        /// Calls nest. Starting with auto refresh enabled, two calls push false and then true and
        /// leave it disabled; the flag is restored only after two calls to
        /// EnableAppCommunicationRequest.
        /// </summary>
        public void DisableAppCommunicationRequest()
        {
            commStack.Push(isDisableAutoRefresh);
            isDisableAutoRefresh = true;
        }

        /// <summary>
        /// Restores the disable flag saved by the matching DisableAppCommunicationRequest. With an
        /// empty stack it falls back to false, which re-enables auto refresh.
        /// </summary>
        public void EnableAppCommunicationRequest()
        {
            bool isAppCommunicationEnabled = false;

            if (commStack.Count > 0)
            {
                isAppCommunicationEnabled = commStack.Pop();
            }

            isDisableAutoRefresh = isAppCommunicationEnabled;
        }

        /// <summary>
        /// Enabled only when a device is open, the library reports ds_OnLine and the disable flag
        /// is clear; any other case yields false.
        /// </summary>
        protected void IsAppCommunicationEnabled(out bool isAppCommEnabled)
        {
            isAppCommEnabled = false;

            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero
                 && SDCDeviceInterface.SDChCddbDeviceGetDeviceStatus(CurrentSDCDLL.CurrentDevice) == DeviceStatus.ds_OnLine)
            {
                isAppCommEnabled = !isDisableAutoRefresh;
            }
        }

        /// <summary>
        /// StartSDCModule calls this before starting the library, so a disable pushed during an
        /// earlier close does not carry into the new session.
        /// </summary>
        public void ResetCommunicationStatus()
        {
            commStack.Clear();
            isDisableAutoRefresh = false;
        }

        /// <summary>
        /// Keeps the managed copy and the native period in step; setting UpdatePeriod directly
        /// changes only the managed copy.
        /// </summary>
        public void SetUpdatePeriod(int updatePeriod)
        {
            UpdatePeriod = updatePeriod;
            SetUpdatePeriodStatic(UpdatePeriod);
        }
        #endregion

        #region  Upload 设备数据

        /// <summary>
        /// Returns true only when the library upload succeeds, the XML file is written and the user
        /// has not cancelled. xmlName is changed through ref as soon as the preconditions pass,
        /// even if a later step fails.
        /// </summary>
        public bool UploadDeviceData(string diskName, string dataDirectory, ref string xmlName, int retries, SDCDrawMainTable rootMenu, OnNotifyDeviceUploadProcessEventHandler onNotifyDeviceUploadProcessEventHandler)
        {
            #region
            bool isAppCommEnabled = false;
            bool isUserCancel = false;
            IsAppCommunicationEnabled(out isAppCommEnabled);

            // Requires automatic communication to be enabled, an existing disk root and a root
            // menu; otherwise it returns false with nothing changed.
            if (isAppCommEnabled
                 && !string.IsNullOrEmpty(diskName) && Directory.Exists(diskName)
                 && rootMenu != null)
            {
                DateTime now = DateTime.Now;

                // Appends an underscore, a 14-digit local timestamp (four-digit year, then two
                // digits each for month, day, hour, minute and second) and ".xml".
                xmlName += "_" + now.Year.ToString("D4") + now.Month.ToString("D2") + now.Day.ToString("D2")
                            + now.Hour.ToString("D2") + now.Minute.ToString("D2") + now.Second.ToString("D2")
                            + ".xml";
                // Each of these characters is not allowed in a file name, and each is replaced by
                // an underscore throughout the name, prefix included.
                xmlName = xmlName.Replace('/', '_');
                xmlName = xmlName.Replace('\\', '_');
                xmlName = xmlName.Replace(':', '_');
                xmlName = xmlName.Replace('*', '_');
                xmlName = xmlName.Replace('\"', '_');
                xmlName = xmlName.Replace('<', '_');
                xmlName = xmlName.Replace('>', '_');
                xmlName = xmlName.Replace('|', '_');
                xmlName = xmlName.Replace('?', '_');

                // Only the first 256 characters are kept, so on a longer name the ".xml" ending is
                // cut off.
                if (xmlName.Length > 256)
                {
                    xmlName = xmlName.Substring(0, 256);
                }

                // The two parts are joined with no separator. For example, diskName
                // "\\Storage_Card" and dataDirectory "\\data" give "\\Storage_Card\\data", so
                // dataDirectory must begin with its own backslash.
                string dataDir = diskName + dataDirectory;
                if (!Directory.Exists(dataDir))
                {
                    try
                    {
                        Directory.CreateDirectory(dataDir);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteError(typeof(SDCModule), "upload create directory failed " + e.ToString());

                        return false;
                    }
                }

                // Progress starts at 0, and the callback can cancel before any device traffic.
                if (onNotifyDeviceUploadProcessEventHandler != null)
                {
                    onNotifyDeviceUploadProcessEventHandler((float)0.0, ref isUserCancel);
                }

                if (!isUserCancel)
                {
                    // The callback is also passed to the library, which can report intermediate
                    // progress while reading with the given retry count.
                    RETURNCODE retCode = SDCDeviceInterface.SDChCddbDeviceUpload(CurrentSDCDLL.CurrentDevice, retries, onNotifyDeviceUploadProcessEventHandler);

                    if (retCode == RETURNCODE.SUCCESS)
                    {
                        if (onNotifyDeviceUploadProcessEventHandler != null)
                        {
                            // 95 marks the end of the device read; the remaining step is writing
                            // the XML file.
                            onNotifyDeviceUploadProcessEventHandler((float)95.0, ref isUserCancel);
                        }

                        if (!isUserCancel)
                        {
                            // When writing fails the method returns false and no 100 notification
                            // is sent.
                            if (SDCDeviceUploader.GenerateDeviceData(rootMenu, dataDir + "\\" + xmlName))
                            {
                                if (onNotifyDeviceUploadProcessEventHandler != null)
                                {
                                    onNotifyDeviceUploadProcessEventHandler((float)100.0, ref isUserCancel);
                                }

                                return true;
                            }
                        }
                    }
                }
            }
            #endregion
            return false;
        }

        /// <summary>
        /// 定时器回调处理
        /// </summary>
        /// <param name="state">The timer's state, unused.</param>
        private void TimeCallBackHandler(object state)
        {
            timeCount++;
            if (timeCount > MaxTimeCount && saveUploadVarFlag == 1)
            {
                saveUploadVarFlag = 0;
                timer.Change(-1, TimePeriod);
                LogHelper.WriteDebug(this.GetType(), "SDC_GET_UploadVar_Timeout!");
                if (onNotifyDeviceUploadProcessEvent != null)
                {
                    onNotifyDeviceUploadProcessEvent(-1, ref isUserCancel);
                }
            }
        }

        /// <summary>
        /// Reads every variable item in the list and reports percentage progress, with the timer
        /// bounding the total time. Returns false for a null or empty list, on cancel or on the
        /// first failed read.
        /// </summary>
        public bool GetDeviceUploadVarMenuData(SDCDrawBase uploadVarItems, OnNotifyDeviceUploadProcessEventHandler onNotifyDeviceUploadProcessEventHandler)
        {
            if (uploadVarItems == null || uploadVarItems.DrawList.Count == 0)
            {
                return false;
            }

            this.onNotifyDeviceUploadProcessEvent = onNotifyDeviceUploadProcessEventHandler;

            int saveIndex = 0;
            isUserCancel = false;
            LogHelper.WriteDebug(this.GetType(), "uploadVar read begin ----------");

            // The first tick comes after 50 ms and then every TimePeriod; timeCount restarts at 0
            // for each read.
            if (timer != null)
            {
                timeCount = 0;
                timer.Change(50, TimePeriod);
            }

            saveUploadVarFlag = 1;

            // total counts only variable items. The division further down runs only inside the
            // variable branch, so total is at least 1 there.
            int total = uploadVarItems.DrawList.FindAll(delegate(SDCDrawBase drawItem) { return drawItem.IsVariable(); }).Count;
            foreach (SDCDrawBase item in uploadVarItems.DrawList)
            {
                if (isUserCancel)
                {
                    return false;
                }

                if (item.IsVariable())
                {
                    string strValue = string.Empty;
                    // Initial, stale or invalid values are read from the device. Other variables
                    // use their cached display value, without the unit when the item is an
                    // SDCDrawVariable.
                    if (item.GetVariableStatus() == instanceDataState.IDS_INITIAL
                        || item.GetVariableStatus() == instanceDataState.IDS_STALE
                        || item.GetVariableStatus() == instanceDataState.IDS_INVALID)
                    {
                        if (!ReadVarValue(item, ref strValue))
                        {
                            LogHelper.WriteDebug(this.GetType(), " ReadVarValue failed:----" + item.GetLabel() + "," + item.SymbolID.ToString());
                            return false;
                        }
                    }
                    else
                    {
                        SDCDrawVariable itemVar = item as SDCDrawVariable;
                        if (itemVar != null)
                        {
                            strValue = itemVar.GetDisplayValueWithoutUnit();
                        }
                        else
                        {
                            strValue = item.GetDisplayValue();
                        }
                    }

                    saveIndex++;

                    if (onNotifyDeviceUploadProcessEvent != null)
                    {
                        // Integer arithmetic before conversion to float. Example: with 3 items the
                        // steps are 33, 66 and 100. saveIndex and total both count only variable
                        // items.
                        float saveRate = saveIndex * 100 / total;
                        // On reaching 100 the timer is stopped and the in-progress flag cleared
                        // before the final callback, so a late tick cannot report a timeout after
                        // success.
                        if (saveRate >= 100)
                        {
                            saveUploadVarFlag = 0; //Read complete
                            timer.Change(-1, TimePeriod);
                            LogHelper.WriteDebug(this.GetType(), "SDC_GET_UploadVar_OK!");
                        }
                        onNotifyDeviceUploadProcessEvent(saveRate, ref isUserCancel);
                    }
                }
            }

            return true;
        }

        #endregion
        /// <summary>
        /// Decides whether the read methods request offline values and whether ReadVarValue returns
        /// the default display string.
        /// </summary>
        public DeviceEditMode DeviceEditMode { get; set; }
        public UploadVarMenuMode UploadVarMenuMode { get; set; }

        /// <summary>
        /// Needs a nonzero item pointer, a nonzero SymbolID and an open device. It succeeds only
        /// when both the write and the item's refresh actions return SUCCESS.
        /// </summary>
        public bool WriteVarValue(SDCDrawBase drawBaseitem)
        {
            if (drawBaseitem.GetItem() == IntPtr.Zero
                || drawBaseitem.SymbolID == 0)
            {
                return false;
            }

            IntPtr pDevice = CurrentSDCDLL.CurrentDevice;
            if (pDevice != IntPtr.Zero)
            {
                RETURNCODE retCode;
                retCode = SDCDeviceInterface.SDChCddbDeviceWriteVariableValueByPtr(pDevice, 1, drawBaseitem.GetItem());
                if (retCode == RETURNCODE.SUCCESS
                    && drawBaseitem.DoRefreshActions() == RETURNCODE.SUCCESS)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// value is left unchanged on any failure. Offline mode returns the variable's default
        /// display string; online mode returns SDCDrawVariable.ReadValue, or GetDisplayValue for
        /// other items.
        /// </summary>
        public bool ReadVarValue(SDCDrawBase drawBaseitem, ref string value)
        {
            if (drawBaseitem.GetItem() == IntPtr.Zero
                || drawBaseitem.SymbolID == 0)
            {
                return false;
            }

            IntPtr pDevice = CurrentSDCDLL.CurrentDevice;
            if (pDevice != IntPtr.Zero)
            {
                RETURNCODE retCode = SDCDeviceInterface.SDChCddbDeviceReadVariableValueByPtr(pDevice, 1, drawBaseitem.GetItem(), DeviceEditMode == DeviceEditMode.Offline);

                if (retCode == RETURNCODE.SUCCESS)
                {
                    if (DeviceEditMode == DeviceEditMode.Offline)
                    {
                        value = GetDefaultDisplayValue(drawBaseitem.GetItem());
                    }
                    else
                    {
                        SDCDrawVariable drawVar = drawBaseitem as SDCDrawVariable;
                        if (drawVar != null)
                        {
                            value = drawVar.ReadValue();
                        }
                        else
                        {
                            value = drawBaseitem.GetDisplayValue();
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads by symbol ID. A zero pointer back from the library means failure, otherwise the
        /// valid display string is returned.
        /// </summary>
        public bool ReadVarValue(uint symbolID, ref string value)
        {
            if (symbolID == 0)
            {
                return false;
            }

            IntPtr pDevice = CurrentSDCDLL.CurrentDevice;
            if (pDevice != IntPtr.Zero)
            {
                IntPtr varPtr = SDCDeviceInterface.SDChCddbDeviceReadVariableValueByID(pDevice, 1, symbolID, DeviceEditMode == DeviceEditMode.Offline);
                if (varPtr != IntPtr.Zero)
                {
                    value = SDChCVarInterface.hCVarGetValidDisplayValueString(varPtr);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string for a zero pointer; otherwise the library's default display
        /// string with surrounding white space removed.
        /// </summary>
        public string GetDefaultDisplayValue(IntPtr hCVarPtr)
        {
            string defaultValue = string.Empty;

            if (hCVarPtr != IntPtr.Zero)
            {
                defaultValue = SDChCVarInterface.hCVarGetDefaultDisplayValueString(hCVarPtr);
            }

            return defaultValue.Trim();
        }

        /// <summary>
        /// Reads with the same offline flag as ReadVarValue, but always returns the default display
        /// string, whichever mode is set.
        /// </summary>
        public bool ReadVarDefaultValue(SDCDrawBase drawBaseitem, ref string value)
        {
            if (drawBaseitem.GetItem() == IntPtr.Zero
                || drawBaseitem.SymbolID == 0)
            {
                return false;
            }

            IntPtr pDevice = CurrentSDCDLL.CurrentDevice;
            if (pDevice != IntPtr.Zero)
            {
                RETURNCODE retCode;
                retCode = SDCDeviceInterface.SDChCddbDeviceReadVariableValueByPtr(pDevice, 1, drawBaseitem.GetItem(), DeviceEditMode == DeviceEditMode.Offline);

                if (retCode == RETURNCODE.SUCCESS)
                {
                    value = GetDefaultDisplayValue(drawBaseitem.GetItem());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On success cmdNum and transactionNum hold the library's values for reading the variable;
        /// any return code other than SUCCESS gives false.
        /// </summary>
        public bool GetReadVariableCmd(IntPtr varItemPtr, ref int cmdNum, ref int transactionNum)
        {
            IntPtr pDevice = CurrentSDCDLL.CurrentDevice;
            RETURNCODE retCode = SDCDeviceInterface.SDChCddbDeviceGetReadVariableCmd(pDevice, varItemPtr, ref cmdNum, ref transactionNum);
            if (retCode != RETURNCODE.SUCCESS)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same contract as GetReadVariableCmd, for the write command.
        /// </summary>
        public bool GetWriteVariableCmd(IntPtr varItemPtr, ref int cmdNum, ref int transactionNum)
        {
            IntPtr pDevice = CurrentSDCDLL.CurrentDevice;
            RETURNCODE retCode = SDCDeviceInterface.SDChCddbDeviceGetWriteVariableCmd(pDevice, varItemPtr, ref cmdNum, ref transactionNum);
            if (retCode != RETURNCODE.SUCCESS)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches the log buffer address first and builds the handler delegate only once, so later
        /// starts reuse the same delegate. Always returns true.
        /// </summary>
        private bool RegisterUpdateLogEvent()
        {
            FdiServerLogBuffPtr = GetLogBuffPtr();
            if (updateLogEventHandler == null)
            {
                updateLogEventHandler = new UpdateLogEventHandler(UpdateLogEvent);
            }
            LogHelper.WriteDebug(this.GetType(), "RegisterUpdateLogEvent---");
            RegisterUpdateLogEvent(updateLogEventHandler);
            return true;
        }

        /// <summary>
        /// The callback body is empty, so log updates from the library are received but not
        /// processed.
        /// </summary>
        private void UpdateLogEvent(UInt16 logInfoLen)
        {
        }

        #endregion

        #region 私有变量
        /// <summary>
        /// Lock used only while creating the singleton.
        /// </summary>
        private static object syncObject = new object();

        /// <summary>
        /// volatile, so a thread that passes the unlocked null check in SDCInstance reads the
        /// published reference.
        /// </summary>
        private static volatile SDCModule sdcInstance = null;

        /// <summary>
        /// Set only when a full registration pass ends with a zero result code, and cleared by
        /// CloseSDCModule. It decides between full registration and re-registering only the once
        /// handlers.
        /// </summary>
        protected bool moduleRegistered = false;

        protected string language;

        protected string libraryPath;

        /// <summary>
        /// Handle of the auto-reset gate event shared by start and close.
        /// </summary>
        protected IntPtr SDCModuleOperatingEvent;

        /// <summary>
        /// True while auto refresh is disabled; commStack keeps the values saved by nested disable
        /// calls.
        /// </summary>
        protected bool isDisableAutoRefresh;

        protected Stack<bool> commStack;

        protected bool isDisposed;

        /// <summary>
        /// Set from GetLogBuffPtr on each registration pass.
        /// </summary>
        private IntPtr FdiServerLogBuffPtr = IntPtr.Zero;
        protected List<GCHandle> delegateGCHandleList;//eternal delegate list
        protected List<GCHandle> delegateOnceGCHandleList;//onetime delegate list

        #endregion

        #region SDC模块启动过程函数

        /// <summary>
        /// Work item queued by RunStartSDCModuleThread. It waits on the gate and runs
        /// StartSDCModule only when the gate is taken. A timeout or wait failure reports its own
        /// result code with the current state, and exceptions are logged, not rethrown.
        /// </summary>
        protected void StartSDCModuleAcquireThread(object notused)
        {
            try
            {
                uint waitResult = Native.WaitForSingleObject(SDCModuleOperatingEvent, WaitSDCModuleStartTimeInMS);

                switch (waitResult)
                {
                    case Native.WAIT_OBJECT_0:
                        StartSDCModule();
                        break;
                    case Native.WAIT_TIMEOUT:
                        LogHelper.WriteError(this.GetType(), "StartSDCModuleAcquireThread get thread right timeout");
                        if (SDCModuleOperatingInfo != null)
                        {
                            bool isUserCancel = false;
                            SDCModuleOperatingInfo(
                                (uint)SDCModuleOperatingResultCode.WaitThreadRightTimeout,
                                0,
                                0,
                                ref isUserCancel,
                                SDCModuleState);
                        }
                        break;
                    case Native.WAIT_FAILED:
                        LogHelper.WriteError(this.GetType(), "StartSDCModuleAcquireThread get thread right event failed");
                        if (SDCModuleOperatingInfo != null)
                        {
                            bool isUserCancel = false;
                            SDCModuleOperatingInfo(
                                (uint)SDCModuleOperatingResultCode.WaitThreadRightFailed,
                                0,
                                0,
                                ref isUserCancel,
                                SDCModuleState);
                        }
                        break;
                    default:
                        //Ignore all other return code
                        break;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteFatal(this.GetType(), string.Format("In StartSDCModuleAcquireThread got exception: {0},\n{1}", e.Message, e));
            }
        }

        /// <summary>
        /// Registers callbacks (a full pass, or only the once handlers after an earlier full
        /// success), then starts the library when registration is complete. The result bits decide
        /// between Online and Started, and the gate is signalled at the end either way.
        /// </summary>
        public void StartSDCModule()
        {
            SDCModuleState = SDCModuleOperatingState.StartingUp;
            uint resultCode = 0;
            bool commSupportRegistered = false;
            bool allModuleRegisterOk = false;
            // Optional modules start as true so an absent module adds no error bit;
            // commSupportRegistered starts false, so a missing CommunicationSupport sets the
            // CommunicationSupport bit.
            bool methodSupportRegisterOk = true;
            bool logSupportRegistered = true;
            bool threadSupportRegisterOk = true;
            bool fileSupportRegistered = true;
            bool onceEventRegisterOk = true;
            uint sdcDllRetCode = 0;

            if (!moduleRegistered)
            {
                #region 1 注册C#程序给SDCDLL的回调函数

                LogHelper.WriteInfo(this.GetType(), "StartSDCModule module no registerd,going to register");
                try
                {
                    // The log callback is registered before module support; an exception from
                    // either marks module support as failed.
                    RegisterUpdateLogEvent();
                    allModuleRegisterOk = RegisterModuleSupport();
                }
                catch (Exception e)
                {
                    LogHelper.WriteFatal(this.GetType(), string.Format("RegisterModuleSupport got exception {0}", e));
                    allModuleRegisterOk = false;
                }

                IsModuleSupport = allModuleRegisterOk ? true : false;

                // Communication callbacks are attempted only after module support succeeds, and
                // the once handlers count toward IsCommunicationSupport.
                if (IsModuleSupport)
                {
                    if (CommunicationSupport != null)
                    {
                        try
                        {
                            commSupportRegistered = RegisterCommunicationSupport();

                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteFatal(this.GetType(), string.Format("RegisterCommSupport got exception {0}", e));
                            commSupportRegistered = false;
                        }

                        try
                        {
                            onceEventRegisterOk = RegisterOnceFunction();
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteFatal(this.GetType(), string.Format("RegisterOnceFunction got exception {0}", e));
                            onceEventRegisterOk = false;
                        }

                        IsCommunicationSupport = (commSupportRegistered && onceEventRegisterOk) ? true : false;
                    }
                }

                // Thread, method, log and file support depend on communication support; when it
                // failed these flags keep their earlier values.
                if (IsCommunicationSupport)
                {
                    if (ThreadSupport != null)
                    {
                        try
                        {
                            threadSupportRegisterOk = RegisterThreadSupport();
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteFatal(this.GetType(), string.Format("RegisterThreadSupport got exception {0}", e));
                            threadSupportRegisterOk = false;
                        }
                        IsThreadSupport = (threadSupportRegisterOk) ? true : false;
                    }
                    else
                    {
                        IsThreadSupport = false;
                    }

                    if (MethodSupport != null)
                    {
                        try
                        {
                            methodSupportRegisterOk = RegisterMethodSupport();
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteFatal(this.GetType(), string.Format("RegisterMethodSupport got exception {0}", e));
                            methodSupportRegisterOk = false;
                        }
                        IsMethodSupport = (methodSupportRegisterOk) ? true : false;
                    }
                    else
                    {
                        IsMethodSupport = false;
                    }

                    if (LogSupport != null)
                    {
                        try
                        {
                            logSupportRegistered = RegisterLogSupport();
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteFatal(this.GetType(), string.Format("RegisterLogSupport got exception {0}", e));
                            logSupportRegistered = false;
                        }

                        IsLogSupport = (logSupportRegistered) ? true : false;
                        if (IsLogSupport)
                        {
                            // LogSetup runs only after the log callback is registered.
                            LogSupport.LogSetup();
                        }
                    }
                    else
                    {
                        IsLogSupport = false;
                    }

                    if (FileSupport != null)
                    {
                        try
                        {
                            fileSupportRegistered = RegisterFileSupport();
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteFatal(this.GetType(), string.Format("RegisterFileSupport got exception {0}", e));
                            fileSupportRegistered = false;
                        }
                        IsFileSupport = (fileSupportRegistered) ? true : false;
                    }
                    else
                    {
                        IsFileSupport = false;
                    }
                }

                // Each failure adds its own bit. For example, failed method and log registration
                // give MethodSupport | LogSupport. moduleRegistered then stays false, the library
                // is not started, and the state becomes Started with that code reported.
                if (!threadSupportRegisterOk)
                {
                    resultCode |= (uint)SDCModuleOperatingResultCode.ThreadSupport;
                }

                if (!commSupportRegistered)
                {
                    resultCode |= (uint)SDCModuleOperatingResultCode.CommunicationSupport;
                }

                if (!logSupportRegistered)
                {
                    resultCode |= (uint)SDCModuleOperatingResultCode.LogSupport;
                }

                if (!methodSupportRegisterOk)
                {
                    resultCode |= (uint)SDCModuleOperatingResultCode.MethodSupport;
                }

                if (!fileSupportRegistered)
                {
                    resultCode |= (uint)SDCModuleOperatingResultCode.FileSupport;
                }

                if (!allModuleRegisterOk)
                {
                    resultCode |= (uint)SDCModuleOperatingResultCode.NoResponse;
                }

                if (resultCode == 0)
                {
                    moduleRegistered = true;
                }

                #endregion
            }
            else
            {
                #region For fail before,retry next time,use without reg
                // A later start after a full registration pass: only the once handlers are
                // registered again.
                LogHelper.WriteInfo(this.GetType(), "StartSDCModule module registed");
                try
                {
                    // Frees the previous once-handles before allocating new ones, so repeated
                    // starts do not pile up delegate handles.
                    ReleaseOnceDelegateList();

                    if (!RegisterOnceFunction())
                    {
                        LogHelper.WriteError(this.GetType(), "ReRegisterOnceFunction failed");
                        resultCode |= (uint)SDCModuleOperatingResultCode.CommunicationSupport;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteFatal(this.GetType(), string.Format("ReRegist got exception {0}", e));
                }

                #endregion
            }
            #region Start sdc dll
            // The library is started only when registration succeeded, either in this call's full
            // pass or in an earlier one.
            if (moduleRegistered)
            {
                LogHelper.WriteInfo(this.GetType(), "all module registe succeed");
                EnableSupportModules(true);

                // Clears any disable left from a previous session, such as the one pushed by
                // CloseSDCModule.
                ResetCommunicationStatus();

                SDCDLL sdcDLL = new SDCDLL();

                try
                {
                    LogHelper.WriteInfo(this.GetType(), "StartSDCDLL: " + DeviceEditMode.ToString());
                    //设置设备模式 用于广播与下载模式中SetDeviceEditMode
                    SetDeviceEditMode(DeviceEditMode);
                    sdcDllRetCode = StartSDCDLL(ref sdcDLL, SDCLanguage, this.SDCDDLibraryPath, this.DeviceIdentity);
                    LogHelper.WriteInfo(this.GetType(), "StartSDCDLL over!");
                }
                catch (Exception e)
                {
                    LogHelper.WriteFatal(this.GetType(), string.Format("StartSDCDLL got exception : {0}", e));
                    // An exception from the native start adds the StartSDCDLLFailed bit;
                    // sdcDllRetCode is otherwise the library's own return value.
                    sdcDllRetCode |= (uint)SDCModuleOperatingResultCode.StartSDCDLLFailed;
                }

                // Assigned even when StartSDCDLL threw, in which case it is the default structure
                // created above.
                CurrentSDCDLL = sdcDLL;
            }
            #endregion
            // Registration bits and the library's return code share one value, so either makes the
            // start count as failed.
            resultCode |= sdcDllRetCode;

            if (resultCode != 0)
            {
                LogHelper.WriteError(this.GetType(), "StartSDCDLL");
                // Failure leaves the state at Started, not Online, and the gate is released so a
                // later start or close can proceed.
                SDCModuleState = SDCModuleOperatingState.Started;
                if (SDCModuleOperatingInfo != null)
                {
                    bool isUserCancel = false;
                    SDCModuleOperatingInfo(resultCode, 0, 0, ref isUserCancel, SDCModuleState);
                }
                Native.SetEvent(SDCModuleOperatingEvent);
            }
            else
            {
                LogHelper.WriteInfo(this.GetType(), "StartSDCModule succeed");
                // Success first refreshes the extended device status, then reports progress 100
                // with the Online state.
                SDCModuleState = SDCModuleOperatingState.Online;

                NotifyUIDeviceStatusUpdateExtendTabAsync();
                if (SDCModuleOperatingInfo != null)
                {
                    bool isUserCancel = false;
                    SDCModuleOperatingInfo(0, 0, 100, ref isUserCancel, SDCModuleState);
                }
                Native.SetEvent(SDCModuleOperatingEvent);
            }
        }
        #endregion

        #region 关闭SDC模块相关函数
        /// <summary>
        /// Order matters. Auto refresh is stopped and the library closed first, then support is
        /// disabled, the callbacks are deregistered, and only then are the pinned delegates freed.
        /// Freeing them earlier could leave native code holding pointers to collected delegates.
        /// </summary>
        public void CloseSDCModule()
        {
            try
            {
                SDCModuleState = SDCModuleOperatingState.Closing;
                if (CommunicationSupport != null)
                {
                    //关闭DD文件对设备的自动刷新
                    DisableAppCommunicationRequest();
                }
                // A single fixed wait, not a loop; the library is closed after it whether or not
                // the module became ready.
                if (!IsSDCModuleReadyToClose())
                {
                    LogHelper.WriteWarn(this.GetType(), "In CloseSDCModule, not ready to close");
                    Thread.Sleep((int)WaitSDCModuleReadyToCloseTimeInMS);
                }
                LogHelper.WriteWarn(this.GetType(), "In CloseSDCModule, will close SDCDLL");
                CloseSDCDLL();
                // Cleared so the next StartSDCModule runs a full registration pass.
                moduleRegistered = false;

                if (IsLogSupport)
                {
                    LogSupport.LogExit();
                }
                EnableSupportModules(false);

                // Short pause between disabling the support modules and removing their callbacks.
                Thread.Sleep(100);

                //在SDC后 再注销回调函数
                DeregisterLogSupport();
                DeregisterCommSupport();
                DeregisterMethodSupport();
                DeregisterThreadSupport();
                DeregisterFileSupport();
                DeregisterModuleSupport();


                // Both lists are freed and cleared, so a later close finds them empty.
                ReleaseDelegateList();
                ReleaseOnceDelegateList();
            }
            catch (Exception e)
            {
                LogHelper.WriteFatal(this.GetType(), string.Format("In CloseSDCModule, got exception {0}", e));
            }

            // Runs even after an exception above, so listeners always receive Closed and the gate
            // is always signalled.
            if (SDCModuleOperatingInfo != null)
            {
                bool isUserCancel = false;
                SDCModuleOperatingInfo(0, 0, 0, ref isUserCancel, SDCModuleOperatingState.Closed);
            }

            Native.SetEvent(SDCModuleOperatingEvent);
            SDCModuleState = SDCModuleOperatingState.Closed;
            LogHelper.WriteWarn(this.GetType(), "CloseSDCModule ..END");
            // Static flag set at the end of every close; this class never resets it.
            SDCModule.CloseSDCModuleFlag = true;
        }

        /// <summary>
        /// Ready only when each configured part agrees: auto communication must be off when
        /// CommunicationSupport is set, and methods must be ready to close when MethodSupport is
        /// set. With neither set it is true.
        /// </summary>
        protected bool IsSDCModuleReadyToClose()
        {
            bool result = true;
            bool isAppCommEnabled = false;
            bool isMethodReadyToClose = false;

            if (CommunicationSupport != null)
            {
                IsAppCommunicationEnabled(out isAppCommEnabled);
                result &= (!isAppCommEnabled);
            }
            if (MethodSupport != null)
            {
                isMethodReadyToClose = IsMethodReadyToClose();
                result &= isMethodReadyToClose;
            }

            return result;
        }

        /// <summary>
        /// False when no device is open, so a module with MethodSupport set but no device counts as
        /// not ready and close sleeps first.
        /// </summary>
        public bool IsMethodReadyToClose()
        {
            bool result = false;

            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero)
            {
                result = SDCDeviceInterface.SDChCddbDeviceIsMethodReadyToClose(CurrentSDCDLL.CurrentDevice);
            }

            return result;
        }

        /// <summary>
        /// False without a device; otherwise the library's method-executing state.
        /// </summary>
        public bool IsMethodExcuting()
        {
            bool result = false;

            if (CurrentSDCDLL.CurrentDevice != IntPtr.Zero)
            {
                result = SDCDeviceInterface.SDChCddbDeviceIsMethodExecuting(CurrentSDCDLL.CurrentDevice);
            }

            return result;
        }
        #endregion

        #region 接受模块操作异步返回事件信息
        public static bool CloseSDCModuleFlag = false;
        /// <summary>
        /// Called by the library and once after a successful start. A failed query keeps the
        /// previous ExtendDeviceStatus and bit count.
        /// </summary>
        protected void NotifyUIDeviceStatusUpdateExtendTabAsync()
        {
            List<ResponseCode> deviceStatusList;
            int deviceStatusBitCount;
            if (GetExtendDeviceStatus(out deviceStatusList, out deviceStatusBitCount))
            {
                this.ExtendDeviceStatus = deviceStatusList;
                this.ExtendDeviceStatusBitCount = deviceStatusBitCount;
            }
        }

        /// <summary>
        /// Store the raw status bytes pushed by the library; readers see the last value received.
        /// </summary>
        protected void UpdateUICommStatusAsync(byte commStatus)
        {
            this.StandardCommStatus = commStatus;
        }

        protected void UpdateUIDeviceStatusAsync(byte deviceStatus)
        {
            this.StandardDeviceStatus = deviceStatus;
        }

        /// <summary>
        /// Managed copy of the refresh period; only SetUpdatePeriod also sends it to the library.
        /// </summary>
        public int UpdatePeriod { get; set; }

        public List<ResponseCode> ExtendDeviceStatus { get; protected set; }

        public int ExtendDeviceStatusBitCount { get; protected set; }

        public byte StandardDeviceStatus { get; protected set; }

        public byte StandardCommStatus { get; protected set; }
        #endregion

        #region 注册SDC回调函数
        /// <summary>
        /// SendCommandSyncEvent is required, and a missing or multicast value fails the call.
        /// SDCModuleOperatingInfo is registered only when it has one target, and skipping it does
        /// not count as failure. Handles go to the once list, which is freed before each
        /// re-registration.
        /// </summary>
        protected bool RegisterOnceFunction()
        {
            bool isRegisOk = true;

            if (CommunicationSupport != null
                && CommunicationSupport.SendCommandSyncEvent != null
                && CommunicationSupport.SendCommandSyncEvent.GetInvocationList().Length == 1)
            {
                delegateOnceGCHandleList.Add(GCHandle.Alloc(CommunicationSupport.SendCommandSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterSendCommandSyncEventHandler(CommunicationSupport.SendCommandSyncEvent);
            }
            else
            {
                isRegisOk = false;
            }
            if (SDCModuleOperatingInfo != null
                 && SDCModuleOperatingInfo.GetInvocationList().Length == 1)
            {
                delegateOnceGCHandleList.Add(GCHandle.Alloc(SDCModuleOperatingInfo, GCHandleType.Normal));
                isRegisOk &= RegisterSDCModuleOperatingInfoEventHandler(SDCModuleOperatingInfo);
            }
            return isRegisOk;
        }
        /// <summary>
        /// The four sync delegates must each have exactly one target or nothing is registered.
        /// NotifyUIUpdateAsyncEvent is then required, and its absence returns false after the first
        /// four were already pinned and registered. The remaining three are registered only when
        /// set.
        /// </summary>
        protected bool RegisterModuleSupport()
        {
            bool isRegisOk = true;

            if (DisableAppCommunicationRequestSyncEvent != null
                && DisableAppCommunicationRequestSyncEvent.GetInvocationList().Length == 1
                && EnableAppCommunicationRequestSyncEvent != null
                && EnableAppCommunicationRequestSyncEvent.GetInvocationList().Length == 1
                && IsAppCommunicationEnabledSyncEvent != null
                && IsAppCommunicationEnabledSyncEvent.GetInvocationList().Length == 1
                && SystemSleepEvent != null
                 && SystemSleepEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(IsAppCommunicationEnabledSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterIsAppCommunicationEnabledSyncEventHandler(IsAppCommunicationEnabledSyncEvent);

                delegateGCHandleList.Add(GCHandle.Alloc(DisableAppCommunicationRequestSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterDisableAppCommunicationRequestSyncEventHandler(DisableAppCommunicationRequestSyncEvent);

                delegateGCHandleList.Add(GCHandle.Alloc(EnableAppCommunicationRequestSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterEnableAppCommunicationRequestSyncEventHandler(EnableAppCommunicationRequestSyncEvent);

                delegateGCHandleList.Add(GCHandle.Alloc(SystemSleepEvent, GCHandleType.Normal));
                isRegisOk &= RegisterSystemSleepEventHandler(SystemSleepEvent);
            }
            else
            {
                isRegisOk = false;
            }

            if (isRegisOk)
            {
                if (NotifyUIUpdateAsyncEvent != null
                && NotifyUIUpdateAsyncEvent.GetInvocationList().Length == 1)
                {
                    delegateGCHandleList.Add(GCHandle.Alloc(NotifyUIUpdateAsyncEvent, GCHandleType.Normal));
                    isRegisOk &= RegisterNotifyUIUpdateAsyncEventHandler(NotifyUIUpdateAsyncEvent);
                }
                else
                {
                    isRegisOk = false;
                    return isRegisOk;
                }

                if (NotifyUIDeviceStatusUpdateExtendTabAsyncEvent != null
                    && NotifyUIDeviceStatusUpdateExtendTabAsyncEvent.GetInvocationList().Length == 1)
                {
                    delegateGCHandleList.Add(GCHandle.Alloc(NotifyUIDeviceStatusUpdateExtendTabAsyncEvent, GCHandleType.Normal));
                    isRegisOk &= RegisterNotifyUIDeviceStatusUpdateExtendTabAsyncEventHandler(NotifyUIDeviceStatusUpdateExtendTabAsyncEvent);
                }

                if (UpdateUICommStatusAsyncEvent != null
                    && UpdateUICommStatusAsyncEvent.GetInvocationList().Length == 1)
                {
                    delegateGCHandleList.Add(GCHandle.Alloc(UpdateUICommStatusAsyncEvent, GCHandleType.Normal));
                    isRegisOk &= RegisterUpdateUICommStatusAsyncEventHandler(UpdateUICommStatusAsyncEvent);
                }

                if (UpdateUIDeviceStatusAsyncEvent != null
                    && UpdateUIDeviceStatusAsyncEvent.GetInvocationList().Length == 1)
                {
                    delegateGCHandleList.Add(GCHandle.Alloc(UpdateUIDeviceStatusAsyncEvent, GCHandleType.Normal));
                    isRegisOk &= RegisterUpdateUIDeviceStatusAsyncEventHandler(UpdateUIDeviceStatusAsyncEvent);
                }
            }

            return isRegisOk;
        }

        /// <summary>
        /// All five communication callbacks must be present with one target each, or none is
        /// registered and the call fails. Otherwise the result is the AND of the five native
        /// registrations.
        /// </summary>
        protected bool RegisterCommunicationSupport()
        {
            bool isRegisOk = true;

            if (CommunicationSupport != null
                && CommunicationSupport.HandleCommRetrySyncEvent != null
                && CommunicationSupport.HandleCommRetrySyncEvent.GetInvocationList().Length == 1
                && CommunicationSupport.NotifyCommErrorResponseCodeSyncEvent != null
                && CommunicationSupport.NotifyCommErrorResponseCodeSyncEvent.GetInvocationList().Length == 1
                && CommunicationSupport.NotifyErrorResponseCodeSyncEvent != null
                && CommunicationSupport.NotifyErrorResponseCodeSyncEvent.GetInvocationList().Length == 1
                && CommunicationSupport.NotifyHostNoResponseSyncEvent != null
                && CommunicationSupport.NotifyHostNoResponseSyncEvent.GetInvocationList().Length == 1
                && CommunicationSupport.NotifyUIAbnormalDeviceStatusSyncEvent != null
                && CommunicationSupport.NotifyUIAbnormalDeviceStatusSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(CommunicationSupport.HandleCommRetrySyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterHandleCommRetrySyncEventHandler(CommunicationSupport.HandleCommRetrySyncEvent);


                delegateGCHandleList.Add(GCHandle.Alloc(CommunicationSupport.NotifyCommErrorResponseCodeSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterNotifyCommErrorResponseCodeSyncEventHandler(CommunicationSupport.NotifyCommErrorResponseCodeSyncEvent);

                delegateGCHandleList.Add(GCHandle.Alloc(CommunicationSupport.NotifyErrorResponseCodeSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterNotifyErrorResponseCodeSyncEventHandler(CommunicationSupport.NotifyErrorResponseCodeSyncEvent);

                delegateGCHandleList.Add(GCHandle.Alloc(CommunicationSupport.NotifyHostNoResponseSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterNotifyHostNoResponseSyncEventHandler(CommunicationSupport.NotifyHostNoResponseSyncEvent);

                delegateGCHandleList.Add(GCHandle.Alloc(CommunicationSupport.NotifyUIAbnormalDeviceStatusSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterNotifyUIAbnormalDeviceStatusSyncEventHandler(CommunicationSupport.NotifyUIAbnormalDeviceStatusSyncEvent);
            }
            else
            {
                isRegisOk = false;
            }

            return isRegisOk;
        }

        /// <summary>
        /// MethodSupport must be non-null; StartSDCModule checks this before calling. Each method
        /// callback is optional, so absent ones are skipped, and the result is false only when a
        /// native registration fails.
        /// </summary>
        protected bool RegisterMethodSupport()
        {
            bool isRegisOk = true;

            if (MethodSupport.CloseMethodDialogSyncEvent != null
                && MethodSupport.CloseMethodDialogSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.CloseMethodDialogSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterCloseMethodDialogSyncEventHandler(MethodSupport.CloseMethodDialogSyncEvent);
            }

            if (MethodSupport.ConstructMethodMenuSyncEvent != null
                && MethodSupport.ConstructMethodMenuSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.ConstructMethodMenuSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterConstructMethodMenuSyncEventHandler(MethodSupport.ConstructMethodMenuSyncEvent);
            }
            if (MethodSupport.ConstructMethodDialogSyncEvent != null
                && MethodSupport.ConstructMethodDialogSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.ConstructMethodDialogSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterConstructMethodDialogSyncEventHandler(MethodSupport.ConstructMethodDialogSyncEvent);
            }
            if (MethodSupport.GetUIImageSizeSyncEvent != null
                && MethodSupport.GetUIImageSizeSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.GetUIImageSizeSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterGetUIImageSizeSyncEventHandler(MethodSupport.GetUIImageSizeSyncEvent);
            }
            if (MethodSupport.GetUIStringSizeSyncEvent != null
                && MethodSupport.GetUIStringSizeSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.GetUIStringSizeSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterGetUIStringSizeSyncEventHandler(MethodSupport.GetUIStringSizeSyncEvent);
            }
            if (MethodSupport.ShowMethodsDataSyncEvent != null
                && MethodSupport.ShowMethodsDataSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.ShowMethodsDataSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterShowMethodsDataSyncEventHandler(MethodSupport.ShowMethodsDataSyncEvent);
            }
            if (MethodSupport.VariableChangeWarningSyncEvent != null
                && MethodSupport.VariableChangeWarningSyncEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.VariableChangeWarningSyncEvent, GCHandleType.Normal));
                isRegisOk &= RegisterVariableChangeWarningSyncEventHandler(MethodSupport.VariableChangeWarningSyncEvent);
            }
            if (MethodSupport.NotifyMethodExecutingEvent != null
                && MethodSupport.NotifyMethodExecutingEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(MethodSupport.NotifyMethodExecutingEvent, GCHandleType.Normal));
                isRegisOk &= RegisterNotifyMethodExecutingEventHandler(MethodSupport.NotifyMethodExecutingEvent);
            }

            return isRegisOk;
        }

        /// <summary>
        /// Registers nothing, so IsThreadSupport is true whenever ThreadSupport is set and
        /// communication support succeeded.
        /// </summary>
        protected bool RegisterThreadSupport()
        {
            return true;
        }
        /// <summary>
        /// GeneralLogEvent is read without a null check. A null value throws, and StartSDCModule
        /// catches the exception and records log support as failed.
        /// </summary>
        protected bool RegisterLogSupport()
        {
            bool isRegisOk = true;

            if (LogSupport != null && LogSupport.GeneralLogEvent.GetInvocationList().Length == 1)
            {
                delegateGCHandleList.Add(GCHandle.Alloc(LogSupport.GeneralLogEvent, GCHandleType.Normal));
                isRegisOk &= RegisterGeneralLogEventHandler(LogSupport.GeneralLogEvent);
            }
            else
            {
                isRegisOk = false;
            }

            return isRegisOk;
        }

        /// <summary>
        /// Reports failure whenever it is called; StartSDCModule calls it only when FileSupport is
        /// set.
        /// </summary>
        protected bool RegisterFileSupport()
        {
            return false;
        }
        #endregion

        #region  Release Delegate List
        /// <summary>
        /// Frees every pinned delegate and empties the list; CloseSDCModule calls this only after
        /// the matching Deregister* calls.
        /// </summary>
        protected void ReleaseDelegateList()
        {
            foreach (GCHandle delHandle in delegateGCHandleList)
            {
                delHandle.Free();
            }
            delegateGCHandleList.Clear();
        }
        protected void ReleaseOnceDelegateList()
        {
            foreach (GCHandle delHandle in delegateOnceGCHandleList)
            {
                delHandle.Free();
            }
            delegateOnceGCHandleList.Clear();
        }
        #endregion
    }
    #endregion
    #endregion

}
