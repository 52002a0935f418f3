/*
 * Carries out the steps of a device update as separate static calls: stopping the running
 * application, recording the update arguments, copying application files and logos, rewriting
 * profile settings, flashing peripheral module firmware and rebooting. Progress goes to the shared
 * Splash window and details to the Log. The application and firmware steps return an
 * UpdateResultInfo instead of throwing. Reboot reads the application update's result from
 * UpdateInfo to decide whether to switch to the backup boot slot, so that result must be stored
 * there before Reboot runs. BootDll wraps a native boot library, and each of its wrappers reloads
 * the boot data file before acting.
 */
namespace App.Updater
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Runtime.InteropServices;
    using SOLVIZA.Core;
    using System.Threading;
    using SOLVIZA.Core.Settings;
    using SOLVIZA.Core.Platform;
    using XmasCE.OS;
    using XmasCE.OS.Platform;
    using XmasCE.Diagnostics;
    using XmasCE.IO;
    using XmasCE.IO.Profile;
    using XmasCE.Protocols;

    public class UpdateEntity
    {
        /// <summary>
        /// Attempt limit for UpdateModule only; UpdateCDPModule makes a single attempt.
        /// </summary>
        private const int RETRY_COUNT = 5;

        /// <summary>
        /// Asks the running application to exit. It finds the main window by class name and the
        /// AppMainFormText title, then sends a WM_COPYDATA message carrying the ASCII bytes of a
        /// notification string. It does nothing when no such window exists.
        /// </summary>
        public static void KillApp()
        {
            IntPtr window = Native.FindWindow("#NETCF_AGL_BASE_", FilePathHelper.AppMainFormText);
            if (window != IntPtr.Zero)
            {
                string s = "EXIT_SOLVIZA_EXE_NOTIFY";
                Encoding ascii = Encoding.ASCII;
                byte[] buf = ascii.GetBytes(s);
                int length = buf.Length;
                // The text is copied to unmanaged memory so the receiving process can read it
                // through lpData; cbData gives the byte count, and no terminating zero is added.
                IntPtr ptr = Marshal.AllocHGlobal(length);
                Marshal.Copy(buf, 0, ptr, length);
                COPYDATASTRUCT copydatastruct =
                                new COPYDATASTRUCT();
                copydatastruct.dwData = 0;
                copydatastruct.cbData = length;
                copydatastruct.lpData = ptr;

                Native.SendMessage(window, WM.COPYDATA, IntPtr.Zero, ref copydatastruct);
                // SendMessage returns only after the target window has handled the message, so the
                // buffer can be freed right after it.
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Stops the application executable if it is running from ApplicationStartup, waiting a
        /// second before the check and again after the kill. It then records the update arguments
        /// in the update log INI under the user data path, the same file DeleteTempLog deletes.
        /// </summary>
        public static void Initialize(UpdateInfo updateInfo)
        {
            // Processes pending window messages before the thread blocks in the sleeps below.
            System.Windows.Forms.Application.DoEvents();
            Log.WriteLine("Program", "GPIO Initialize");
            Log.WriteLine("Program", "GPIO Initialize Completed");
            OSThread.Sleep(1000);
            if (CEProcess.IsRunning(string.Format("{0}/{1}", updateInfo.ApplicationStartup, FilePathHelper.AppExe)))
            {
                Log.WriteLine("Program", string.Format("killing {0}", FilePathHelper.AppExe));
                CEProcess.Kill(string.Format("{0}/{1}", updateInfo.ApplicationStartup, FilePathHelper.AppExe));
                OSThread.Sleep(1000);
                Log.WriteLine("Program", string.Format("{0} Killed", FilePathHelper.AppExe));
            }
            // All three values go under section UpdateArgs; they and the two startup paths are
            // also logged.
            iProfile profile = new iProfile(string.Format("{0}/{1}", updateInfo.AppUserDataPath, FilePathHelper.UpdateLogIni));
            profile.SetValue("UpdateArgs", "Args", updateInfo.Args);
            profile.SetValue("UpdateArgs", "ServicePath", updateInfo.ServicePath);
            profile.SetValue("UpdateArgs", "UpdatedBy", updateInfo.UpdateType);
            Log.WriteLine("UpdateArgs", updateInfo.Args);
            Log.WriteLine("ServicePath", updateInfo.ServicePath);
            Log.WriteLine("UpdateBy", updateInfo.UpdateType);
            Log.WriteLine("ApplicationStartup", updateInfo.ApplicationStartup);
            Log.WriteLine("TargetApplicationStartup", updateInfo.TargetApplicationStartup);
        }

        /// <summary>
        /// Removes every .lnk shortcut in the startup folder. An error on one file stops the loop
        /// and is only logged, so the links after it stay.
        /// </summary>
        public static void DeleteStartupLinks()
        {
            try
            {
                if (Directory.Exists(FilePathHelper.StartupPath))
                {
                    string[] files = Directory.GetFiles(FilePathHelper.StartupPath,"*.lnk" );
                    foreach (string file in files)
                    {
                        Log.WriteLine("Program", "Delete startup link:" + file);
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteLine("Program", "Delete startup link:" + ex.Message);
            }
        }

        /// <summary>
        /// With vid and pid both 0, makes sure the USB function uses the fixed default pair,
        /// writing it only when the current pair differs. Any other input is written
        /// unconditionally. Example: vid 0 and pid 5 take the else branch and write 0 and 5.
        /// </summary>
        public static void UpdateDeviceId(UInt16 vid,UInt16 pid)
        {
            UInt16 cpid, cvid;
            if (vid == 0 && pid == 0)
            {
                USBFn.GetVIDPID(out cvid, out cpid);
                if (cvid != 0x2E19 || cpid != (UInt16)0xDD)
                {
                    Log.WriteLine("Program", "Uppdate  Vid:" + (UInt16)0x2E19 + " Pid:" + 0xDD);
                    USBFn.SetVIDPID(0x2E19, 0xDD);
                }
            }
            else
            {
                Log.WriteLine("Program", "Uppdate  Vid:" + vid + " Pid:" + pid);
                USBFn.SetVIDPID(vid, pid);
            }
        }

        /// <summary>
        /// Copies the logo folder from the service path onto the flash disk. The step is skipped
        /// when either folder is missing. A copy error is logged and ends the step without the
        /// completion log.
        /// </summary>
        public static void CopyLogo(string servicePath)
        {
            if (Directory.Exists(string.Format("{0}/{1}",servicePath,FilePathHelper.LogoPath)) && Directory.Exists(FilePathHelper.FlashDisk))
            {
                Splash.Entity.ShowMessage(StrResources.GetString("Update_CopyLogo"));
                Log.WriteLine("Program", "Uppdate Logo Start.");
                Log.WriteLine("Program", "Copy Files.");
                try
                {
                    DirectoryEx.Copy(string.Format("{0}/{1}", servicePath, FilePathHelper.LogoPath), FilePathHelper.FlashDisk);
                }
                catch (Exception ex)
                {
                    Log.WriteLine("Program", "Copy Logo Exception:" + ex.Message);
                    return;
                }
                Log.WriteLine("Program", "Uppdate Logo Commpleted.");
            }
        }

        /// <summary>
        /// Applies each ProfileOption to its own INI file, checked against the device serial number
        /// read from the host profile. The first exception stops the remaining options and is only
        /// logged.
        /// </summary>
        public static void UpdateProfiles(string userdataPath, UpdateOptions updateOptions)
        {
            try
            {
                List<ProfileOption> profileOptions = updateOptions.ProfileOptions;
                if (profileOptions == null || profileOptions.Count == 0) return;
                Log.WriteLine("Program", "Update Profiles.");
                iProfile profile = new iProfile(string.Format("{0}/{1}", userdataPath, FilePathHelper.AppHostProfile));
                // "?" is the default when no serial number is stored; MatchSerialNumber then
                // returns -1, which does not skip the option.
                string serialNumber = profile.GetValue("General", "SerialNumber", "?").Trim();
                foreach (ProfileOption profileOption in profileOptions)
                {
                    if (string.IsNullOrEmpty(profileOption.Section)
                        || string.IsNullOrEmpty(profileOption.Key)
                        || profileOption.Value == null
                        )
                        continue;
                    // Only a definite mismatch (0) skips the option; -1, meaning no list applies,
                    // lets it through. Example: list "A1, b2" with serial "B2" gives 1, and serial
                    // "C3" gives 0.
                    if (UpdateEntity.MatchSerialNumber(updateOptions.SNLists, profileOption.SNListName, serialNumber) == 0)
                        continue;
                    // Without OverWrite, a missing file is never created.
                    if (!File.Exists(profileOption.Path) && !profileOption.OverWrite)
                        continue;
                    iProfile itemProfile = new iProfile(profileOption.Path);
                    // Without OverWrite, an existing non-empty value is kept, so such options only
                    // fill blanks.
                    if (!profileOption.OverWrite && !string.IsNullOrEmpty(itemProfile.GetValue(profileOption.Section, profileOption.Key)))
                        continue;
                    // The SetValue result is only logged, not acted on.
                    bool i = itemProfile.SetValue(profileOption.Section, profileOption.Key, profileOption.Value);
                    Log.WriteLine("Update Profiles.", string.Format("{0},{1},{2},{3},{4}", profileOption.Path, profileOption.Section, profileOption.Key, profileOption.Value, i));
                }
            }
            catch (Exception ex)
            {
                Log.WriteLine("Program", "UpdateProfiles Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Removes the update log INI written by Initialize; any error is ignored.
        /// </summary>
        public static void DeleteTempLog(string userdataPath)
        {
            try
            {
                if (File.Exists(string.Format("{0}/{1}", userdataPath, FilePathHelper.UpdateLogIni)))
                {
                    File.Delete(string.Format("{0}/{1}", userdataPath, FilePathHelper.UpdateLogIni));
                    Log.WriteLine("Program", "UpdateLog Deleted.");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the result form modally and on top only when the update options ask for it, and
        /// disposes it once it is closed.
        /// </summary>
        public static void ShowResult(UpdateInfo updateInfo)
        {
            if (updateInfo.Options.ShowResult)
            {
                UpdateInfomationNew updateInfoForm = new UpdateInfomationNew(updateInfo);
                updateInfoForm.TopMost = true;
                updateInfoForm.ShowDialog();
                updateInfoForm.Dispose();
            }
        }

        /// <summary>
        /// Marks the next boot as caused by the update with a DWORD under HKLM\init\BootVars and
        /// waits two seconds. It then restarts either through the InitialRegistry program with
        /// Reboot=True or directly.
        /// </summary>
        public static void Reboot(UpdateInfo info)
        {
            Splash.Entity.ShowMessage(StrResources.GetString("Update_Reboot"));
            Microsoft.Win32.RegistryKey LM = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey init = LM.CreateSubKey("init\\BootVars");
            init.SetValue("reboot_by_update", 1, Microsoft.Win32.RegistryValueKind.DWord);

            // Any code other than Success leaves the current slot active.
            if (info.AppUpdateResult.Code == UpdateResult.Success)
                BootDll.SetCurrentSlot(BootDll.GetBackupSlotIndex());
            Thread.Sleep(2000);


            if (info.Options.LinkStart)
                System.Diagnostics.Process.Start("FlashDisk/SOLVIZA/registry/App.InitialRegistry.exe", "InitialRegistry=True" + ";Reboot=True;");
            else
                PlatformHelper.ReBoot();
        }

        /// <summary>
        /// Returns -1 when no list or list name is given, or when the serial number is the unknown
        /// marker "?". Otherwise it returns 1 or 0 for whether the serial number is in the list
        /// read from SNLists under SNListName.
        /// </summary>
        public static int MatchSerialNumber(string SNLists, string SNListName, string serialNumber)
        {
            if (!string.IsNullOrEmpty(SNLists) && !string.IsNullOrEmpty(SNListName) && serialNumber!="?")
            {
                string value = iProfile.GetValueFrom(SNLists, SNListName);

                // A value containing "Regex" anywhere, in any case, is read as Regex{pattern}, and
                // the text between the braces is matched against the serial number. Example:
                // "Regex{^SN1}" matches "SN100" but not "AB1".
                if (value.IndexOf("Regex", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"Regex\s*\{(?<pattern>.+)\}\s*",
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    System.Text.RegularExpressions.Match ma = re.Match(value);
                    string pattern = ma.Groups["pattern"].Value;
                    return (System.Text.RegularExpressions.Regex.IsMatch(serialNumber, pattern)) ? 1 : 0;
                }
                // Otherwise the value is a comma-separated list. Each item is trimmed and compared
                // ignoring case; an empty value gives 0.
                string[] items = value.Split(new char[] { ',' });
                if (items.Length > 0 && !string.IsNullOrEmpty(value))
                {
                    foreach (string item in items)
                    {
                        if (serialNumber.Equals(item.Trim(),StringComparison.CurrentCultureIgnoreCase))
                        {
                            return 1;
                        }
                    }
                }
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Treats category as a case-insensitive regular expression tested against version. It
        /// returns -1 when either is empty, else 1 or 0. Example: category "^2\.1" with version
        /// "2.1.5" gives 1.
        /// </summary>
        public static int MatchCategory(string category, string version)
        {
            if (string.IsNullOrEmpty(category)||string.IsNullOrEmpty(version))
                return -1;
            return (System.Text.RegularExpressions.Regex.IsMatch(version, category,System.Text.RegularExpressions.RegexOptions.IgnoreCase)) ? 1 : 0;
        }


        /// <summary>
        /// Recursively collects the files under path whose names match a wildcard pattern,
        /// descending into every subfolder. Returns null when path does not exist.
        /// </summary>
        public static FileInfo[] SearchFiles(string searchPattern, string path)
        {
            List<FileInfo> result = new List<FileInfo>();

            DirectoryInfo parent = new DirectoryInfo(path);
            if (!parent.Exists) return null;

            FileSystemInfo[] infos = parent.GetFileSystemInfos();
            if (infos == null) return null;

            // Each * becomes \S* and the other characters are used as regex text; the match is
            // unanchored and ignores case. Example: "*.exe" becomes "\S*.exe", which matches
            // "App.EXE".
            string regexPattern = searchPattern.Replace("*", @"\S*");
            foreach (FileSystemInfo info in infos)
            {
                if (info is DirectoryInfo)
                {
                    FileInfo[] finfos = SearchFiles(searchPattern, info.FullName);
                    result.AddRange(finfos);
                }
                else if (info is FileInfo)
                {
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(info.Name, regexPattern,System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        result.Add((FileInfo)info);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Replaces the application files. It requires both the service app folder and the target
        /// folder, stops every running .exe found under applicationStartup, optionally wipes user
        /// data, then copies the service app folder into the target. When either folder is missing
        /// nothing happens, and the returned code stays at its default.
        /// </summary>
        public static UpdateResultInfo UpdateApplication(bool factoryRestore,string userdataPath,string applicationStartup, string targetApplicationStartup, string servicePath)
        {
            UpdateResultInfo resultInfo = new UpdateResultInfo();
            if (Directory.Exists(string.Format("{0}/{1}", servicePath, FilePathHelper.ServiceApp)) && Directory.Exists(targetApplicationStartup))
            {
                Log.WriteLine("Program", "Uppdate Application Start.");
                FileInfo[] fileInfos = SearchFiles("*.exe", applicationStartup);
                // null here means applicationStartup does not exist, so nothing is stopped.
                if (fileInfos != null)
                {
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        if (CEProcess.IsRunning(fileInfo.FullName))
                        {
                            Log.WriteLine("Program", "Killing " + fileInfo.FullName);
                            XmasCE.Diagnostics.CEProcess.Kill(fileInfo.FullName);
                            Log.WriteLine("Program", "Killed.");
                        }
                    }
                }
                // Runs only after the executables are stopped and before the copy; it returns at
                // once when factoryRestore is false.
                FactoryRestore(factoryRestore, userdataPath);
                Splash.Entity.ShowMessage(StrResources.GetString("AppUpdater_UpdatingApplicationMessage"));
                Log.WriteLine("Program", "Copy Files.");
                try
                {
                    DirectoryEx.Copy(string.Format("{0}/{1}",servicePath,FilePathHelper.ServiceApp), targetApplicationStartup);
                }
                catch (Exception ex)
                {
                    // A file not copied fails the update, so the backup slot is not made active.
                    Log.WriteLine("Program", "Copy Files Exception:" + ex.Message);
                    ErrorMessage error = new ErrorMessage();
                    error.ErrorCode = 100;
                    error.Message = ex.Message;
                    resultInfo.Message = error;
                    resultInfo.Code = UpdateResult.Fail;
                    return resultInfo;
                }
                // Success is set only after the whole copy returned without an exception.
                resultInfo.Code = UpdateResult.Success;
                Log.WriteLine("Program", "Uppdate Application Commpleted.");
            }
            return resultInfo;
        }
        
        /// <summary>
        /// Deletes everything directly in userdataPath except the folder "updatelog" and the files
        /// SOLVIZA.host and SOLVIZA.configuration.host. Names are compared case-insensitively. Any error
        /// ends the deletion part-way and is swallowed.
        /// </summary>
        private static void FactoryRestore(bool restore,string userdataPath)
        {
            if (!restore) return;
            try
            {
                Splash.Entity.ShowMessage(StrResources.GetString("Update_FactoryRestore"));
                string hostProfile = string.Format("{0}/{1}", userdataPath, FilePathHelper.AppHostProfile);
                string configProfile = string.Format("{0}/{1}", userdataPath, FilePathHelper.AppConfigProfile);
                // Only top-level entries are listed; a folder that is deleted goes with everything
                // inside it.
                string[] files = Directory.GetFileSystemEntries(userdataPath);
                foreach (string file in files)
                {
                    if (Directory.Exists(file))
                    {
                        DirectoryInfo info = new DirectoryInfo(file);
                        if (info.Name.ToLower() != "updatelog")
                            info.Delete(true);
                    }
                    else
                    {
                        FileInfo info = new FileInfo(file);
                        if (info.Name.ToLower() != "SOLVIZA.host".ToLower() && info.Name.ToLower() != "SOLVIZA.configuration.host".ToLower())
                            File.Delete(file);
                    }
                }
                Log.WriteLine("Program", "Factory Reset!");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Flashes CDP module A over COM5 or B over COM6 in a single attempt, unlike UpdateModule.
        /// Returns Success when no firmware file is given or found. The reset flag passed to the
        /// loader is true when the module's reset type is 0. Errors go to both the loader's Message
        /// and the result. Non-TallaVia exceptions get code 100.
        /// </summary>
        public static UpdateResultInfo UpdateCDPModule(bool isA, UpdateInfo updateInfo)
        {
            CDP_CSTLoader loader = CDP_CSTLoader.Entity;
            loader.setComName(isA ? "COM5" : "COM6");
            bool matchFirmware = updateInfo.Options.MatchFirmware;
            string fullFileNameFirmware = isA ? updateInfo.FullFileNameFirmwareCDPAMoule : updateInfo.FullFileNameFirmwareCDPBMoule;
            UpdateResultInfo apUpdateResult = new UpdateResultInfo();
            apUpdateResult.Code = UpdateResult.Success;
            try
            {
                if (!string.IsNullOrEmpty(fullFileNameFirmware) && File.Exists(fullFileNameFirmware))
                {
                    // The handler is attached only when a file will be flashed and is removed in
                    // finally.
                    CDP_CSTLoader.Entity.OnPMLoadingProgressChanged += new OnPMLoadingProgressChangedEventHandler(Entity_OnPMLoadingProgressChanged);
                    Splash.Entity.ShowMessage(StrResources.GetString("Update_CDP"));
                    // The flag depends only on the selected module's type. Example: isA true with
                    // CDPAModuleResetType 0 passes true, and isA true with type 1 passes false,
                    // whatever the B module's type.
                    if (loader.LoadFirmware(fullFileNameFirmware, (isA && updateInfo.CDPAModuleResetType == 0) || (!isA && updateInfo.CDPBModuleResetType == 0)))
                        apUpdateResult.Code = UpdateResult.Success;
                    else
                        apUpdateResult.Code = UpdateResult.Fail;
                }
            }
            catch (TallaViaException ex)
            {
                ErrorMessage error = new ErrorMessage();
                error.ErrorCode = ex.ExceptionCode;
                error.Message = ex.Message;
                CDP_CSTLoader.Entity.Message = error;
                apUpdateResult.Message = error;
                apUpdateResult.Code = UpdateResult.Fail;
            }
            catch (Exception ex)
            {
                ErrorMessage error = new ErrorMessage();
                error.ErrorCode = 100;
                error.Message = ex.Message;
                CDP_CSTLoader.Entity.Message = error;
                apUpdateResult.Message = error;
                apUpdateResult.Code = UpdateResult.Fail;
            }
            finally
            {
                CDP_CSTLoader.Entity.OnPMLoadingProgressChanged -= new OnPMLoadingProgressChangedEventHandler(Entity_OnPMLoadingProgressChanged);
            }
            return apUpdateResult;
        }

        /// <summary>
        /// Raised by the loader, so the splash text is updated through UIThreadSafe. The percent
        /// gets two decimals under the CDP message, for example 42.5 shows as 42.50%.
        /// </summary>
        private static void Entity_OnPMLoadingProgressChanged(float percent)
        {
            UIHelper.UIThreadSafe(Splash.Entity, new UIThreadDelegate(delegate
            {
                Splash.Entity.ShowMessage(string.Format("{1}\r\n\r\n{0:F2}%", percent, StrResources.GetString("Update_CDP")));
            }));
        }

        /// <summary>
        /// Tries up to RETRY_COUNT times. A failed or throwing attempt is retried, and the last
        /// failure's message is kept. If the file is missing, the loop ends and the code stays at
        /// its default. On success, the SOLVIZAHost TMS hardware fields are updated whatever the loader
        /// type.
        /// </summary>
        public static UpdateResultInfo UpdateModule(CstV2Loader loader, string fullFileNameFirmware, bool matchFirmware, int ResetType, string ShowMessage)
        {
            UpdateResultInfo apUpdateResult = new UpdateResultInfo();
            int retry = 0;

            // retry is tested before it is incremented, so attempts run while it is 0 through 4,
            // five in total.
            while (retry++ < RETRY_COUNT)
            {
                try
                {
                    if (!string.IsNullOrEmpty(fullFileNameFirmware) && File.Exists(fullFileNameFirmware))
                    {
                        // Attached anew on each attempt and removed in finally, so each attempt
                        // has a single subscription.
                        loader.OnLoadingProgressChanged += Entity_OnLoadingProgressChanged;
                        Splash.Entity.ShowMessage(ShowMessage);
                        // ResetType 0 passes true as the loader's second argument; any other value
                        // passes false.
                        if (loader.UpgradeFirmware(fullFileNameFirmware, ResetType==0))
                        {
                            apUpdateResult.Code = UpdateResult.Success;
                            SOLVIZAHost.TmsHardwareVersionIsError = false;
                            SOLVIZAHost.TmsHarewareVersion = ServiceVersionInfo.LocalTMSModuleHWVersion;
                            break;
                        }
                        else
                            apUpdateResult.Code = UpdateResult.Fail;
                    }
                    else break;
                }
                catch (TallaViaException ex)
                {
                    apUpdateResult.Code = UpdateResult.Fail;
                    ErrorMessage error = new ErrorMessage();
                    error.ErrorCode = ex.ExceptionCode;
                    error.Message = ex.Message;
                    apUpdateResult.Message = error;
                }
                catch (Exception ex)
                {
                    apUpdateResult.Code = UpdateResult.Fail;
                    ErrorMessage error = new ErrorMessage();
                    error.ErrorCode = 100;
                    error.Message = ex.Message;
                    apUpdateResult.Message = error;
                }
                finally
                {
                    loader.OnLoadingProgressChanged -= Entity_OnLoadingProgressChanged;
                }
            }
            return apUpdateResult;
        }

        /// <summary>
        /// Picks the module text by the loader's runtime type, with empty text for any other type.
        /// The percent is shown as a whole number, for example 42.4 as 42%.
        /// </summary>
        private static void Entity_OnLoadingProgressChanged(CstV2Loader loader, float percent)
        {
            UIHelper.UIThreadSafe(Splash.Entity, new UIThreadDelegate(delegate
            {
                string message = string.Empty;
                if (loader is ES_CSTLoader)
                {
                    message = StrResources.GetString("Update_ES");
                }
                else if (loader is EM_CSTLoader)
                {
                    message = StrResources.GetString("Update_EM");
                }
                else if (loader is TMS_CSTLoader)
                {
                    message = StrResources.GetString("Update_TMS");
                }
                else if (loader is ACM_CSTLoader)
                {
                    message = StrResources.GetString("Update_ACM");
                }
                else if (loader is ExtCC_CSTLoader)
                {
                    message = StrResources.GetString("Update_ExtCC");
                }
                else if (loader is ExtCO_CSTLoader)
                {
                    message = StrResources.GetString("Update_ExtCO");
                }
                Splash.Entity.ShowMessage(string.Format("{1}\r\n\r\n{0:F0}%", percent, message));
            }));
        }
    }

    /// <summary>
    /// Static P/Invoke wrappers over the native boot library at a fixed flash-disk path. Each
    /// public wrapper first calls LoadBootData on FilePathHelper.Boot_Data, then reads or changes
    /// the slot table.
    /// </summary>
    public static class BootDll
    {
        private const string boot_dll = "FlashDisk/SOLVIZA/boot.dll";
        [DllImport(boot_dll, EntryPoint = "LoadBootData")]
        static extern int _LoadBootData(string bootFile);

        [DllImport(boot_dll, EntryPoint = "GetNumberSlots")]
        static extern uint _GetNumberSlots();

        [DllImport(boot_dll, EntryPoint = "GetCurrentSlot")]
        static extern uint _GetCurrentSlot();

        [DllImport(boot_dll, EntryPoint = "GetBackupSlot")]
        static extern uint _GetBackupSlot();

        [DllImport(boot_dll, EntryPoint = "MarkBootSuccessful")]
        static extern int _MarkBootSuccessful();

        [DllImport(boot_dll, EntryPoint = "SetActiveBootSlot")]
        static extern int _SetActiveBootSlot(uint slot);

        [DllImport(boot_dll, EntryPoint = "SetSlotAsUnbootable")]
        static extern int _SetSlotAsUnbootable(uint slot);

        [DllImport(boot_dll, EntryPoint = "IsSlotBootable")]
        static extern int _IsSlotBootable(uint slot);

        [DllImport(boot_dll, EntryPoint = "GetSlotName")]
        static extern int _GetSlotName(uint slot,
           StringBuilder slotName, int slotNameLength);

        [DllImport(boot_dll, EntryPoint = "IsSlotMarkedSuccessful")]
        static extern int _IsSlotMarkedSuccessful(uint slot);

        [DllImport(boot_dll, EntryPoint = "GetValidSlotNumber")]
        static extern int _GetValidSlotNumber();

        [DllImport(boot_dll, EntryPoint = "GetHighestPrioritySlotFromValid")]
        static extern uint _GetHighestPrioritySlotFromValid();

        [DllImport(boot_dll, EntryPoint = "GetStartupFileName")]
        static extern int _GetStartupFileName(StringBuilder startUpFileName, int size);

        [DllImport(boot_dll, EntryPoint = "GetStartupTimeMilliseconds")]
        static extern uint _GetStartupTimeMilliseconds();

        [DllImport(boot_dll, EntryPoint = "GetStartupPath")]
        static extern int _GetStartupPath(StringBuilder startUpFileName, int size);


        public static string GetSlotName(uint index)
        {
            int res = _LoadBootData(FilePathHelper.Boot_Data);
            // The name buffer holds 16 characters.
            int size = 16;
            StringBuilder slotName = new StringBuilder(size);
            int rs = _GetSlotName(index, slotName, size);
            return slotName.ToString();
        }

        public static uint GetCurrentSlotIndex()
        {
            int res = _LoadBootData(FilePathHelper.Boot_Data);
            return _GetCurrentSlot();
        }

        public static uint GetBackupSlotIndex()
        {
            int res = _LoadBootData(FilePathHelper.Boot_Data);
            return _GetBackupSlot();
        }

        /// <summary>
        /// Returns true only when the native call returns 0.
        /// </summary>
        public static bool SetCurrentSlot(uint index)
        {
            int res = _LoadBootData(FilePathHelper.Boot_Data);
            return _SetActiveBootSlot(index) == 0;
        }
    }
}
