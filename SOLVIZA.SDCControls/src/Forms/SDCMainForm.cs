/*
 * Hosts the main device menu screen as one shared form: the first read of the instance property
 * creates it and registers the current thread with the native library. Loading starts a background
 * thread that builds the root tables, then moves onto the UI thread to open the home menu, set the
 * title, start the 500 ms refresh timer and route into the upload-variable menu by edit mode and
 * send flag. Slow module calls, such as filling the home menu and checking for unsent changes, run
 * on worker threads. Meanwhile the caller spins on a shared flag and a tick counter driven by a
 * threading timer. Device table change messages become table updates, and some are queued while a
 * method runs. Closing clears the refreshed variable list, unhooks events and destroys the tables,
 * and disposing clears the singleton so the next access builds a fresh form.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SDCModule;
using SDCModule.SDCDrawClass;
using SOLVIZA.SDCControls.DrawBaseListItem;
using SOLVIZA.SDCControls.Resources;
using XmasCE.OS;
using XmasCE.IO.Log;


namespace SOLVIZA.SDCControls.Forms
{
    #region Class SDCMainForm
    /// <summary>
    /// The constructor is protected, so instances come from SDCMainFormInstance or from a derived
    /// class.
    /// </summary>
    public class SDCMainForm : SDCDrawItemListForm
    {
        #region SDC UIThreadMessage sending
        /// <summary>
        /// Native entry point with no arguments; it is called only in the singleton getter, right
        /// after construction, on whichever thread first reads SDCMainFormInstance.
        /// </summary>
        [DllImport("SDCDll.dll", EntryPoint = "SetSDCUIThreadID")]
        protected static extern void SetSDCUIThreadID();


        #endregion

        #region Private/Protected Properties
        /// <summary>
        /// Set true on the UI thread at the end of menu initialization, false when Back or an
        /// upload action closes the form, and true again if the user declines to leave with unsent
        /// changes.
        /// </summary>
        private bool _IsRunning = false;
        /// <summary>
        /// Set if sdc main from is running
        /// also refresh the variable update
        /// </summary>
        public bool IsRunning { get { return _IsRunning; } set { _IsRunning = value; } }

        /// <summary>
        /// Interval in milliseconds copied into updateTimer when initialization finishes; the
        /// constructor sets 500, and a later change only takes effect if made before that copy.
        /// </summary>
        private int _Period;
        public int updatePeriod { get { return _Period; } set { _Period = value; } }
        #endregion

        #region SDCMainFormInstance for run time, sington
        /// <summary>
        /// Shared lock for both singleton getters, so creation and the run-time check never
        /// interleave.
        /// </summary>
        public static object SyncObject = new object();

        /// <summary>
        /// volatile so the unlocked first null check in the getter sees a fully published
        /// reference; Dispose(true) resets it to null.
        /// </summary>
        private static volatile SDCMainForm sdcMainFormInstance = null;

        public static SDCMainForm SDCMainFormInstance
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock on every read,
                // and the inner one stops two threads that both saw null from creating two forms.
                if (null == sdcMainFormInstance)
                {
                    lock (SyncObject)
                    {
                        if (null == sdcMainFormInstance)
                        {
                            sdcMainFormInstance = new SDCMainForm();
                            // Runs only on the creating call, so the native library is told about
                            // a thread once per form instance.
                            SetSDCUIThreadID();
                        }
                    }
                }

                return sdcMainFormInstance;
            }
        }


        /// <summary>
        /// Unlike SDCMainFormInstance this never creates a form; it returns null when none exists,
        /// the form is disposed, or SDCBaseForm.CloseAll is set.
        /// </summary>
        public static SDCMainForm SDCMainFormInstanceRunTime
        {
            get
            {
                lock (SyncObject)
                {
                    //Check if sdcform is excuted
                    if (null != sdcMainFormInstance && !sdcMainFormInstance.IsDisposed && !SDCBaseForm.CloseAll)
                    {
                        return sdcMainFormInstance;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Static so code without an instance can ask whether the screen was loaded; OnLoad sets it
        /// to true.
        /// </summary>
        private static bool _IsShowingSDC = false;
        public static bool IsShowingSDC
        {
            get
            {
                return _IsShowingSDC;
            }
            set
            {
                _IsShowingSDC = value;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Reading Handle for EnableWindow forces the window handle to be created here, on the
        /// thread running the constructor.
        /// </summary>
        protected SDCMainForm() : base(null, false)
        {
            InitializeComponent();

            //Disable UI
            XmasCE.OS.Native.EnableWindow(this.Handle, false);
            // The window was just disabled through EnableWindow; the refresh interval defaults to
            // 500 ms and IsRunning stays false until InitializeMainMenu finishes.
            updatePeriod = 500;
            this.IsRunning = false;

            //Initialize draw elements
            mainDrawData = new SDCDrawMainTable();
            SDCDrawMainTable rootDataSpace = mainDrawData as SDCDrawMainTable;

            #region dispose
            // The handler is static; removing it before adding keeps a single subscription even
            // when several forms are constructed over the application's life.
            if (SwitchToReference != null)
            {
                SDCToolBar.SwitchToControlEvent -= SwitchToReference;
                SDCToolBar.SwitchToControlEvent += SwitchToReference;
            }
            #endregion

            #region timer configuration
            //initialize timer
            timer = new System.Threading.Timer(new TimerCallback(TimeCallBackHandler), null, Timeout.Infinite, 1000);
            #endregion

            // The upload-variable popup is created up front: InitializeMainMenu fills it, the
            // toolbar button shows it and OnClosing disposes it.
            uploadMenu = new SDCUploadMenu();
            uploadMenu.InitializeMenu();

        }
        #endregion

        #region initialize mainmenu
        /// <summary>
        /// Initialize MainMenu
        /// </summary>
        private void InitializeMainMenu()
        {
            // Runs on the worker thread started in OnLoad; table generation happens off the UI
            // thread, and everything touching controls is wrapped in Invoke below.
            LogHelper.WriteDebug(typeof(SDCMainForm), "InitializeMainMenu ...");

            if (mainDrawData != null && mainDrawData is SDCDrawMainTable)
            {
                // Records whether the upload-variable menu could be generated; at the end it
                // decides whether the toolbar button is enabled, the send runs, or the form
                // cancels.
                bool resultUploadVariable = false;
                SDCDrawMainTable rootDataSpace = mainDrawData as SDCDrawMainTable;

                //Create Data Space
                rootDataSpace.GenerateRootTables();

                //generate upload variable menu list
                resultUploadVariable = rootDataSpace.GenerateUploadVariableMenu();
                // In offline edit with no upload menu there is nothing to edit, so the splash
                // closes and a 5-second information popup is shown; the form is cancelled later
                // inside the Invoke block.
                if (!resultUploadVariable)
                {
                    LogHelper.WriteDebug(typeof(SDCMainForm), "Generate UploadVariable Menu failed! ******");
                    if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.OfflineEdit)
                    {
                        this.UIThread(delegate()
                        {
                            GlobalPopupManager.CloseSplashingPopup(this._InitializeISplashingPopupID);
                            //Not do DevSend(DevAddr),if Not UploadvariableMenu, prompt user
                            GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_NO_UploadVariableMenu"), SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OK, MessageBoxIcon.Information, 5000);

                        }, delegate()
                        {
                        });
                    }
                }
                else
                {
                    //Get UploadVariableMenu
                    try
                    {
                        // Reuses a previously fetched upload node unless it is missing or empty.
                        // Any exception while fetching or handing the items to the menu is only
                        // logged, so initialization continues without them.
                        if (null == temp_uploadVarItems || temp_uploadVarItems.DrawList.Count == 0)
                        {
                            temp_uploadVarItems = GetUploadVarItems();
                        }
                        uploadMenu.SetUploadVarItems(temp_uploadVarItems);

                    }
                    catch (Exception err)
                    {
                        LogHelper.WriteDebug(this.GetType(), "GetUploadVarItems err:" + err.Message);
                    }
                }

                //Register for rebuild events
                RegisterRebuildEvent();

                // Cleared before the Invoke; it becomes true only if the home node opens, and then
                // the title comes from that node instead of the device name.
                DisplayOnlineMenuFlag = false;

                // Invoke blocks this worker until the UI thread has run the whole block.
                this.Invoke(new MethodInvoker(delegate()
                {
                    #region Initialize DrawElements

                    subItemListBox.ParentNodeData = mainDrawData;

                    LogHelper.WriteDebug(typeof(SDCMainForm), "=====SDC RootMenu Count:" + subItemListBox.ParentNodeData.DrawList.Count.ToString() + "=====");

                    // The home level is opened only in Normal mode, when the root has entries and
                    // no upload send is requested.
                    if (subItemListBox.ParentNodeData.DrawList.Count > 0 && SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Normal
                        && SDCModule.SDCModule.SDCInstance.SendUploadVarFlag != (byte)UploadVarMenuFlag.SendStatus)
                    {
                        #region expand onlinemenu[home] level
                        foreach (SDCDrawBase dNode in subItemListBox.ParentNodeData.DrawList)
                        {
                            // Looks for the root entry with SymbolID 1000 that is a layout; only
                            // the first such entry is used, because both the timeout and the
                            // success paths end with break.
                            if (dNode.SymbolID == 1000)
                            {
                                if (dNode is SDCDrawLayout)
                                {
                                    // Restarts the tick counter: the threading timer first fires
                                    // after 50 ms and then every 500 ms, and each tick adds 1 to
                                    // timeCount.
                                    if (timer != null)
                                    {
                                        timeCount = 0;
                                        timer.Change(50, 500);
                                    }


                                    temp_subItems = dNode;
                                    apiExcuteOKFlag = false;

                                    // 60 ticks at 500 ms give the fill about 30 s: timeCount
                                    // exceeds 60 at the 61st tick, 50 + 60 × 500 = 30,050 ms after
                                    // the restart.
                                    MaxTimeCount = 60;
                                    // The fill runs on its own thread and signals completion
                                    // through the volatile apiExcuteOKFlag; the node is kept in
                                    // the temp_subItems field so the thread can reach it.
                                    ThreadStart threadStart = new ThreadStart(delegate()
                                    {
                                        ((SDCDrawLayout)temp_subItems).FillSelfForTable(temp_subItems.SymbolID, new menuHist() { parentStyle = menuItemDrawingStyles.Home });
                                        apiExcuteOKFlag = true;
                                    });
                                    Thread fillSDCElementThread = new Thread(threadStart);
                                    fillSDCElementThread.Start();

                                    // Spins on the UI thread until the fill reports done or the
                                    // count passes MaxTimeCount; window messages are not pumped
                                    // while it runs.
                                    while (timeCount <= MaxTimeCount && !apiExcuteOKFlag)
                                    {
                                        // Invoke from the UI thread runs the delegate directly.
                                        // The splash is requested while the count is 3, about 1 s
                                        // (50 + 2 × 500 ms) after the restart, so fills that
                                        // finish sooner show no splash.
                                        if (timeCount == 3)
                                        {
                                            this.Invoke(new MethodInvoker(delegate()
                                            {
                                                GlobalPopupManager.ShowSplashingPopup(this._InitializeISplashingPopupID, SDCControlResourceManager.GetString("SDC_MainForm_Initialize_Message"), SDCControlResourceManager.GetString("SDC_MainForm_Initialize_Title"));
                                            }));
                                        }
                                    }
                                    // Due time Infinite stops the ticks, freezing timeCount so the
                                    // timeout check reads the value that ended the loop.
                                    timer.Change(Timeout.Infinite, 500);

                                    // A count past the limit means the fill did not report
                                    // completion in time; the worker is aborted and the root
                                    // entries are trimmed.
                                    if (timeCount > MaxTimeCount)
                                    {
                                        try
                                        {
                                            fillSDCElementThread.Abort();
                                        }
                                        catch (Exception err)
                                        {
                                            LogHelper.WriteDebug(this.GetType(), "Thread.Abort() err:" + err.Message);
                                        }
                                        // Keeps only the first root entry; with 5 entries,
                                        // RemoveRange(1, 4) leaves index 0 and drops the other
                                        // four.
                                        subItemListBox.ParentNodeData.DrawList.RemoveRange(1, subItemListBox.ParentNodeData.DrawList.Count - 1);
                                        LogHelper.WriteDebug(this.GetType(), "FillSelfForTable() Timeout : Failed to get the online menu ---");
                                        break;
                                    }

                                    LogHelper.WriteDebug(this.GetType(), "===SubMenu Count:" + temp_subItems.DrawList.Count.ToString() + "===");
                                    // On success the list box shows the filled home node instead
                                    // of the root tables.
                                    subItemListBox.ParentNodeData = temp_subItems;
                                    DisplayOnlineMenuFlag = true;
                                    break;
                                }
                            }
                        }
                        #endregion
                    }

                    this.SuspendLayout();

                    // InitialForm runs inside the suspended layout, after ParentNodeData has its
                    // final value, either the root or the home node.
                    InitialForm();
                    // The device name is the title while the root tables are shown; when the home
                    // node opened, its label is used instead.
                    if (SDCModule.SDCModule.SDCInstance != null && !DisplayOnlineMenuFlag)
                    {
                        this.Title = SDCModule.SDCModule.SDCInstance.GetDeviceName();
                    }
                    else
                    {
                        Title = subItemListBox.ParentNodeData.GetLabel();
                    }


                    this.ResumeLayout();

                    // start to refresh the active variume list if necc.
                    RefreshActiveVariableList(SaveValueList);

                    // Closes the initialization splash whether or not the wait loop showed it.
                    this.UIThread(delegate()
                    {
                        GlobalPopupManager.CloseSplashingPopup(this._InitializeISplashingPopupID);
                    }, delegate()
                    {
                    });
                    IsRunning = true;    // if we have finished the initialization then we start to fread.
                    // Refresh starts only after initialization; at the default 500 ms the
                    // UI-thread timer runs SDCMainForm_OnTimer twice a second.
                    updateTimer.Interval = updatePeriod;
                    updateTimer.Tick += new EventHandler(SDCMainForm_OnTimer);
                    updateTimer.Enabled = true;

                    // In Normal mode with an upload menu, a requested upload is sent at once,
                    // otherwise the toolbar button is enabled. In offline edit without a menu the
                    // form cancels, and with a menu the editor opens at once.
                    if (resultUploadVariable && SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.Normal)
                    {

                        if (SDCModule.SDCModule.SDCInstance.SendUploadVarFlag == (byte)UploadVarMenuFlag.SendStatus)
                        {
                            ButtonUploadData_Tapped(null, null);
                        }
                        else
                        {
                            sdcToolBar.SupportUploadData = true;
                            if (sdcToolBar.ButtonUploadData != null)
                            {
                                sdcToolBar.ButtonUploadData.Tapped += new EventHandler(ButtonUploadData_Tapped);
                            }
                        }
                    }
                    else
                    {
                        if (!resultUploadVariable && SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.OfflineEdit)
                        {
                            // Setting DialogResult on a modal form closes it and returns Cancel to
                            // the code that showed it.
                            this.DialogResult = DialogResult.Cancel;
                        }
                        else if (resultUploadVariable)//DeviceEditMode==DeviceEditMode.OfflineEdit
                        {
                            // Here the mode is not Normal; in offline edit the handler goes
                            // straight to the upload editor and ends with DialogResult OK.
                            ButtonUploadData_Tapped(null, null);
                        }
                    }

                    #endregion

                }));
            }
        }
        #endregion

        /// <summary>
        /// Returns the root child whose SymbolID is Symbols.UploadVariableMenu. It returns null
        /// when the root is missing, disposed or has no such child. The fill runs on the caller's
        /// thread, which during initialization is the worker.
        /// </summary>
        private SDCDrawBase GetUploadVarItems()
        {
            if (null != mainDrawData && !mainDrawData.IsDisposed)
            {
                foreach (SDCDrawBase item in mainDrawData.DrawList)
                {
                    if (item.SymbolID == (uint)Symbols.UploadVariableMenu)
                    {
                        // Fills the node only when it has no children yet; a node that already has
                        // children is returned as is.
                        if (null != item.DrawList && item.DrawList.Count == 0)
                        {
                            ((SDCDrawLayout)item).FillSelfForTable(item.SymbolID, new menuHist() { parentStyle = menuItemDrawingStyles.UpLoadVar });
                        }

                        return item;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Sets a static flag on SDCUploadMenu, so it applies to the class rather than to this
        /// form's menu instance.
        /// </summary>
        public void NotifyCommunicationError()
        {
            SDCUploadMenu.SetCommunicationError(true);
        }
        /// <summary>
        /// Handles the toolbar button and is also called from InitializeMainMenu with null
        /// arguments; sender and event args are not read.
        /// </summary>
        private void ButtonUploadData_Tapped(object sender, EventArgs e)
        {
            // Offline edit opens the upload editor and then closes this form with OK. In other
            // modes, a queued upload file is sent and the form closes with Cancel, or else the
            // upload popup menu is shown.
            if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.OfflineEdit)
            {

                // File mode with a path builds the editor from that file; otherwise the upload
                // menu reads the data first.
                if (SDCModule.SDCModule.SDCInstance.UploadVarMenuMode == UploadVarMenuMode.File && !string.IsNullOrEmpty(SDCModule.SDCModule.SDCInstance.UploadFileNamePath))
                {
                    this.UIThread(delegate()
                    {
                        GlobalPopupManager.ShowSplashingPopup(_UploadVarSplashingPopupID, SDCControlResourceManager.GetString("SDC_Loading_UploadVar"), SDCControlResourceManager.GetString("SDC_HART_Setup"));
                    }, delegate()
                    {
                    });

                    // we need to make sure the sesson to device is close
                    Application.DoEvents();

                    LogHelper.WriteDebug(typeof(SDCMainForm), "offline edit upload: " + SDCModule.SDCModule.SDCInstance.UploadFileNamePath);
                    // to load upload_var menu through UploadVarDataInfoForm
                    using (UploadVarDataInfoForm frmUploadVar = new UploadVarDataInfoForm(SDCModule.SDCModule.SDCInstance.UploadFileNamePath))
                    {
                        // Both editors get the upload node cached during InitializeMainMenu, which
                        // is null if fetching it failed or found nothing.
                        frmUploadVar.SetUploadVarItems(temp_uploadVarItems);
                        this.UIThread(delegate()
                        {
                            GlobalPopupManager.CloseSplashingPopup(_UploadVarSplashingPopupID);
                        }, delegate()
                        {
                        });
                        // ShowDialog blocks until the editor closes; the using block then disposes
                        // it.
                        frmUploadVar.ShowDialog();
                    }

                }
                else
                {
                    // GetUploadVarMenuDataProc(false) must succeed before the editor is built from
                    // its data list and file info; on failure no editor is shown, but the form
                    // still closes with OK below.
                    if (uploadMenu.GetUploadVarMenuDataProc(false))
                    {
                        LogHelper.WriteDebug(typeof(SDCMainForm), "begin show upload edit form ...");

                        this.UIThread(delegate()
                        {
                            GlobalPopupManager.ShowSplashingPopup(_UploadVarSplashingPopupID, SDCControlResourceManager.GetString("SDC_Loading_UploadVar"), SDCControlResourceManager.GetString("SDC_HART_Setup"));
                        }, delegate()
                        {
                        });

                        // we need to make sure the sesson to device is close
                        Application.DoEvents();

                        using (UploadVarDataInfoForm frmUploadVar = new UploadVarDataInfoForm(uploadMenu.GetUploadVarDataList(), uploadMenu.GetUploadVarFileInfo()))
                        {
                            frmUploadVar.SetUploadVarItems(temp_uploadVarItems);
                            // Marks the module as editing the upload menu before the editor opens.
                            SDCModule.SDCModule.SDCInstance.SendUploadVarFlag = (byte)UploadVarMenuFlag.SendEditMenu;

                            this.UIThread(delegate()
                            {
                                GlobalPopupManager.CloseSplashingPopup(_UploadVarSplashingPopupID);
                            }, delegate()
                            {
                            });

                            frmUploadVar.ShowDialog();
                        }
                    }
                }

                // Both offline paths end here, so the form closes with OK even when no editor was
                // shown.
                this.IsRunning = false;
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // SendStatus means an upload file is queued: it is loaded and sent along with the
                // cached upload node, then the flag goes back to NoUpload and the path to empty.
                if (SDCModule.SDCModule.SDCInstance.SendUploadVarFlag == (byte)UploadVarMenuFlag.SendStatus)
                {
                    LogHelper.WriteDebug(typeof(SDCMainForm), "UploadFileNamePath: " + SDCModule.SDCModule.SDCInstance.UploadFileNamePath);
                    List<UploadVarDataInfo> sendUploadVarList = SDCUploadVarMenuSupport.LoadUploadVarMenuDataFile(SDCModule.SDCModule.SDCInstance.UploadFileNamePath);

                    // A missing or empty file skips the send without a message, but the flag reset
                    // and Cancel still happen.
                    if (sendUploadVarList != null && sendUploadVarList.Count > 0)
                    {
                        if (!SDCUploadMenu.SendUploadVarDataProc(sendUploadVarList, temp_uploadVarItems))
                        {
                            LogHelper.WriteDebug(this.GetType(), "SendUploadVarMenuData failed ------");

                            this.UIThread(delegate()
                            {
                                GlobalPopupManager.ShowMessagePopup(SDCControlResourceManager.GetString("SDC_Send_UploadVar_failed"), SDCControlResourceManager.GetString("SDC_HART_Setup"), MessageBoxButtons.OK, MessageBoxIcon.Error, 5000);
                            }, delegate()
                            {
                            });
                        }
                    }
                    SDCModule.SDCModule.SDCInstance.SendUploadVarFlag = (byte)UploadVarMenuFlag.NoUpload;
                    SDCModule.SDCModule.SDCInstance.UploadFileNamePath = string.Empty;
                    this.IsRunning = false;
                    // Closes with Cancel after the send attempt, whether or not it succeeded.
                    this.DialogResult = DialogResult.Cancel;
                }
                else
                {
                    // Both flags are zeroed before the menu shows, so SDCMainForm_OnTimer reacts
                    // only to clicks and value changes made during this showing.
                    uploadMenu.ClickFlag = 0;
                    uploadMenu.UploadItemValueChangeFlag = 0;
                    uploadMenu.Show(sdcToolBar.ButtonUploadData, MenuPopupDirection.ToDown);
                }
            }
        }


        #region Windows Designer generated code
        /// <summary>
        /// Initialize form.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // titleBar
            //             
            titleBar.Style = TitleBarStyle.All;
            titleBar.LeftButton.Visible = true;
            titleBar.LeftButton.Enabled = true;
            titleBar.LeftButton.Image = SOLVIZA.Resources.ImagesManager.General.HartHome;
            titleBar.IsShowHome = false;
            titleBar.LeftButton.Tapped -= new EventHandler(ButtonBack_Tapped);
            titleBar.LeftButton.Tapped += new EventHandler(ButtonBack_Tapped);

            titleBar.RightButton.Image = SOLVIZA.Resources.ImagesManager.General.Send;
            titleBar.RightButton.DialogResult = DialogResult.None;
            titleBar.RightButton.Tapped -= new EventHandler(CommitChanges);
            titleBar.RightButton.Tapped += new EventHandler(CommitChanges);
            if (SDCModule.SDCModule.SDCInstance.DeviceEditMode == DeviceEditMode.OfflineEdit
                || SDCModule.SDCModule.SDCInstance.SendUploadVarFlag == (byte)UploadVarMenuFlag.SendStatus)
            {
                titleBar.RightButton.Visible = false; //off-line edit should not enable this button
                sdcToolBar.Visible = false;
            }
            else
                titleBar.RightButton.Visible = true;

            titleBar.RightButton.Enabled = true;
            titleBar.Title = string.Empty;

            // 
            // SDCMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCMainForm";
            this.Text = "SDCMainForm";
            this.ResumeLayout(false);

        }
        #endregion

        #region Load the device main menu
        /// <summary>
        /// Resets the static poll-address flags and seeds the default address from the module
        /// before the base load, then builds the menu on a worker thread rather than inside OnLoad.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            LogHelper.WriteDebug(this.GetType(), "OnLoad ------");
            //Initialize before entering form
            SDCDrawBaseListItem.ChangPollAddrFlag = 0;
            SDCDrawVariableListItem.SetDefaultPollAddrFlag = 0;
            SDCDrawVariableListItem.g_DevicePollAddr = SDCModule.SDCModule.SDCInstance.DevicePollingAddr;
            SDCDrawBaseListItem.WritePollAddrFlag = false;
            IsShowingSDC = true;
            // call the parent onload
            base.OnLoad(e);

            InitializeMainMenuFlag = false;
            // The worker waits 200 ms before InitializeMainMenu, and InitializeMainMenuFlag
            // becomes true only after that call returns.
            Thread sDCMainMenuThread = new Thread(delegate()
            {
                Thread.Sleep(200);
                InitializeMainMenu();
                InitializeMainMenuFlag = true;
            });
            sDCMainMenuThread.Start();

        }
        #endregion

        #region Draw
        /// <summary>
        /// Redraw the SDCControl.
        /// </summary>
        protected override void Rebuild()
        {
            this.CloseSpecificSubForms(this);

            // Destroys all tables, refills the root from its own SymbolID with Home style, then
            // rebuilds the list box while its layout is suspended; unlike InitializeMainMenu, this
            // fill runs synchronously with no timeout.
            if (null != mainDrawData && !mainDrawData.IsDisposed)
            {
                ((SDCDrawMainTable)mainDrawData).DestroyAllTables();

                LogHelper.WriteDebug(this.GetType(), "Rebuild().FillSelfForTable() Excute...");

                ((SDCDrawLayout)mainDrawData).FillSelfForTable(mainDrawData.SymbolID, new menuHist() { parentStyle = menuItemDrawingStyles.Home });

                LogHelper.WriteDebug(this.GetType(), "Rebuild().FillSelfForTable() Excute OK");

                subItemListBox.SuspendLayout();
                subItemListBox.RemoveAllItems();
                InitialForm();
                subItemListBox.ResumeLayout();

                this.Refresh();
            }
        }
        #endregion

        #region Timer Event Handler
        // Refresh the data here
        protected void SDCMainForm_OnTimer(Object sender, EventArgs e)
        {
            // isUpdating stops a tick from starting module work while the previous one is still
            // running; the work is skipped when auto communication is off or the form is disposed.
            if (isUpdating == false)
            {
                isUpdating = true;
                SDCModule.SDCModule tool = SDCModule.SDCModule.SDCInstance;
                Boolean enable = false;
                if (tool != null && !IsDisposed)
                {
                    enable = tool.IsAutoCommunicationEnable;
                    // Marks the active variables stale, then calls DoIdle on the module.
                    if (enable)
                    {
                        //Refresh the active variable list;
                        UpdateActiveVariables();
                        tool.DoIdle();
                    }
                }
                isUpdating = false;
            }

            // ClickFlag values 0 and 255 are ignored. Any other value means the upload menu was
            // used, so the saved variables are read again, the refresh list is reapplied and the
            // flag is reset to 0.
            if (uploadMenu.ClickFlag != 0 && uploadMenu.ClickFlag != 255)
            {

                uploadMenu.ClickFlag = 0;

                SDCModule.SDCModule.SDCInstance.ReadVariables(this.SaveValueList);
                RefreshActiveVariableList(SaveValueList);
            }

            // While no click is pending, UploadItemValueChangeFlag drops by one per tick and the
            // grid is redrawn on even values; from 4 it redraws at 4 and 2 and reaches 0 after
            // four ticks, about 2 s at 500 ms.
            if (uploadMenu.ClickFlag == 0 && uploadMenu.UploadItemValueChangeFlag != 0)
            {
                //when item is not changed, change back the text
                if (uploadMenu.UploadItemValueChangeFlag % 2 == 0)
                {
                    base.subItemListBox.item_OnUpdatePageGrid();
                }

                uploadMenu.UploadItemValueChangeFlag--;

            }


        }
        /// <summary>
        /// Virtual so a derived form can refresh differently; the default only marks the module's
        /// active variables stale.
        /// </summary>
        protected virtual void UpdateActiveVariables()
        {
            SDCModule.SDCModule tool = SDCModule.SDCModule.SDCInstance;

            tool.StaleActiveVariables();
        }
        #endregion

        #region Auto-Development Bootup -> SDC Main Form -> Device Functions
        /// <summary>
        /// Result of the IsVariablesChanged worker, read after the wait in ButtonBack_Tapped; it
        /// stays false when the check times out.
        /// </summary>
        bool varChange = false;
        /// <summary>
        /// Threading timer callback running on a pool thread; each tick adds 1 to timeCount, which
        /// both wait loops compare against MaxTimeCount.
        /// </summary>
        private void TimeCallBackHandler(object state)
        {
            timeCount++;
        }
        /// <summary>
        /// Asks the module on a worker thread whether variables changed, waiting about 3 s at most:
        /// ticks come every 1000 ms after a 50 ms start, so timeCount passes 3 at 50 + 3 × 1000 =
        /// 3,050 ms.
        /// </summary>
        protected void ButtonBack_Tapped(Object sender, EventArgs e)
        {
            LogHelper.WriteDebug(this.GetType(), "Close SDCMainForm!");
            // IsRunning stays false during the check and is restored only if the user keeps the
            // form open.
            IsRunning = false;

            if (timer != null)
            {
                timeCount = 0;
                timer.Change(50, 1000);
            }

            varChange = false;
            apiExcuteOKFlag = false;
            MaxTimeCount = 3;
            Thread isVariablesChangedthread = new Thread(delegate()
            {
                varChange = SDCModule.SDCModule.SDCInstance.IsVariablesChanged();
                apiExcuteOKFlag = true;
            });
            isVariablesChangedthread.Start();

            while (timeCount <= MaxTimeCount && !apiExcuteOKFlag)
            {

            }
            // Stops the ticks so timeCount keeps the value that ended the loop.
            timer.Change(Timeout.Infinite, 1000);

            // On timeout the worker is aborted and varChange keeps its false value, so the form
            // closes without the unsent-changes prompt.
            if (timeCount > MaxTimeCount)
            {
                try
                {
                    isVariablesChangedthread.Abort();
                }
                catch (Exception err)
                {
                    LogHelper.WriteDebug(this.GetType(), "Thread.Abort() err:" + err.Message);
                }
                LogHelper.WriteDebug(this.GetType(), "IsVariablesChanged() Timeout---");
            }

            // The prompt appears only when variables changed and SetDefaultPollAddrFlag is still 0
            // as set in OnLoad; OK hides and closes the form, and any other result keeps it open.
            if (varChange && SDCDrawVariableListItem.SetDefaultPollAddrFlag == 0)
            {
                using (SDCMessageForm frm = new SDCMessageForm())
                {
                    frm.MessageBox.Text = SDCControlResourceManager.GetString("SDC_Changed_Variable_Unsend_Message");
                    frm.Title = SDCControlResourceManager.GetString("SDC_Changed_Variable_Unsend_Title");

                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        this.Hide();
                        this.Close();
                    }
                    else
                    {
                        IsRunning = true;
                    }
                }
            }
            else
            {
                this.Hide();
                this.Close();
            }

        }

        /// <summary>
        /// Trigger an abnormal close of SDC
        /// </summary>
        public void TriggerAbnormalClose()
        {
            // Goes through the Back path, so an abnormal close runs the same unsent-change check
            // and can also be kept open by the user.
            ButtonBack_Tapped(this,new EventArgs());
        }

        #endregion

        /// <summary>Change some properties of a specific symbol when the program
        /// detects a DD device table change.</summary>
        /// <param name="messageID">Type of the change message.</param>
        /// <param name="changedItem">Symbol Id of the changed DD item.</param>  
        public void NotifyUIUpdate(UInt32 messageID, UInt32 changedItem)
        {
            // Drops change messages while the upload menu's ClickFlag is 255 and the module
            // reports SendFailed_Cancel.
            if (uploadMenu != null && uploadMenu.ClickFlag == 255 && SDCModule.SDCModule.SDCInstance != null && SDCModule.SDCModule.SDCInstance.SendUploadVarFlag == (byte)UploadVarMenuFlag.SendFailed_Cancel)
                return;

            if (SDCModule.SDCModule.SDCInstance != null)
            {
                SDCModule.SDCModule tool = SDCModule.SDCModule.SDCInstance;

                #region Method will send service many times when the symbol UpdateRequestAction is not NULL.
                // While a method executes, delete and hot-key messages are queued; any other
                // message, or any message once no method runs, first flushes the queue in arrival
                // order. For example, Delete 5 and HotKey 7 queued, then Update 9 arrives: 5, 7
                // and 9 are sent in that order.
                if (tool.IsMethodExcuting() && (messageID == (uint)MessageList.DDDelete || messageID == (uint)MessageList.MenuHotKeyUpdate))
                {
                    MessageInfo msgInfo = new MessageInfo();
                    msgInfo.MessageID = messageID;
                    msgInfo.DDID = changedItem;
                    methodMessageQueue.Add(msgInfo);
                }
                else
                {
                    foreach (MessageInfo element in methodMessageQueue)
                    {
                        SendMessage(element.MessageID, element.DDID);
                    }
                    methodMessageQueue.Clear();

                    SendMessage(messageID, changedItem);
                }
                #endregion
            }
        }

        /// <summary>
        /// Used first in, first out.
        /// </summary>
        List<MessageInfo> methodMessageQueue = new List<MessageInfo>();

        /// <summary>
        /// Insert and update refresh labels and response codes, delete refreshes only response
        /// codes, and a hot-key update deletes the element; other IDs do nothing.
        /// </summary>
        private void SendMessage(uint messageID, uint changedItem)
        {
            switch (messageID)
            {
                case (uint)MessageList.DDInsert:
                case (uint)MessageList.DDUpdate:
                    UpdateAll(UpdateType.DDD_SDC_DATA_LABEL | UpdateType.DDD_SDC_DATA_RESPONSE_CODES, changedItem);
                    break;
                case (uint)MessageList.DDDelete:
                    UpdateAll(UpdateType.DDD_SDC_DATA_RESPONSE_CODES, changedItem);
                    break;
                case (uint)MessageList.MenuHotKeyUpdate:
                    DeleteElement(changedItem);
                    break;
            }
        }
        /// <summary>
        /// Forwards to the root table, which updates the entries for symbolID with the given flags;
        /// nothing happens when the root is missing or disposed.
        /// </summary>
        protected void UpdateAll(UpdateType updateType, uint symbolID)
        {
            if (mainDrawData != null && !mainDrawData.IsDisposed && mainDrawData is SDCDrawTable)
            {
                (mainDrawData as SDCDrawMainTable).UpdateFromRootTable(updateType, (int)symbolID);
            }
        }

        #region Clean Up Memory
        /// <summary>
        /// Raises the OnClosing event.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            LogHelper.WriteDebug(this.GetType(), "OnClosing ...");
            // Errors in the popup and list cleanup are logged and swallowed, so the event
            // unhooking, timer stop and table destruction below still run.
            try
            {
                if (ReadCriticalParamsSatus == 1)
                {
                    this.UIThread(delegate()
                    {
                        GlobalPopupManager.CloseSplashingPopup(this._InitializeISplashingPopupID);
                    }, delegate()
                    {
                    });
                }

                if( uploadMenu!=null && !uploadMenu.IsDisposed)
                    uploadMenu.CloseSplashingProgressPopup();

                //Clear upload variables data. strictly
                if (SaveValueList.Count > 0)
                {
                    SaveValueList.Clear();

                    // we need to get the data from the devices again, so we refresh the variable list on the main menu.
                    RefreshActiveVariableList(SaveValueList);
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(this.GetType(), "OnClosing Destroy() error:" + ex.Message);
            }
            // Unhooks the rebuild events before the tables are destroyed.
            UnRegisterRebuildEvent();

            if (updateTimer != null)
            {
                // Stops the refresh ticks; the timer itself is disposed in Dispose.
                updateTimer.Enabled = false;
            }
            // mainDrawData is set to null after disposal, so Rebuild, UpdateAll and
            // GetUploadVarItems skip it through their null checks.
            if (null != mainDrawData && !mainDrawData.IsDisposed)
            {
                ((SDCDrawMainTable)mainDrawData).DestroyAllTables();
                mainDrawData.Dispose();
                mainDrawData = null;
            }
            if (uploadMenu != null && !uploadMenu.IsDisposed)
            {
                uploadMenu.Dispose();
                uploadMenu = null;
            }

            base.OnClosing(e);

            LogHelper.WriteDebug(this.GetType(), "OnClosing ...end");
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases the unmanaged resources used by the Control and its child controls and optionally releases the managed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Both timers are released whatever the value of disposing, but the singleton is
            // cleared only on an explicit dispose; after that, SDCMainFormInstance creates a new
            // form.
            if (updateTimer != null)
            {
                updateTimer.Enabled = false;
                updateTimer.Dispose();
                updateTimer = null;
            }
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            if (disposing)
            {
                IsRunning = false;
                sdcMainFormInstance = null;
            }
            // Clears the static handler on each dispose; a later constructor subscribes it again
            // only if the field has been set again.
            SwitchToReference = null;

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Static, so it holds the result of the most recently initialized form; true means the
        /// home node opened in InitializeMainMenu.
        /// </summary>
        public static bool DisplayOnlineMenuFlag = false;
        /// <summary>
        /// Static handler that the constructor attaches to SDCToolBar.SwitchToControlEvent when it
        /// is not null.
        /// </summary>
        public static SwitchToControlEventHandler SwitchToReference = null;
        /// <summary>
        /// Identifies the initialization splash so that InitializeMainMenu and OnClosing can close
        /// it.
        /// </summary>
        private Guid _InitializeISplashingPopupID = Guid.NewGuid();
        protected bool isUpdating = false;

        /// <summary>The variables of the root menu: the list the module refreshes for this form.</summary>
        protected List<IntPtr> SaveValueList { get { return updateVariableList; } }
        /// <summary>
        /// UI-thread timer that drives SDCMainForm_OnTimer; its interval and handler are set at the
        /// end of InitializeMainMenu.
        /// </summary>
        protected System.Windows.Forms.Timer updateTimer = new System.Windows.Forms.Timer();
        SDCDrawBase temp_subItems = null;
        /// <summary>
        /// volatile because a worker thread sets it while another thread reads it in a spin loop.
        /// </summary>
        volatile bool apiExcuteOKFlag = false;
        /// <summary>
        /// Upload-variable node cached during initialization and handed to the upload editors and
        /// to the send.
        /// </summary>
        SDCDrawBase temp_uploadVarItems = null;
        SDCUploadMenu uploadMenu = null;
        Guid _UploadVarSplashingPopupID = Guid.NewGuid();
        public bool IsDeviceExist = false;
        public bool InitializeMainMenuFlag = false;
        public byte ReadCriticalParamsSatus = (byte)0;
        /// <summary>
        /// Created dormant with an Infinite due time; only the two wait loops start and stop it
        /// through Change.
        /// </summary>
        private System.Threading.Timer timer = null;
        /// <summary>
        /// volatile so the spinning thread sees the increments made on the timer's pool thread.
        /// </summary>
        private volatile byte timeCount = 0;
        /// <summary>
        /// Default limit; both wait loops overwrite it before waiting, with 60 for the home fill
        /// and 3 for the change check.
        /// </summary>
        private byte MaxTimeCount = 30;
    }
    #endregion

}
