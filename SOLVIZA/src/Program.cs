/*
 * Runs start-up. It hides the cursor, taskbar and input panel, starts logging, and, if the SD card
 * folder exists, runs the bootloader check and the profile backup on a background thread. It then
 * resets factory state, starts the popup manager, applies the theme and language, and may show an
 * authorization-expiration dialog. A separate foreground thread shows the start-up form while the
 * main thread registers the shutdown watcher and blocks until that form signals it has closed.
 * Applications are then initialized, and after AppsLoadFinished the main form runs until exit.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using SOLVIZA.BackUp;
using SOLVIZA.FactoryReset;
using SOLVIZA.Communication;
using SOLVIZA.App;
using SOLVIZA.UI;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Platform;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            CursorEx.Hide();
            Native.HideTaskBar();
            Native.HideIMPanel();

            XmasCE.IO.Log.LogHelper.Start();
            XmasCE.IO.Log.LogHelper.WriteInfo(typeof(Program), "******************************************");
            XmasCE.IO.Log.LogHelper.WriteInfo(typeof(Program), string.Format("Program Start V{0}!", SOLVIZAHost.AppVersion.ToString()));
            XmasCE.IO.Log.LogHelper.WriteInfo(typeof(Program), "******************************************");

            if (Directory.Exists(FilePath.SDCard))
            {
                // As a background thread it runs alongside the rest of start-up and does not keep
                // the process alive on exit.
                new Thread(delegate()
                {
                    BootloaderManager.Check();
                    DataBackManager.BackUp();
                }) { IsBackground = true, Priority = ThreadPriority.AboveNormal }.Start();
            }

            FactoryReset.FactoryReset.Reset();

            GlobalPopupManager.Start();
            // Waits at most 2000 ms and ignores the result, so start-up continues even if the
            // popup manager has not signalled.
            GlobalPopupManager.InitializedEvent.WaitOne(2000, false);

            ThemeResourceManager.CurrentThemeName = SystemSettings.SelectedThemeName;
            StringsManager.SetCurrentLanguage(Helper.GetCurrentLanguageName());
            ApplicationInitializer.InitializeSystem();

             if (Marketing.Authoriaztion.AuthorizationExpirationManager.Entity.isNeedPrompt)
                {
                    var needpassword = Marketing.Authoriaztion.AuthorizationExpirationManager.Entity.IsNeedPassword;
                    var form = new Marketing.Authoriaztion.AuthorizationExpirationForm(needpassword);
                    try
                    {
                        // On OK, the remind date is authorized when a password is required,
                        // otherwise authorization uses MinUnauthorized; any other result leaves
                        // the state unchanged.
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            if(needpassword)
                                Marketing.Authoriaztion.AuthorizationExpirationManager.Entity.AuthorizeRemindDate();
                            else
                                Marketing.Authoriaztion.AuthorizationExpirationManager.Entity.AuthorizeSameDate(Marketing.Authoriaztion.AuthorizationExpirationManager.Entity.MinUnauthorized);
                        }
                    }
                    finally
                    {
                        if (form != null)
                            form.Dispose();
                    }
                }


            Thread startingupThread = new Thread(new ThreadStart(delegate()
            {
                // StandBy is chosen only when battery and AC are both online and Gpios.IsPowerOn
                // is false; every other combination shows Waiting.
                if (PowerManager.IsBatteryOnline && PowerManager.IsACOnline && !Gpios.IsPowerOn)
                    StartingUpForm.Entity.Style = StartupStyle.StandBy;
                else
                    StartingUpForm.Entity.Style = StartupStyle.Waiting;

                StartingUpForm.Entity.TopMost = true;
                StartingUpForm.Entity.ShowDialog();
                startingupThread = null;
            }));
            // A foreground thread keeps the process alive while the start-up dialog is open.
            startingupThread.IsBackground = false;
            startingupThread.Start();
            Application.DoEvents();

            PowerManager.StartPowerWillShutdownWacther(new PowerManager.OnPowerWillShutdownHandler(ApplicationInitializer.PowerManager_OnWillShutdown));

            // A timeout of -1 waits indefinitely; setting the event again afterwards re-signals it
            // in case the wait reset it, so later waiters still pass.
            StartingUpForm.StartintUpClosedEvent.WaitOne(-1, false);
            StartingUpForm.StartintUpClosedEvent.Set();

            ApplicationInitializer.InitializeApplication();
            // This thread is not marked background and runs the two test calls alongside
            // application loading.
            new Thread(new ThreadStart(delegate() { SOLVIZA.SDC.UI.DDListUtils.Entity.test(); SOLVIZA.SDC.UI.DDFacModelUtils.Entity.test(); })).Start();

            // Blocks until application loading signals completion, so MainForm is built only after
            // the apps are loaded.
            ApplicationInitializer.AppsLoadFinished.WaitOne();

            Mainform = new MainForm();
            Application.Run(Mainform);
            
            GlobalPopupManager.Stop();
        }

        /// <summary>
        /// Stays null until just before Application.Run starts the message loop.
        /// </summary>
        public static MainForm Mainform = null;
    }
}
