/*
 * Singleton coordinator that configures the shared SDC module with communication, method and log
 * support, shows a connecting dialog, then runs the modal main form. It also reacts to error
 * callbacks from the communication layer. Callers set DeviceID and the optional settings, then
 * call StartUpSDCModule; if that returns true they call RunSDCMainForm, and CloseSDCModule or
 * Dispose tear down the form and module. The constructor wires the communication callbacks to the
 * Notify handlers. Those handlers read the main form's state, the module's edit mode,
 * SDCNoResponseCount and two display timestamps to choose between a popup, ignoring the error, or
 * shutting the main form down.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SOLVIZA.Core;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SDCModule;
using SDCModule.SDCSupportModule;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.SDCControls.Resources;

using XmasCE.OS;
using XmasCE.IO.Log;

namespace SOLVIZA.SDC
{
    /// <summary>
    /// Called through SwitchToReference, which RunSDCMainForm hands to the main form as a callback
    /// only while the form is shown.
    /// </summary>
    public delegate void OnZOrderChangedEventHandler();
    /// <summary>
    /// RunSDCMainForm raises this with true just before the main form's modal dialog and with false
    /// after it returns.
    /// </summary>
    public delegate void OnRegisterSDCMainformShowDialogEventHandler(bool startShowDialog);
    // true: start to synchronizing
    // false: synchronize complete
    public delegate void OnSynchronizeXmlHartParamsEventHandler(bool isSynchronizing);

    public class SDCManager:IDisposable
    {
        /// <summary>
        /// Lock target for the double-checked creation in Entity.
        /// </summary>
        private static object syncObject = new System.Object();
        /// <summary>
        /// volatile, so a reader in Entity that skips the lock sees a fully published instance;
        /// Dispose resets it to null, so the next Entity access builds a new manager.
        /// </summary>
        private static volatile SDCManager entity = null;
        // Manage communication 
        private ISDCCommunicationSupport  m_CommModule;                      // must create in main

        // Provide management of methods
        private SDCMethodSupport        m_MethModule;                      // must create in main

        // Provide management of logs
        private ISDCLogSupport          m_LogModule;

        // Device ID of device 
        private DeviceIdentity          m_DeviceID;           


        // Provide SDC user to display zorder changed in specific forms
        private static OnZOrderChangedEventHandler onZOrderChanged = null;
        /// <summary>
        /// Backed by a static field, so subscriptions outlive any single manager instance,
        /// including one that was disposed and rebuilt.
        /// </summary>
        public static event OnZOrderChangedEventHandler OnZOrderChangedEvent
        {
            add { onZOrderChanged += value; }
            remove { onZOrderChanged -= value; }
        }

        /// <summary>
        /// A public static field rather than an event, so any caller can replace or clear the whole
        /// handler list.
        /// </summary>
        public static OnRegisterSDCMainformShowDialogEventHandler OnRegisterSDCMainformShowDialog = null;

        // SDCModule resource data
        public bool LanugageChangeFlag = false;                               // Language changed
        /// <summary>
        /// Set by StartUpSDCModule and copied to the main form by RunSDCMainForm, so both calls
        /// must run against the same manager instance.
        /// </summary>
        private bool isDeviceExist = false;

        // SDC main form
        protected SDCMainForm sdcMainForm = null;

        // SDCModule entity for performing SDC operation
        protected SDCModule.SDCModule sdcModule = null;

        // refresh period
        protected int updatePeriod = 500;
        /// <summary>
        /// Because both stamps start at construction, the first response-code popup can appear only
        /// once DefaultIgnoreResponseCodeErrorSecond seconds have passed since the manager was
        /// created.
        /// </summary>
        protected DateTime lastResponseCodeDisplayTime = System.DateTime.Now;  // It doesn't matter where it is being created.
        protected DateTime lastHostResponseCodeDisplayTime = System.DateTime.Now;
        protected uint responseCodeErrorSkipSecond = SDCControlResourceManager.DefaultIgnoreResponseCodeErrorSecond;

        /// <summary>
        /// Raised with true after the main form closes in online mode, and with either value
        /// through TriggerOnSynchronizeXmlHartParamsEvent.
        /// </summary>
        public static event OnSynchronizeXmlHartParamsEventHandler OnSynchronizeXmlHartParams = null;
        /// <summary>
        /// The error handlers call this and use its bool result: in NotifyHostNoResponse a true
        /// result with a non-zero status code selects the popup path instead of shutting the main
        /// form down.
        /// </summary>
        public event OnCommunicationTestHandler OnCommunicationTestEvent = null;
        // Cardboard user should set the flag, using it to judge whether need to stop.
        public static bool ExitSdcMainFormFlag = true;

        #region Public Properties
        /// <summary>
        /// Double-checked locking: the outer test avoids the lock once an instance exists, and the
        /// inner test stops two threads that both saw null from each creating a manager.
        /// </summary>
        public static SDCManager Entity
        {
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                        {
                            entity = new SDCManager();
                        }
                    }
                }
                return entity;
            }
        }

        /// <summary>
        /// Created by the constructor and handed to the module by StartUpSDCModule; outside code
        /// can read it but not replace it.
        /// </summary>
        public SDCModule.SDCSupportModule.ISDCCommunicationSupport CommModule
        {
            get { return m_CommModule; }
            protected set { m_CommModule = value; }
        }

        public SDCMethodSupport MethModule
        {
            get { return m_MethModule; }
            protected set { m_MethModule = value; }
        }

        /// <summary>
        /// Optional: when null, StartUpSDCModule leaves the module's LogSupport untouched, and the
        /// progress messages are skipped.
        /// </summary>
        public SDCModule.SDCSupportModule.ISDCLogSupport LogModule
        {
            get { return m_LogModule; }
            set { m_LogModule = value; }
        }

        /// <summary>
        /// Must be non-empty before StartUpSDCModule, which otherwise returns false without opening
        /// the connecting dialog.
        /// </summary>
        public DeviceIdentity DeviceID
        {
            get { return m_DeviceID; }
            set { m_DeviceID = value; }
        }

        /// <summary>
        /// Edit mode lives on the shared SDCInstance rather than on the sdcModule field, so these
        /// three methods work even before StartUpSDCModule has run.
        /// </summary>
        public void SetDeviceEditModeOnline()
        {
            SDCModule.SDCModule.SDCInstance.DeviceEditMode = DeviceEditMode.eDeviceOnline;
        }

        public void SetDeviceEditModeOffline()
        {
            SDCModule.SDCModule.SDCInstance.DeviceEditMode = DeviceEditMode.eDeviceOffline;
        }

        public DeviceEditMode GetDeviceEditMode()
        {
            return SDCModule.SDCModule.SDCInstance.DeviceEditMode;
        }

        /// <summary>
        /// Returns null before StartUpSDCModule and after CloseSDCModule or Dispose.
        /// </summary>
        public SDCModule.SDCModule GetSDCModule()
        {
            return sdcModule;
        }

        string m_DeviceTag;
        public string DeviceTag
        {
            get { return m_DeviceTag; }
            set { m_DeviceTag = value; }
        }

        /// <summary>
        /// An empty string means "not set": StartUpSDCModule then leaves the module's language as
        /// it is.
        /// </summary>
        string m_DeviceLanguage;
        public string DeviceLanguage
        {
            get { return m_DeviceLanguage; }
            set { m_DeviceLanguage = value; }
        }

        /// <summary>
        /// An empty string means the module keeps its own library path.
        /// </summary>
        string m_DeviceLibPath;
        public string DeviceLibPath
        {
            get { return m_DeviceLibPath; }
            set { m_DeviceLibPath = value; }
        }

        /// <summary>
        /// This and the two wait times below use zero to mean "keep the module's default"; the
        /// ready-to-close value starts at zero as the default for uint.
        /// </summary>
        uint m_WaitSDCModuleStartTimeInMS;
        public uint WaitSDCModuleStartTimeInMS
        {
            get { return m_WaitSDCModuleStartTimeInMS; }
            set { m_WaitSDCModuleStartTimeInMS = value; }
        }

        uint m_WaitSDCModuleCloseTimeInMS;
        public uint WaitSDCModuleCloseTimeInMS
        {
            get { return m_WaitSDCModuleCloseTimeInMS; }
            set { m_WaitSDCModuleCloseTimeInMS = value; }
        }

        uint m_WaitSDCModuleReadyToCloseTimeInMS;
        public uint WaitSDCModuleReadyToCloseTimeInMS
        {
            get { return m_WaitSDCModuleReadyToCloseTimeInMS; }
            set { m_WaitSDCModuleReadyToCloseTimeInMS = value; }
        }
        #endregion

        /// <summary>
        /// NotifyErrorResponseCode shows popups while this is at most 5, or while a communication
        /// test reports true; otherwise it escalates to NotifyHostNoResponse. It is reset to 0 when
        /// errors are ignored and set to -1 after an escalation.
        /// </summary>
        public int SDCNoResponseCount = 0;

        #region Constructor 
        /// <summary>
        /// constructor
        /// </summary>
        protected SDCManager()
        {
            //If the value types defined in structure is by default is equals to zero including strings set it to string empty 
            //otherwise blank value will be shown.
            m_DeviceID.clear();
            // These empty strings and zeros are the "not set" markers that StartUpSDCModule tests
            // before copying each value into the module.
            DeviceLanguage = string.Empty;
            DeviceLibPath = string.Empty;
            WaitSDCModuleCloseTimeInMS = 0;
            WaitSDCModuleStartTimeInMS = 0;

            // The communication support is created once per manager and its callbacks point at
            // this instance. Both error-response-code events share one handler, so they follow the
            // same throttling and counter rules.
            m_CommModule = new SDCCommSupport();
            // Initialize the communication support interface with functions defined in SDCShell
            m_CommModule.HandleCommRetrySyncEvent = new HandleCommRetrySyncEventHandler(HandleCommRetry);
            m_CommModule.NotifyCommErrorResponseCodeSyncEvent = new NotifyCommErrorResponseCodeSyncEventHandler(NotifyErrorResponseCode);
            m_CommModule.NotifyErrorResponseCodeSyncEvent = new NotifyErrorResponseCodeSyncEventHandler(NotifyErrorResponseCode);
            m_CommModule.NotifyHostNoResponseSyncEvent = new NotifyHostNoResponseSyncEventHandler(NotifyHostNoResponse);
            m_CommModule.NotifyUIAbnormalDeviceStatusSyncEvent = new NotifyUIAbnormalDeviceStatusSyncEventHandler(NotifyUIAbnormalDeviceStatus);

            // StartUpSDCModule hands this and the communication support to the module, and
            // connects only when both are non-null.
            m_MethModule = new SDCMethodSupport();
            
        }
        #endregion

        #region Interface
        /// <summary>
        /// implement ISDCCallBack interface's NotifyUIUpdateAsync function.
        /// SDCModule CAL core notifies SDCShell to update UI
        /// </summary>
        /// <param name="messageID">message id</param>
        /// <param name="changedItem">values or variable</param>
        protected void NotifyUIUpdateAsyncHelper(uint messageID, uint changedItem)
        {
            // Asynchronous update UI
            if (sdcMainForm != null && sdcMainForm.IsRunning)
            {
                // If the form has been disposed, the handler unsubscribes itself, so the module
                // stops calling into a dead form.
                if (!sdcMainForm.IsDisposed)
                {
                    // BeginInvoke queues the update on the form's thread without waiting, so the
                    // module thread that raised the event is not held up by UI work.
                    sdcMainForm.BeginInvoke(new UIThreadDelegate(delegate
                    {                        
                        sdcMainForm.NotifyUIUpdate(messageID, changedItem);                        
                    }));
                }
                else
                {
                    // Takes effect for later notifications; the current one is dropped.
                    sdcModule.NotifyUIUpdateAsyncEvent -= NotifyUIUpdateAsyncHelper;
                }            
            }
        }

        protected void SwitchToReference()
        {
            // With no subscribers this does nothing.
            if (onZOrderChanged != null)
            {
                onZOrderChanged();
            }
        }

        protected void NotifyErrorResponseCode(IntPtr descriptionString)
        {
            
            // Checks run in order: no running or live form first, then an uninitialized main menu
            // or offline mode; both reset the counter and show nothing.
            if ((this.sdcMainForm == null) || !this.sdcMainForm.IsRunning || this.sdcMainForm.IsDisposed)
            {
                SDCNoResponseCount = 0;
                LogHelper.WriteDebug(typeof(SDCManager), "---ErrorResponseCode Notify---1");
            }
            else if (((this.sdcMainForm != null) && !this.sdcMainForm.InitializeMainMenuFlag) ||
            SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.eDeviceOffline)
            {
                SDCNoResponseCount = 0;
                LogHelper.WriteDebug(typeof(SDCManager), "---ErrorResponseCode Notify---2");
            }
            else
            {
                // Cardboard 特殊处理，UploadVar指令的错误码无弹窗
                if (SDCModule.SDCModule.SDCInstance.SendUploadVarFlag == (byte)HART_COMMAND_TYPE.SEND)
                {
                    // For an upload-var send, a test callback that exists and returns false makes
                    // the form report a communication error and the handler escalate, then return
                    // without a popup. A missing callback, or one returning true, falls through to
                    // normal handling.
                    if ((null != OnCommunicationTestEvent) && (!OnCommunicationTestEvent()))
                    {
                        if ((null != sdcMainForm) && (true == sdcMainForm.IsRunning) && false == sdcMainForm.IsDisposed)
                        {
                            LogHelper.WriteInfo(this.GetType(), "UploadVar ErrorResponseCode Notify --------");
                            sdcMainForm.NotifyCommunicationError();
                            // Status code 0 keeps isFromInteract false in NotifyHostNoResponse, so
                            // that call never takes its popup path.
                            NotifyHostNoResponse(0);
                            SDCNoResponseCount = -1;
                        }
                        return;
                    } 
                }

                String title = SDCControlResourceManager.GetString("SDC_Error_Response_Code_Title");
                // A zero pointer gives null here, so a missing description, like an empty one,
                // shows nothing.
                String errorReason = Marshal.PtrToStringUni(descriptionString);
                // Throttle: if the ignore window were 3 seconds, an error 2 seconds after the last
                // shown popup is dropped, while one 4 seconds after is shown.
                if (!string.IsNullOrEmpty(errorReason) &&
                    ((DateTime.Now - lastResponseCodeDisplayTime).TotalSeconds > SDCControlResourceManager.DefaultIgnoreResponseCodeErrorSecond))
                {
                    if (SDCNoResponseCount <= 5 || ((OnCommunicationTestEvent != null) && OnCommunicationTestEvent()))
                    {
                        if (sdcMainForm != null && sdcMainForm.IsRunning && !sdcMainForm.IsDisposed)
                        {
                            LogHelper.WriteDebug(typeof(SDCManager), "-----ErrorResponseCode Notify: " + errorReason);
                            Sound.Error();
                            GlobalPopupManager.ShowExceptionPopup(errorReason, title);
                            // The stamp moves only when a popup is actually shown, so dropped
                            // errors do not extend the quiet window.
                            lastResponseCodeDisplayTime = System.DateTime.Now;
                        }
                    }
                    else
                    {
                        // Past the count limit with no test running, the error is treated as the
                        // host not responding, and the counter is parked at -1.
                        LogHelper.WriteDebug(typeof(SDCManager), "-----ErrorResponseCodeNotify Trigger NotifyHostNoResponse(): " + errorReason);
                        NotifyHostNoResponse(0);
                        SDCNoResponseCount = -1;
                    }    
                }
            }  
        }

        protected void NotifyUIAbnormalDeviceStatus(
            IntPtr descriptString, 
            ref bool isIgnoreDeviceStatus,
            ref uint ignoreCount)
        {
            // Both outputs are always set, whether or not the form is running, telling the caller
            // to ignore the status for the resource-defined number of times.
            isIgnoreDeviceStatus = true;
            ignoreCount = SDCControlResourceManager.DefaultIgnoreAbnormalDeviceStatusCount;
            if (sdcMainForm != null && sdcMainForm.IsRunning && !sdcMainForm.IsDisposed)
            {
                String title = SDCControlResourceManager.GetString("SDC_Error_Device_Status_Title");
                String content = Marshal.PtrToStringUni(descriptString);
                if (!string.IsNullOrEmpty(content))
                {
                    LogHelper.WriteDebug(typeof(SDCManager), "-----DeviceStatus Notify: " + title + "->" + content);
                    // Only a non-empty description triggers the toolbar notification; the title is
                    // only logged.
                    SDCToolBar.TrigerDeviceStatusNotifyProc();
                }
            } 
        }

        protected int HandleCommRetry(byte retryCount)
        {
            // Returns 0 for any retry count.
            return 0;
        }

        /// <summary>
        /// communication error notification, notify the UI
        /// </summary>
        protected void NotifyHostNoResponse(int statusCode)
        {
            // isFromInteract is true only for a non-zero status code while the test callback
            // returns true; every call inside this class passes 0, so those calls never set it.
            bool isFromInteract = false;
            if (statusCode != 0 && OnCommunicationTestEvent != null && OnCommunicationTestEvent())
            {
                isFromInteract = true;
            }

            // While critical parameters are being read, a non-test no-response shuts the form
            // down. This block does not return, and because IsRunning is now false, the check
            // below then takes its logging-only branch.
            if ((sdcMainForm != null) && (sdcMainForm.ReadCriticalParamsSatus == (byte)SDCModule.ReadCriticalParamsSatus.Start) && !isFromInteract)
            {
                // CloseAll is set and requests are disabled before IsRunning is cleared and the UI
                // work starts, so callbacks arriving meanwhile see a stopped form.
                SDCBaseForm.CloseAll = true;

                sdcModule.DisableAppCommunicationRequest();
                sdcMainForm.IsRunning = false;
                // Invoke blocks this thread until the UI thread has closed every form.
                sdcMainForm.Invoke(new SOLVIZA.SDCControls.Forms.MethodInvoker(delegate
                {
                    LogHelper.WriteDebug(this.GetType(), "-----ReadCriticalParams HostNoResponse Notify: " + statusCode.ToString());
                    Sound.Error();                    
                    sdcMainForm.CloseAllForms();    
                    SDCManager.ExitSdcMainFormFlag = true;
                }));
            }

            // With no running form, or in offline mode, the call is only logged; offline mode also
            // disables further application communication requests.
            if ((null == sdcMainForm) || (!sdcMainForm.IsRunning) || sdcMainForm.IsDisposed || 
            (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.eDeviceOffline))
            {
                LogHelper.WriteInfo(this.GetType(), "-----NotifyHostNoResponse --------" + statusCode.ToString());
                if ((sdcModule != null) && (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.eDeviceOffline))
                    sdcModule.DisableAppCommunicationRequest();
            }
            else
            {
                // A test-driven no-response during a renew-var upload only marks the communication
                // error on the form and returns, with no popup or shutdown.
                if (isFromInteract && SDCModule.SDCModule.SDCInstance.SendUploadVarFlag == (byte)HART_COMMAND_TYPE.RENEW_VAR)
                {
                    if ((null != sdcMainForm) && (true == sdcMainForm.IsRunning) && false == sdcMainForm.IsDisposed)
                    {
                        sdcMainForm.NotifyCommunicationError();
                        LogHelper.WriteInfo(this.GetType(), "UploadVar ReadCriticalParams NotifyHostNoResponse :" + statusCode.ToString()); 
                        return;
                    }
                }
                // Cardboard 特殊处理 : Upload 指令中内部自行发送读取参数指令情况，屏蔽HostNoResponse消息，无弹窗且不退出软件
                if (!isFromInteract && SDCModule.SDCModule.SDCInstance.SendUploadVarFlag == (byte)HART_COMMAND_TYPE.SEND)
                {
                    if ((null != sdcMainForm) && (true == sdcMainForm.IsRunning) && false == sdcMainForm.IsDisposed)
                    {
                        sdcMainForm.NotifyCommunicationError();
                        LogHelper.WriteInfo(this.GetType(), "UploadVar Send NotifyHostNoResponse --------");
                    }
                }

                LogHelper.WriteInfo(this.GetType(), "NotifyHostNoResponse --------" + statusCode.ToString());
                // Generate a unattended communication bad responses
                String title = SDCControlResourceManager.GetString("SDC_Host_No_Response_Title");
                String strText = SDCControlResourceManager.GetString("SDC_Host_No_Response_Message");
                // The test popup has its own timestamp, so it throttles separately from
                // response-code popups. The check uses the no-response message, but the popup
                // shows the HART_Error_2 text under the response-code title.
                if (isFromInteract && !string.IsNullOrEmpty(strText)
                && (System.DateTime.Now - this.lastHostResponseCodeDisplayTime).TotalSeconds >
                    SDCControlResourceManager.DefaultIgnoreResponseCodeErrorSecond)
                {
                    if (sdcMainForm != null && sdcMainForm.IsRunning && !sdcMainForm.IsDisposed)
                    {
                        Sound.Error();
                        title = SDCControlResourceManager.GetString("SDC_Error_Response_Code_Title");
                        strText = SDCControlResourceManager.GetString("HART_Error_2");
                        LogHelper.WriteDebug(this.GetType(), "-----HostNoResponse Notify: " + strText);
                        GlobalPopupManager.ShowExceptionPopup(strText, title);
                        this.lastHostResponseCodeDisplayTime = System.DateTime.Now;
                    }
                }
                else if (!isFromInteract)
                {
                    // The non-test path shuts the main form down. IsRunning is cleared before
                    // Invoke, so callbacks arriving during the shutdown fall into the logging-only
                    // branch.
                    if (sdcMainForm != null && sdcMainForm.IsRunning && !sdcMainForm.IsDisposed)
                    {
                        SDCBaseForm.CloseAll = true;

                        sdcModule.DisableAppCommunicationRequest();
                        sdcMainForm.IsRunning = false;

                        sdcMainForm.Invoke(new SOLVIZA.SDCControls.Forms.MethodInvoker(delegate
                        {
                            Sound.Error();
                            GlobalPopupManager.ShowMessagePopup(strText, title, MessageBoxButtons.OK, MessageBoxIcon.Warning, 5000);
                            // The exiting splash and form closure run only if the form is still
                            // undisposed once the message popup returns.
                            if (!sdcMainForm.IsDisposed)
                            {
                                GlobalPopupManager.ShowSplashingPopup(SDCBaseForm.CloseAllFormSplashingID, SDCControlResourceManager.GetString("SDC_Exiting"), SDCControlResourceManager.GetString("SDC_Host_No_Response_Title"));
                                sdcMainForm.CloseAllForms();
                                SDCManager.ExitSdcMainFormFlag = true;
                            }
                        }));
                    }
                }
            }
        }
        #endregion
        

        /// <summary>
        /// release resources occupied by SDCMgr class object
        /// </summary>
        /// <param name="isDisposing">
        /// true, indicate that the Dispose() method has been called, managed objects and unmanaged objects can be freed.
        /// false, indicates that the Finalize() method (target) has been called, generally is a garbage collector to host
        /// this object, do not release the managed objects.
        /// </param>
        protected void Dispose(bool isDisposing)
        {
            // Form and module are released on both the Dispose and the finalizer path, because
            // that work sits outside the isDisposing block.
            LogHelper.WriteInfo(this.GetType(), "SDCManager dispose");
            if (isDisposing)
            {
                // need to clear managed resources in this block
            }

            if (sdcMainForm != null)
            {
                LogHelper.WriteInfo(this.GetType(), "SDCManager trigger SDCMainForm dispose");
                // SDC UI form
                sdcMainForm.Close();
                sdcMainForm.Dispose();
                sdcMainForm = null;
            }

            if (sdcModule != null)
            {
                LogHelper.WriteInfo(this.GetType(), "SDCManager trigger SDCModule dispose");
                // Release SDCModule non-managed resources
                sdcModule.Dispose();
                sdcModule = null;
            }
            
            // Clearing the singleton makes the next Entity access construct a new manager.
            entity = null;
        }

        private void PrintLoadDDInfo()
        {
            // For universal revisions below 7, a device type above 0xFF is reduced to its low
            // byte: 0x1234 at revision 5 becomes 0x34 and is logged as "0034" with four-digit
            // padding.
            ushort deviceType = this.DeviceID.wDeviceType;
            if(this.DeviceID.wDeviceType > 0xFF && this.DeviceID.cUniversalRev < 7)
            {
                deviceType = (ushort)(this.DeviceID.wDeviceType & 0xFF);
            }
            string strDDInfo = String.Format("({0:X6}\\{1:X4}\\{2:X2})",
                this.DeviceID.wManufacturer, deviceType ,this.DeviceID.cDeviceRev);
            LogHelper.WriteInfo(this.GetType(), "Load ddInfo:" + strDDInfo);
        }

        #region Public Method
        /// <summary>
        /// Returns true only when the connecting dialog ends with the module in eModuleReady. An
        /// empty DeviceID or a null support object returns false without any dialog.
        /// </summary>
        public bool StartUpSDCModule()
        {
            bool isSuccessfull = false;

            // obtain the instance
            if (sdcModule == null)
            {
                sdcModule = SDCModule.SDCModule.SDCInstance;
            }

            if (sdcModule != null)
            {
                // initialize SDC, the device connection
                if ((null != m_CommModule) && (null != m_MethModule) && (!DeviceID.isEmpty()))
                {
                    // Provide the specific instance for SDCModule
                    sdcModule.NotifyUIUpdateAsyncEvent -= NotifyUIUpdateAsyncHelper;
                    // Removing before adding keeps a single subscription when StartUpSDCModule is
                    // called more than once.
                    sdcModule.NotifyUIUpdateAsyncEvent += NotifyUIUpdateAsyncHelper;
                    sdcModule.CommunicationSupport = m_CommModule;
                    sdcModule.MethodSupport = m_MethModule;

                    // device information
                    sdcModule.DeviceIdentity = m_DeviceID;
                    // The module calls back into SystemSleep, which sleeps through OSThread.
                    sdcModule.SystemSleepEvent = new SystemSleepEventHandler(this.SystemSleep);
                    sdcModule.DeviceTag = this.DeviceTag;                    
                    
                    this.PrintLoadDDInfo();
                    if (LogModule != null)
                    {
                        sdcModule.LogSupport = LogModule;                        
                    }

                    // Each optional setting is copied only when it differs from its "not set"
                    // marker, so the module keeps its own value otherwise.
                    if (this.DeviceLanguage != string.Empty)
                    {
                        sdcModule.SDCLanguage = this.DeviceLanguage;
                    }

                    //local DeviceLibPath
                    if (this.DeviceLibPath != string.Empty)
                    {
                        sdcModule.SDCDDLibraryPath = this.DeviceLibPath;
                    }

                    //WaitSDCModuleStartTimeInMS
                    if (this.WaitSDCModuleStartTimeInMS != 0)
                    {
                        sdcModule.WaitSDCModuleStartTimeInMS = this.WaitSDCModuleStartTimeInMS;
                    }

                    //WaitSDCModuleCloseTimeInMS
                    if (this.WaitSDCModuleCloseTimeInMS != 0)
                    {
                        sdcModule.WaitSDCModuleCloseTimeInMS = this.WaitSDCModuleCloseTimeInMS;
                    }

                    if (this.WaitSDCModuleReadyToCloseTimeInMS != 0)
                    {
                        sdcModule.WaitSDCModuleReadyToCloseTimeInMS = this.WaitSDCModuleReadyToCloseTimeInMS;
                    }

                    // set refresh interval
                    sdcModule.SetUpdatePeriod(this.updatePeriod);

                    // Sent on the resource channel, which the log module can show as a status
                    // message.
                    if (LogModule != null)
                    {
                        LogModule.GeneralLog((int)SDC_GENERAL_LOG.ChannelResource,
                            "Parsing DD device...");
                    }

                    // Flag used to indicate whether the currently open device connection ddParser already exists
                    this.isDeviceExist = false;
                    // The existing parse is reused only when the device is known and the language
                    // has not changed. The language flag is cleared on every call, so a change
                    // forces one fresh parse.
                    if (SDCModule.SDCModule.IsDeviceExist(m_DeviceID)
                        && (!this.LanugageChangeFlag))
                        this.isDeviceExist = true;
                    LanugageChangeFlag = false;

                    LogHelper.WriteInfo(this.GetType(), "ConnectToSDC ...begin");
                    // Communication form
                    SDCConnectingForm connectingForm = new SDCConnectingForm(sdcModule, this.isDeviceExist);                    
                    // The finally block disposes the dialog even if ShowDialog throws.
                    try
                    {
                        // Modal: blocks until the connecting dialog closes.
                        connectingForm.ShowDialog();

                        // Cardboard 特殊处理
                        // connectingForm中，hart commm No Responce 为3次机制，繁复达4次，提前退出
                        // 又 SDCMainForm 窗体机制中，sdcModule.SDCModuleOperatingInfo 成员不为null则优先检查 其communicationError 成员
                        // 所以 此处人工触发 对 sdcModule.SDCModuleOperatingInfo NULL，避免 串口通讯错误已经恢复 的情况下，
                        // SDCMAinForm 仍沿用上次通讯错误信息其NO Responce已经达到3次（>3）
                        sdcModule.SDCModuleOperatingInfo = null;

                        // to stop sdcModule main thread, to make sure that sdcModule is on the correct running state BEFORE start HART-sending-block
                        // The main thread will be started when enter SDCMainForm
                        sdcModule.PauseSDCModuleMainThreads();
                        
                        // The state is read after the threads are paused, so it cannot change
                        // between this check and the return.
                        if (sdcModule.SDCModuleState == SDCModuleOperatingState.eModuleReady)
                        {
                            LogHelper.WriteInfo(this.GetType(), "ConnectToSDC OK! -----");
                            isSuccessfull = true;
                        }

                        // Cardboard特殊处理，ConnectingForm线程被结束
                        //          1.CloseSDCModuleThread 方法 会导致 sdcModule.SDCModuleState 没机会自动设置
                        //          成 SDCModuleOperatingState.eModuleNotConnected << SDCModuleOperatingState.eModuleConnecting (第4步)；
                        //                          2.三次 HostNorResponse 触发 发生，导致connectingForm线程被结束，
                        // 此处手工干预用以关闭SDCModule
                        // (hart connect ok, but sdcmodule not switch to eModuleConnecting either eModuleReady state, but thread termiated)
                        if (connectingForm.IsTerminateThread)
                        {
                            // This runs even when the state was ready, so the module is closed
                            // although true may still be returned.
                            LogHelper.WriteInfo(GetType(), "ConnectingForm terminated thread, sdcmanager close SDCModule");
                            // Close HART command
                            this.CloseSDCModule();
                        }
                    }
                    finally
                    {
                        if (connectingForm != null)
                            connectingForm.Dispose();
                    }

                    LogHelper.WriteInfo(this.GetType(), "ConnectToSDC ...end");
                }
            }
            return isSuccessfull;
        }

        /// <summary>
        /// Closes the form before disposing the module, and unsubscribes the UI handler first so no
        /// update reaches a disposed module. Both fields are nulled, so a second call only logs.
        /// </summary>
        public void CloseSDCModule()
        {
            LogHelper.WriteInfo(this.GetType(), "In sdcmanager CloseSDCModule");
            if (this.sdcMainForm != null)
            {
                LogHelper.WriteInfo(this.GetType(), "In sdcmanager CloseSDCModule, trigger SDCMainForm close & dispose");
                // SDC UI form
                sdcMainForm.Close();
                sdcMainForm.Dispose();
                sdcMainForm = null;
            }

            if (this.sdcModule != null)
            {
                LogHelper.WriteInfo(this.GetType(), "In sdcmanager CloseSDCModule,trigger SDCModule dispose");
                // Release the resources SDCModule
                sdcModule.NotifyUIUpdateAsyncEvent -= NotifyUIUpdateAsyncHelper;
                sdcModule.Dispose();
                sdcModule = null;
            }
        }

        public void RunSDCMainForm()
        {
            // Does nothing unless StartUpSDCModule left the module ready.
            if ((sdcModule != null) && (sdcModule.SDCModuleState == SDCModule.SDCModuleOperatingState.eModuleReady))
            {
                LogHelper.WriteInfo(this.GetType(), "RunSDCMainForm ...");
                // Parked at -1 while threads restart, then reset to 0 once the form exists.
                this.SDCNoResponseCount = -1;

                // Start the thread SDCModule
                sdcModule.ContinueSDCModuleMainThreads();
                // Allows external program send a HART command
                sdcModule.EnableAppCommunicationRequest();
                
                if (LogModule != null)
                {
                    LogModule.GeneralLog((int)SDC_GENERAL_LOG.ChannelResource,
                            "Creating DD root menus...");
                }

                // Start the SDC interface
                if (sdcMainForm == null)
                {
                    // The callback is assigned before the form instance is fetched and is cleared
                    // after the dialog returns.
                    SDCMainForm.SwitchToReference = SwitchToReference;
                    sdcMainForm = SDCMainForm.SDCMainFormInstance;
                }

                if (sdcMainForm != null)
                {
                    // Cardboard不重置的话，之前（SDCModule线程可能正在进行关闭与恢复）通讯尚未恢复过来的errorcode会触发HostNoResponse
                    this.SDCNoResponseCount = 0;
                    // Set refresh interval
                    sdcMainForm.updatePeriod = this.updatePeriod;
                    if (null != OnRegisterSDCMainformShowDialog)
                    {
                        OnRegisterSDCMainformShowDialog(true);
                    }
                    // Cleared so that a previous shutdown's close request does not close the new
                    // session's forms.
                    SDCBaseForm.CloseAll = false;

                    LogHelper.WriteInfo(this.GetType(), "sdcMainForm.ShowDialog ...begin");
                    sdcMainForm.IsDeviceExist = this.isDeviceExist;

                    // Stays false for the whole modal session; the shutdown paths in
                    // NotifyHostNoResponse set it back.
                    SDCManager.ExitSdcMainFormFlag = false;


                    // Displays the SDC form
                    sdcMainForm.ShowDialog();
                    // Reached when the form closes, whether the user closed it or a no-response
                    // shutdown did.
                    LogHelper.WriteInfo(this.GetType(), "sdcMainForm.ShowDialog ...end");
                    // Removes the exiting splash that the no-response shutdown may have shown.
                    GlobalPopupManager.CloseSplashingPopup(SDCBaseForm.CloseAllFormSplashingID);
                    SDCMainForm.IsShowingSDC = false;

                    if (null != OnSynchronizeXmlHartParams)
                    {
                        // Only online sessions request synchronization, and only with true.
                        if (DeviceEditMode.eDeviceOnline == SDCModule.SDCModule.SDCInstance.DeviceEditMode)
                            OnSynchronizeXmlHartParams(true);
                    }
                    
                    SDCMainForm.SwitchToReference = null;
                    if (null != OnRegisterSDCMainformShowDialog)
                    {
                        OnRegisterSDCMainformShowDialog(false);
                    }
                    // The form is disposed and the field nulled after every session, so the next
                    // run fetches the instance again.
                    sdcMainForm.Dispose();
                    sdcMainForm = null;

                    // Threads go back to paused, the same state StartUpSDCModule leaves them in,
                    // ready for another RunSDCMainForm.
                    sdcModule.PauseSDCModuleMainThreads();// to stop sdcModule main thread
                    SDCManager.ExitSdcMainFormFlag = true;
                }
            }
            
        }

        #endregion

        #region 清理垃圾

        public void SystemSleep(int sleepTimeInMS)
        {
            OSThread.Sleep(sleepTimeInMS);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the form and module and clears the singleton, so later Entity calls get a fresh
        /// manager.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Raises the static synchronization event with the caller's flag; it does nothing when
        /// there are no subscribers.
        /// </summary>
        public void TriggerOnSynchronizeXmlHartParamsEvent(bool isSynchronizing)
        {
            if (OnSynchronizeXmlHartParams != null)
            {
                OnSynchronizeXmlHartParams(isSynchronizing);
            }
        }
    }
}
