using System;
using System.Collections.Generic;
using System.Text;
using SOLVIZA.App.Base;
using SOLVIZA.Diagnosis;
using SOLVIZA.Diagnosis.HardwareTestInterface;
using SOLVIZA.Core.Platform;
using SOLVIZA.Core.Power;
using SOLVIZA.UI.PowerMgr;
using XmasCE.Diagnostics;
using XmasCE.OS;
using XmasCE.IO.Profile;
using System.IO;
using XmasCE.Application.Core;
using System.Diagnostics;
using SOLVIZA.Core.Settings;
using XmasCE.Protocols.SCPI;
using System.Threading;
using XmasCE.IO.Log;
using SOLVIZA.UI.Diagnosis;
using SOLVIZA.UI.Setup;
using SOLVIZA.UI.WireHelper;
using System.Windows.Forms;
using SOLVIZA.UI.Setup.Personalization;
using SOLVIZA.Core;
using SOLVIZA.Core.Module;
using SOLVIZA.Communication.SCPI;
using SOLVIZA.Communication.Comm;
using SOLVIZA.Core.DataManager;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Base;
using SOLVIZA.UI;
using SOLVIZA.Resources;

namespace SOLVIZA
{
    /// <summary>
    /// Boot runs in two phases. InitializeSystem brings up hardware, clock, sound, UI hooks and the
    /// power manager. InitializeApplication starts modules, applications and data managers, then
    /// defers the peripherals.
    /// </summary>
    public class ApplicationInitializer
    {
        #region Field

        /// <summary>
        /// Set once all applications have loaded. AutoResetEvent releases one waiter and then
        /// resets itself, so each Set is seen by only one thread.
        /// </summary>
        public static AutoResetEvent AppsLoadFinished = new AutoResetEvent(false);
        /// <summary>
        /// Compared against the raw remaining-capacity reading in CheckPower. A reading below this
        /// value shows the low-power warning.
        /// </summary>
        public static readonly int SHUTDOWN_POWER_LIMIT = 600;
        /// <summary>
        /// Compared with the voltage reading after it is scaled by 0.001.
        /// </summary>
        public static readonly float SHUTDOWN_VOLTAGE_LIMIT = 3.3f;
        /// <summary>
        /// Kept in a static field so the one-shot timer is not garbage collected before it fires.
        /// </summary>
        private static System.Threading.Timer periphericInitTimer = null;

        #endregion

        #region Initialize

        public static void InitializeSystem()
        {
            ApplicationEx.ExitFunc = ExitApplication;

            //Initialize GPIO Datum
            Gpios.Initialize();

            //Initialize System Datum
            ApplicationEx.InitializeFonts();

            try
            {
                // The registry is written only when the flag actually changes from true to false.
                if (PlatformHelper.ExplorerShowable == true)
                {
                    PlatformHelper.ExplorerShowable = false;
                    PlatformHelper.SaveRegistry();
                }
            }
            catch { }

            //check battery power
            //while clock is crash,it will create message box;So,need check battery power before sys init and ui init
            CheckPower();

            //initialize hardware and clock
            Gpios.InitializeBoardCard();

            //initialize SystemClock
            SystemClock.InitializeSystemTime(new SystemClock.RTCGetTimeHandler(SOLVIZA.Core.RTC.GetSysTime),
                                            new SystemClock.RTCSetTimeHandler(SOLVIZA.Core.RTC.SetSysTime));
            DateTimeEx.Profile = SystemSettings.Profile;
            TimeZoneEx.Initialize(SystemSettings.Profile, true);
            CsvFormatEx.Initialize(SystemSettings.Profile, true);
            XmasCE.Application.Core.PressureUnit.LoadCustomUnits(new iProfile(string.Format(@"{0}/CustomUnit.config", SOLVIZA.Core.FilePath.Profiles_Config)));
            SOLVIZA.Core.Module.SensorInfosMgr.InitializeSensorLib();
            //Initialize Sound Manager
            Sound.Initialize();

            SOLVIZA.Windows.Utils.PromptAction = new Action(Sound.Prompt);
            SOLVIZA.Windows.Utils.TouchingAction = new Action(Sound.Touch);

            //Dummy call to make internal static methods in KeypadBox class becomes no-wait
            SOLVIZA.UI.Components.KeypadBox emptyVariableKeyPadBoxToMakeSecondCallToKeypadWorkversion = new SOLVIZA.UI.Components.KeypadBox();
            emptyVariableKeyPadBoxToMakeSecondCallToKeypadWorkversion.Dispose();

            //initialize ucForm manager event
            ucForm.OnucFormActivated = OnUcFormActivated;
            ucForm.OnucFormClosing = OnucFormClosing;

            //Bind Event
            ucControlCenter.OnDiagnosisCenterTapped = new EventHandler(ucControlCenter_OnDiagnosisCenterTapped);
            ucControlCenter.OnSystemDateTimeInfoTapped = new EventHandler(ucControlCenter_OnSystemDateTimeInfoTapped);
            ucControlCenter.OnBatteryInfoTapped = new EventHandler(ucControlCentrol_OnBatteryInfoTapped);
            //the keys' hook (it hands each key to the screen in front) and the function keys
            SOLVIZA.Windows.Keyboard.Initialize(IntPtr.Zero);
            SOLVIZA.Windows.Keyboard.OnHomeKeyPressHandler = new EventHandler(Keyboard_OnHomeKeyPress);
            SOLVIZA.Windows.Keyboard.OnSetupKeyPressHandler = new EventHandler(Keyboard_OnSetupKeyPress);
           
            //initialize wire help
            ThreadPool.QueueUserWorkItem(x =>
            {
                SOLVIZA.UI.WireHelper.Helper.Initial();
            });

            //initialize power manager
            InitializePowerManager();
        }

        public static void InitializeApplication()
        {
            //initialize external module
            SOLVIZA.Module.Pressure.ExternalModules.Entity.Start();

            //initialize external modules
            SOLVIZA.Module.ElectricS.ElectricityS.Initializer();
            SOLVIZA.Module.ElectricM.ElectricityM.Initializer();

             if (SOLVIZAHost.IsSupportPTypeChange)
             {
                 SOLVIZA.Core.Platform.BMP.BMP388.Initialize();
                 SOLVIZA.Module.Pressure.BMP.Entity.Initialize();
                 // start BMP external module
                 SOLVIZA.Module.Pressure.BMP.Entity.Start();
             }

            // Subscribed before StartInitializer, so a load that finishes early still sets
            // AppsLoadFinished.
            Applications.OnApplicationsLoadFinished += new Applications.OnApplicationsLoadFinishedHandle(OnApplicationLoadFinished);

            //Initialize Applications
            Applications.StartInitializer();
            //start a new thread to initialize data manager
            LogHelper.WriteDebug(typeof(ApplicationInitializer), "App Initializer finish,DataManager start");
            DataManagers.StartInitializer();
            LogHelper.WriteDebug(typeof(ApplicationInitializer), "DataManager Initializer finish,InitializePeripheric start");
            // Due time 6000 ms and period 0 mean InitializePeripheric runs once, on a thread-pool
            // thread.
            periphericInitTimer = new System.Threading.Timer(new TimerCallback(InitializePeripheric), null, 6000, 0);
        }

        private static void OnApplicationLoadFinished(List<IApplication> apps)
        {
            AppsLoadFinished.Set();
        }

        /// <summary>
        /// this method will called after 6 seconds initializer diagnosis,scpi,powerprotect
        /// </summary>
        /// <param name="state"></param>
        private static void InitializePeripheric(object state)
        {
            //initialize power off protect
            SOLVIZA.Diagnosis.RunningDiagnosisManager.InitialRunningDiagnosis();

            LogHelper.WriteDebug(typeof(ApplicationInitializer), "Diagnosis Initializer finish,SCPI start");
            //initialize scpi
            SOLVIZA.SCPI.SCPICommand.InitialApplicationCommands();
            SOLVIZA.Communication.SCPI.SCPICommand.InitialSystemCommands();
            SOLVIZA.Communication.Comm.CommClients.Initialize();
            LogHelper.WriteDebug(typeof(ApplicationInitializer), "SCPI Initializer finish,USBFn start");

            //run auto program diagnosis
            Thread.Sleep(2000);
            // With the 2 s sleep above, the USB step runs about 8 s after the timer was created.
            ushort VID;
            ushort PID;
            XmasCE.OS.Platform.USBFn.GetVIDPID(out VID, out PID);
            // The IDs are written back and the controller is updated only when the reported IDs
            // equal these values. Any other IDs are left as they are.
            if (VID == 11801 && PID == 221)
            {
                XmasCE.OS.Platform.USBFn.SetVIDPID(11801, 221);
                XmasCE.OS.Platform.USBFn.UpdateUFNController();
            }
            MainBoardPowerOnDiagnosis.PowerOnDiagnosis();
        }
        #endregion

        #region Private Method

        private static bool ExitApplication(bool bShowExplorer)
        {
            // The power manager, the comm thread and the clock stop before the modules are
            // disposed.
            PowerManager.UnInitialize();
            CommClients.ExitThread();
            SystemClock.Stop();

            SOLVIZA.Module.Pressure.ExternalModules.Entity.Dispose();
            SOLVIZA.Module.ElectricM.ElectricityM.Entity.Dispose();
            SOLVIZA.Module.ElectricS.ElectricityS.Entity.Dispose();

            SOLVIZA.Module.Pressure.BMP.Entity.Stop();
            SOLVIZA.Module.Fieldbus.FieldbusService.Entity.Dispose();
            bool isStartupExplorerShow = SOLVIZA.Core.Platform.PlatformHelper.ExplorerShowable;
            if (bShowExplorer)
            {
                // If explorer was hidden at startup, any running instance is killed and the flag
                // is set before a fresh instance starts.
                if (!isStartupExplorerShow)
                {
                    IntPtr handle;
                    if (CEProcess.IsRunning("explorer.exe", out handle))
                    {
                        CEProcess.Kill(handle);
                    }
                    SOLVIZA.Core.Platform.PlatformHelper.ExplorerShowable = true;
                }
                Process.Start("explorer.exe", "");

                System.Threading.Thread.Sleep(500);

                /*Firmware 0.0.0.2070 update causes issue after returning from another process(it is not waiting for explorer to hide after starting it in the ShowTaskBar)
                 * the following line ervery allow thread to have control of taskbar which requires taskbar to set ready for thread to show (but not waiting for thread task to complete)
                 * the sleep gives thread to explorer and complete
                 */
                SOLVIZA.Core.Platform.PlatformHelper.ExplorerShowable = bShowExplorer;


                XmasCE.OS.Native.ShowTaskBar();
                SOLVIZA.Windows.Forms.CursorEx.Show();
            }

            System.Threading.Thread.Sleep(500);

            // Ends this process, so the caller does not regain control after this point.
            Process.GetCurrentProcess().Kill();
            return true;
        }

        private static void OnUcFormActivated(ucForm form)
        {
            ucStatusBar.Entity.Parent = form;
            ucStatusBar.Entity.Weakened = false;
        }

        private static void OnucFormClosing(ucForm form)
        {
            lock (ucForm.FormListLocker)
            {
                ucStatusBar.Entity.ResetFormKeyboardFunctions();
                List<ucForm> _ucFormList = ucForm.ucFormList;
                // The forms listed above the closing one close with it (Home closes several at
                // once; a dialog closed goes on handling the closes of those below before it ends).
                int closing = _ucFormList.Contains(form) ? _ucFormList.IndexOf(form) : _ucFormList.Count - 1;

                // Index 0, the closing form's and a form closed already (hidden) are never chosen.
                // With the 4th form closing, index 2 and then index 1 are tried. With the 2nd or
                // the 1st closing, the bar is detached.
                if (closing > 1)
                {
                    bool found = false;
                    for (int i = closing - 1; i > 0; i--)
                    {
                        if (_ucFormList[i].StatusBarVisible && _ucFormList[i].Visible)
                        {
                            ucStatusBar.Entity.Parent = _ucFormList[i];
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        ucStatusBar.Entity.Parent = null;
                }
                else
                    ucStatusBar.Entity.Parent = null;
            }
        }

        private static void ucControlCenter_OnDiagnosisCenterTapped(object sender, EventArgs e)
        {
            using (DiagnosisCenterForm frm = new DiagnosisCenterForm())
            {
                frm.ShowDialog();
            }
        }

        private static void ucControlCenter_OnSystemDateTimeInfoTapped(object sender, EventArgs e)
        {
            using (DateTimeForm frm = new DateTimeForm())
            {
                frm.ShowDialog();
            }
        }

        private static void ucControlCentrol_OnBatteryInfoTapped(object sender, EventArgs e)
        {
            using (SOLVIZA.UI.Setup.PowerManagerForm frm = new PowerManagerForm())
            {
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// The home key goes home as the title bar's Home does. A screen that takes the key over and
        /// hands it on here (a ucThreadForm) first stops holding it back, or Home would post it to
        /// that screen again.
        /// </summary>
        private static void Keyboard_OnHomeKeyPress(object sender, EventArgs e)
        {
            ucForm form = sender as ucForm;
            if (form != null)
                form.InterceptHomeKey = false;
            ucForm.BackToHome();
        }

        private static void Keyboard_OnSetupKeyPress(object sender, EventArgs e)
        {
            UIHelper.UIThread(Program.Mainform, delegate
            {
                Program.Mainform.StartApp(StringsManager.GetString("Setup"));
            }, null);
        }

        private static void InitializePowerManager()
        {
            //start ScreenSaver thread
            string startupPath = string.Format(@"{0}\App.ScreenSaver.exe", Utility.StartupPath);
            PowerManager.Initialize(startupPath);
        }

        internal static void PowerManager_OnWillShutdown(bool isShutdownByKill)
        {
            string exefile = string.Format(@"{0}\App.Shuttingdown.exe", Utility.StartupPath);
            // The argument is one quoted string with three ';'-separated fields: the localized
            // message, the assembly CodeBase, and "true" or "false" for AC power. Without the
            // helper exe, Gpios.Kill(true) is called directly.
            if (File.Exists(exefile))
                Process.Start(exefile, string.Format("\"{0};{1};{2}\"",
                            StringsManager.GetString("ShuttingDown"),
                            System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase,
                            PowerManager.IsACOnline ? "true" : "false")); //shutting down info
            else
                Gpios.Kill(true);
        }

        private static void CheckPower()
        {
            UInt16 remainCapacity;
            UInt16 voltage;

            // With the adapter online, the battery is not read and no warning appears.
            if (Gpios.IsAdapterOnline)
                return;

            SMBus.GetRemainingCapacity(out remainCapacity);

            SMBus.GetVoltage(out voltage);

            // Either condition alone triggers the warning. For example, a reading of 3300 scales
            // to 3.3, which counts as low because the test is <=.
            if ((remainCapacity < SHUTDOWN_POWER_LIMIT) || (voltage * 0.001f <= SHUTDOWN_VOLTAGE_LIMIT))
            {
                Sound.Prompt();
                // Anything but OK powers the device off. The warning returns OK only when the
                // adapter is connected during its countdown.
                if (SOLVIZA.UI.PowerMgr.PowerLowWarnForm.Show() != DialogResult.OK)
                {
                    Gpios.Kill(true);
                }

            }
        }

        #endregion
    }
}
