/*
 * Unpacks an update package and hands the install to a separate updater executable found inside
 * it. That updater is launched with one double-quoted, semicolon-joined list of key=value
 * arguments. The two Update overloads check that the package exists, extract it into a fresh
 * GUID-suffixed folder under SD Card/ZipPath/Temp, and pick DoUpdateDDLibrary, DoUpdateLanguages
 * or DoUpdate by the package's file extension. DoUpdate passes App.Updater.exe the application
 * path, the version and the versions of each online hardware module. ReUpdate repeats a recorded
 * update at startup from values saved in UpdateLog.ini, and ends the current process once the
 * updater starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Core.Platform;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Resources.Themes;
using XmasCE.IO.Log;
using XmasCE.IO.Zip;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Settings;
using XmasCE.OS;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.Pressure;
using System.Diagnostics;
using System.Text;
using System.Linq;
using XmasCE.IO.Profile;

namespace SOLVIZA.UI.Setup.Service.Update
{
    public class UpdateHelper
    {
        /// <summary>
        /// Progress callback: Update passes a localized text while extracting, and string.Empty or
        /// null when that step ends or fails.
        /// </summary>
        public delegate void UpdateMessageEventHandler(string message);
        /// <summary>
        /// Both Update overloads invoke this without a null check, even inside their catch blocks,
        /// so a handler has to be assigned before either runs.
        /// </summary>
        public static UpdateMessageEventHandler ShowUpdateMessage = null;

        /// <summary>
        /// Extensions are compared case-insensitively against Path.GetExtension of the package.
        /// Only the DD library and language pack extensions select their own updaters; every other
        /// extension, this one included, goes to DoUpdate.
        /// </summary>
        public const string AppExtension = ".hfcupdate";
        public const string DDLibraryExtension = ".HFCDDLib";
        public const string LanguagePackExtension = ".SOLVIZALangPack";
        /// <summary>
        /// The updater paths start with a slash because they are appended directly to the
        /// extraction folder, e.g. "SD Card/ZipPath/Temp/Update&lt;guid&gt;" +
        /// "/app.languageupdater/app.languageupdater.exe".
        /// </summary>
        const string DDLibraryUpdaterPath = "/app.ddlibraryupdater/";
        const string DDLibraryUpdaterAppPath = "/app.ddlibraryupdater/app.ddlibraryupdater.exe";
        const string LanguageUpdaterPath = "/app.languageupdater/";
        const string LanguageUpdaterAppPath = "/app.languageupdater/app.languageupdater.exe";

        /// <summary>
        /// Interactive variant: a missing file, a failed extraction and any exception are each
        /// reported in a popup, and nothing is returned.
        /// </summary>
        public static void Update(string SoureServicePack)
        {
            try
            {
                // A null path also lands in the not-found branch, because null differs from
                // string.Empty and File.Exists(null) is false.
                if (SoureServicePack != string.Empty && File.Exists(SoureServicePack))
                {
                    ShowUpdateMessage(StringsManager.GetString("Update_ExtractingMessage"));
                    // DoEvents lets the extracting message paint before the extraction blocks the
                    // UI thread.
                    Application.DoEvents();
                    if (Directory.Exists("SD Card/ZipPath/Temp/Update"))
                    {
                        Directory.Delete("SD Card/ZipPath/Temp/Update", true);
                    }
                    // The GUID is appended with no separator, so each run gets its own folder such
                    // as "SD Card/ZipPath/Temp/Update" followed directly by the GUID text.
                    string path = Guid.NewGuid().ToString();
                    string ServicePath = string.Format("SD Card/ZipPath/Temp/Update{0}", path);
                    //从绝对路径还原文件
                    string ServiceFilename =   SoureServicePack;
                    ZipHelper helper = new ZipHelper();
                    bool Result = false;
                    // Both branches extract the same way; only a non-DD-library package pumps
                    // messages again afterwards.
                    if (string.Compare(Path.GetExtension(SoureServicePack), DDLibraryExtension, true) == 0)
                        Result = helper.Extract(ServiceFilename, "UPDATE_PACKAGE_PASSWORD", ServicePath);
                    else
                    {
                        Result = helper.Extract(ServiceFilename, "UPDATE_PACKAGE_PASSWORD", ServicePath);
                        Application.DoEvents();
                    }
                    ShowUpdateMessage(string.Empty);
                    if (Result)
                    {
                        // The path decides only the log label: a path containing "Hard Disk" is
                        // logged as a USB update, any other path as a network update.
                        if (SoureServicePack.IndexOf("Hard Disk") != -1)
                        {
                            LogHelper.WriteInfo(typeof(UpdateHelper), "Local: Update By Usb");
                        }
                        else
                        {
                            LogHelper.WriteInfo(typeof(UpdateHelper), "Local: Update By Network");
                        }
                        // A path ending ".hfcddlib" in any letter case selects the DD library
                        // updater, which is given the original package path as well as the
                        // extraction folder.
                        if (string.Compare(Path.GetExtension(SoureServicePack), DDLibraryExtension, true) == 0)
                            DoUpdateDDLibrary(ServicePath, ServiceFilename);
                        else if (string.Compare(Path.GetExtension(SoureServicePack), LanguagePackExtension, true) == 0)
                            DoUpdateLanguages(ServicePath);
                        else
                            DoUpdate(ServicePath);
                    }
                    else
                    {
                        ShowUpdateMessage(null);
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Update_ServicePackUnavailableMessage"), StringsManager.GetString("Update_Service_Update"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    ShowUpdateMessage(null);
                }
                else
                {
                    // The expected pattern is chosen by the same extension test. For a null or
                    // extension-less path, string.Compare never returns 0, so "*.HFCUPDATE" is
                    // shown.
                    GlobalPopupManager.ShowMessagePopup(string.Format(StringsManager.GetString("Update_NotFoundServicePackMessage"), string.Compare(Path.GetExtension(SoureServicePack), DDLibraryExtension, true) == 0 ? "*.HFCDDLib" : (string.Compare(Path.GetExtension(SoureServicePack), LanguagePackExtension, true) == 0 ? "*.SOLVIZALangPack" : "*.HFCUPDATE")), StringsManager.GetString("Update_Service_Update"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                ShowUpdateMessage(null);
                GlobalPopupManager.ShowMessagePopup(ex.Message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The log entry keeps the message and the stack trace on separate lines.
                LogHelper.WriteFatal(typeof(UpdateHelper), string.Format("{0}\r\n{1}\r\n", ex.Message, ex.StackTrace));
            }
        }



        /// <summary>
        /// Non-interactive variant: it returns true once extraction succeeded and a dispatch method
        /// ran. The dispatch methods do nothing when their updater executable is absent, so true
        /// does not prove an updater started. A missing file or an exception returns false with no
        /// popup.
        /// </summary>
        public static bool Update(string SoureServicePack, bool needComfirm, bool showResult)
        {
            try
            {
                ShowUpdateMessage(StringsManager.GetString("Update_ExtractingMessage"));
                Application.DoEvents();
                // The extracting message is shown before the existence check, so a missing package
                // only flashes it before it is cleared below.
                if (SoureServicePack != string.Empty && File.Exists(SoureServicePack))
                {
                    if (Directory.Exists("SD Card/ZipPath/Temp/Update"))
                    {
                        Directory.Delete("SD Card/ZipPath/Temp/Update", true);
                    }
                    // Auto sleep is switched back on only when extraction fails or an exception is
                    // caught; the success path returns before that line.
                    PowerManager.SetAutoSleepEnable(false);

                    string path = Guid.NewGuid().ToString();
                    string ServicePath = string.Format("SD Card/ZipPath/Temp/Update{0}", path);
                    string ServiceFilename =  SoureServicePack;
                    ZipHelper helper = new ZipHelper();
                    bool Result = helper.Extract(ServiceFilename, "UPDATE_PACKAGE_PASSWORD", ServicePath);
                    Application.DoEvents();
                    if (Result)
                    {
                        if (SoureServicePack.IndexOf("Hard Disk") != -1)
                        {
                            LogHelper.WriteInfo(typeof(UpdateHelper), "Local: Update By Usb");
                        }
                        else
                        {
                            LogHelper.WriteInfo(typeof(UpdateHelper), "Local: Update By Network");
                        }
                        // Only the DoUpdate path receives the caller's confirmation and result
                        // flags; IndependentUpdate is always true here.
                        if (string.Compare(Path.GetExtension(SoureServicePack), DDLibraryExtension, true) == 0)
                            DoUpdateDDLibrary(ServicePath, ServiceFilename);
                        else if (string.Compare(Path.GetExtension(SoureServicePack), LanguagePackExtension, true) == 0)
                            DoUpdateLanguages(ServicePath);
                        else
                            DoUpdate(ServicePath, true, needComfirm, showResult);
                        ShowUpdateMessage(null);
                        return true;
                    }
                    else
                    {
                        ShowUpdateMessage(null);
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Update_ServicePackUnavailableMessage"), StringsManager.GetString("Update_Service_Update"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    PowerManager.SetAutoSleepEnable(true);
                }
                ShowUpdateMessage(null);
                return false;
            }
            catch (Exception ex)
            {
                ShowUpdateMessage(null);
                LogHelper.WriteFatal(typeof(UpdateHelper), string.Format("{0}\r\n{1}\r\n", ex.Message, ex.StackTrace));
                PowerManager.SetAutoSleepEnable(true);
                return false;
            }
        }

        public static void DoUpdate(string servicePath)
        {
            // Uses true for every flag: an independent update, with confirmation and with the
            // result shown.
            DoUpdate(servicePath, true, true, true);
        }

        /// <summary>
        /// Does nothing when App.Updater.exe is not in the extraction folder. Otherwise it collects
        /// the arguments in a fixed order and starts the updater without waiting for it.
        /// </summary>
        public static void DoUpdate(string servicePath, bool IndependentUpdate, bool NeedComfirm, bool ShowResult)
        {
            //Check Update file is exist
            string AppUpdatePath = string.Format(@"{0}/App.Updater.exe", servicePath);
            if (File.Exists(AppUpdatePath))
            {
                string appPath = string.Format(@"{0}/SOLVIZA.exe", SOLVIZA.Windows.Utils.StartupPath);
                List<string> args = new List<string>();
                args.Add(string.Format(@"LocalAppFilePath={0}", appPath));
                args.Add(string.Format(@"ApplicationVersion={0}", SOLVIZAHost.AppVersion));
                // A bool formats as "True" or "False", e.g. "IndependentUpdate=True".
                args.Add(string.Format(@"IndependentUpdate={0}", IndependentUpdate));

                // Each module adds its entries only while IsOnline is true. The ElectricityM,
                // ElectricityS and ExtPA/ExtPB blocks send reset type 1, while the ExtCC and ExtCO
                // blocks send 0.
                if (SOLVIZA.Module.ElectricM.ElectricityM.Entity.IsOnline)
                {
                    args.Add(string.Format(@"EMModuleResetType={0}", (byte)1));
                    args.Add(string.Format(@"EMModuleFWVersion={0}", ElectricityM.Entity.SWVersion));
                    args.Add(string.Format(@"EMModuleHWVersion={0}", ElectricityM.Entity.HWVersion));
                }

                if (SOLVIZA.Module.ElectricS.ElectricityS.Entity.IsOnline)
                {
                    args.Add(string.Format(@"ESModuleResetType={0}", (byte)1));
                    args.Add(string.Format(@"ESModuleFWVersion={0}", ElectricityS.Entity.SWVersion));
                    args.Add(string.Format(@"ESModuleHWVersion={0}", ElectricityS.Entity.HWVersion));
                }

                if (ExternalModules.Entity.ExtCCA.IsOnline)
                {
                    args.Add(string.Format(@"ExtCCAModuleResetType={0}", (byte)0));
                    args.Add(string.Format(@"ExtCCAModuleFWVersion={0}", ExternalModules.Entity.ExtCCA.SWVersion));
                    args.Add(string.Format(@"ExtCCAModuleHWVersion={0}", ExternalModules.Entity.ExtCCA.HWVersion));
                }

                if (ExternalModules.Entity.ExtCCB.IsOnline)
                {
                    args.Add(string.Format(@"ExtCCBModuleResetType={0}", (byte)0));
                    args.Add(string.Format(@"ExtCCBModuleFWVersion={0}", ExternalModules.Entity.ExtCCB.SWVersion));
                    args.Add(string.Format(@"ExtCCBModuleHWVersion={0}", ExternalModules.Entity.ExtCCB.HWVersion));
                }

                if (ExternalModules.Entity.ExtCOA.IsOnline)
                {
                    args.Add(string.Format(@"ExtCOAModuleResetType={0}", (byte)0));
                    args.Add(string.Format(@"ExtCOAModuleFWVersion={0}", ExternalModules.Entity.ExtCOA.SWVersion));
                    args.Add(string.Format(@"ExtCOAModuleHWVersion={0}", ExternalModules.Entity.ExtCOA.HWVersion));
                }

                if (ExternalModules.Entity.ExtCOB.IsOnline)
                {
                    args.Add(string.Format(@"ExtCOBModuleResetType={0}", (byte)0));
                    args.Add(string.Format(@"ExtCOBModuleFWVersion={0}", ExternalModules.Entity.ExtCOB.SWVersion));
                    args.Add(string.Format(@"ExtCOBModuleHWVersion={0}", ExternalModules.Entity.ExtCOB.HWVersion));
                }

                // The ExtPA and ExtPB blocks send a reset type and a firmware version but no
                // hardware version.
                if (ExternalModules.Entity.ExtPA.IsOnline)
                {
                    args.Add(string.Format(@"CDPAModuleResetType={0}", (byte)1));
                    args.Add(string.Format(@"CDPAModuleFWVersion={0}", ExternalModules.Entity.ExtPA.SWVersion));
                }

                if (ExternalModules.Entity.ExtPB.IsOnline)
                {
                    args.Add(string.Format(@"CDPBModuleResetType={0}", (byte)1));
                    args.Add(string.Format(@"CDPBModuleFWVersion={0}", ExternalModules.Entity.ExtPB.SWVersion));
                }


                // ShowResult is always sent. NeedComfirm is sent only as False, so it is absent
                // when confirmation is wanted.
                if (ShowResult)
                    args.Add(string.Format(@"ShowResult=True"));
                else
                    args.Add(string.Format(@"ShowResult=False"));

                if (!NeedComfirm)
                    args.Add(string.Format(@"NeedComfirm=False"));

				// These flags are added only to turn the info off; when the feature is enabled, no
				// entry is sent.
				if (!SOLVIZAHost.TemperatureEnable)
				{
                    args.Add("IsTMSInfoShow=false");
				}

				if (!SOLVIZAHost.ACMEnable)
				{
                    args.Add("IsACMInfoShow=false");
				}

                // Joining with ';' and wrapping in quotes keeps the whole list as one argument
                // even when paths contain spaces. For example, two entries become
                // "\"LocalAppFilePath=<startup>/SOLVIZA.exe;ApplicationVersion=<version>\"".
                string argText = string.Format("\"{0}\"", String.Join(";", args.ToArray()));
                LogHelper.WriteDebug(typeof(UpdateHelper), argText);
                // Process.Start returns at once, and unlike ReUpdate this application keeps
                // running.
                System.Diagnostics.Process.Start(AppUpdatePath, argText);
            }
        }

        /// <summary>
        /// Picks the package to repeat. If both exist, "Hard Disk" is kept for a USB update and
        /// FlashDisk is used otherwise. A FlashDisk file alone is always used, and if neither
        /// exists the empty name leads to the not-found popup.
        /// </summary>
        public static void ReUpdate()
        {
            iProfile profile = new iProfile(string.Format(@"{0}/UpdateLog/UpdateLog.ini", SOLVIZA.Windows.Utils.StartupPath));
            string updatedByUsb = profile.GetValue("UpdateArgs", "UpdatedByUsb", "True");
            // A missing key yields the default "True". An empty value or "true" in any letter case
            // also counts as a USB update.
            bool isUsbUpdate = string.Equals("True", updatedByUsb, StringComparison.CurrentCultureIgnoreCase) || string.IsNullOrEmpty(updatedByUsb);

            string ServiceFilename = string.Empty;
            if (File.Exists("Hard Disk/SOLVIZA.update"))
            {
                ServiceFilename = "Hard Disk/SOLVIZA.update";
            }
            if (File.Exists("FlashDisk/Update/SOLVIZA.update"))
            {
                if (ServiceFilename == string.Empty || !isUsbUpdate)
                    ServiceFilename = "FlashDisk/Update/SOLVIZA.update";
            }

            ReUpdate(ServiceFilename);
        }

        /// <summary>
        /// Expects UpdateLog.ini to hold the Args and ServicePath keys. It extracts the package
        /// again into that recorded folder, then starts App.Updater.exe with the stored,
        /// already-joined arguments.
        /// </summary>
        public static void ReUpdate(string SoureServicePack)
        {
            //Check Service file(.hfcupdate) is exist
            if (SoureServicePack != string.Empty && File.Exists(SoureServicePack))
            {
                //Display updating message on the splash screen
                Splash.Entity.ShowMessage(StringsManager.GetString("Update_ReUpdating"));
                // DoEvents lets the splash message paint before extraction blocks.
                Application.DoEvents();
                //Restore Update file from absolute path
                string ServiceFilename = SoureServicePack;
                iProfile profile = new iProfile(string.Format(@"{0}/UpdateLog/UpdateLog.ini", SOLVIZA.Windows.Utils.StartupPath));
                // The stored Args are wrapped in quotes below, just as DoUpdate quotes its joined
                // list.
                string args = profile.GetValue("UpdateArgs", "Args");
                string ServicePath = profile.GetValue("UpdateArgs", "ServicePath");
                ZipHelper helper = new ZipHelper();
                bool Result = helper.Extract(ServiceFilename, "UPDATE_PACKAGE_PASSWORD", ServicePath);
                if (Result)
                {
                    //Check Updater(App.Updater.exe) exist
                    string updater = string.Format(@"{0}/App.Updater.exe", ServicePath);// Get updater.exe full name
                    // If the updater is missing after a successful extraction, the method returns
                    // without any message.
                    if (File.Exists(updater))
                    {
                        //Execute Updater(App.Updater.exe)				
                        string argText = string.Format("\"{0}\"", args);
                        System.Diagnostics.Process.Start(updater, argText);// start updater
                        System.Diagnostics.Process.GetCurrentProcess().Dispose();
                        // Kill ends this application as soon as the updater has been started, so
                        // no code after this call runs.
                        System.Diagnostics.Process.GetCurrentProcess().Kill();// exit current application
                    }
                }
                else
                {
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Update_ServicePackUnavailableMessage"), StringsManager.GetString("Update_Service_Update"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                // This fixed pattern is shown whatever the file name was, since only the update
                // package is looked for here.
                GlobalPopupManager.ShowMessagePopup(string.Format(StringsManager.GetString("Update_NotFoundServicePackMessage"), "*.HFCUPDATE"), StringsManager.GetString("Update_Service_Update"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Starts the DD library updater from the extraction folder if present. It passes the
        /// original package path rather than the extracted folder, plus the current theme name and
        /// the user data path.
        /// </summary>
        public static void DoUpdateDDLibrary(string servicePath, string ddLibraryPackagePath)
        {
            string AppUpdatePath = servicePath + DDLibraryUpdaterAppPath;
            if (System.IO.File.Exists(AppUpdatePath))
            {
                string appPath = string.Format(@"{0}/SOLVIZA.exe", Utility.StartupPath);
                List<string> args = new List<string>();
                args.Add(string.Format(@"LocalAppFilePath={0}", appPath));
                args.Add(string.Format(@"DDLibraryPackagePath={0}", ddLibraryPackagePath));
                args.Add(string.Format(@"ThemeOption={0}", ThemeResourceManager.CurrentThemeName));
                args.Add(string.Format(@"UserDataPath={0}", FilePath.UserData));

                // The arguments are quoted and joined exactly as in DoUpdate, and logged at info
                // level before launch.
                string argText = string.Format("\"{0}\"", String.Join(";", args.ToArray()));
                LogHelper.WriteInfo(typeof(UpdateHelper), "argText:" + argText);
                System.Diagnostics.Process.Start(AppUpdatePath, argText);
            }
        }

        /// <summary>
        /// Starts the language updater from the extraction folder if present. It passes the
        /// application path, user data path and theme name, with no package path and no module
        /// versions.
        /// </summary>
        public static void DoUpdateLanguages(string servicePath)
        {
            string AppUpdatePath = servicePath + LanguageUpdaterAppPath;
            if (System.IO.File.Exists(AppUpdatePath))
            {
                string appPath = string.Format(@"{0}/SOLVIZA.exe", Utility.StartupPath);
                List<string> args = new List<string>();
                args.Add(string.Format(@"LocalAppFilePath={0}", appPath));
                args.Add(string.Format(@"UserDataPath={0}", FilePath.UserData));
                args.Add(string.Format(@"ThemeOption={0}", ThemeResourceManager.CurrentThemeName));
                string argText = string.Format("\"{0}\"", String.Join(";", args.ToArray()));
                // The log line names both the executable and its argument text at debug level.
                LogHelper.WriteDebug(typeof(UpdateHelper), string.Format("DoUpdateLanguage will execute App {0} with args:{1}", AppUpdatePath, argText));
                System.Diagnostics.Process.Start(AppUpdatePath, argText);
            }
        }
    }
}
