/*
 * Copies bundled recovery and autorun programs from a Bootloader folder beside the running program
 * to flash and SD card locations, and provides a recursive directory copy. Check copies each group
 * of files only when that group's marker file is missing. It then compares the product versions of
 * the installed autorun and SD card recovery executables with the bundled ones, killing a running
 * copy before replacing it with a newer one. All failures are swallowed, so the caller never
 * learns whether anything was copied.
 */
using System;
using System.IO;
using XmasCE.OS;
using XmasCE.Diagnostics;

namespace SOLVIZA.BackUp
{
    public class BootloaderManager
    {
        /// <summary>
        /// default program path
        /// </summary>
        private static string ProgramPath = "FlashDisk/SOLVIZA/";
        /// <summary>
        /// the path of check program file
        /// </summary>
        private static string BootloaderPath = "FlashDisk/SOLVIZA/boot_serialport_recovery.exe";
        /// <summary>
        /// the path of the Bootloader program which will autorun after updating
        /// </summary>
        private static string AutorunPath = "SD Card/AutoRun/RecoverMonitor.exe";
        /// <summary>
        /// the path of the Bootloader program running in the SD card
        /// </summary>
        private static string SDCardBootloaderPath = "SD Card/BackUp/Recovery/boot_serialport_recovery.exe";
        /// <summary>
        /// the list of check program file
        /// </summary>
        private static string[] BootloaderList = { "boot_serialport_recovery.exe", "Bootloader.exe", "Bootloader.exe" };
        /// <summary>
        /// the list of Autorun program file
        /// </summary>
        private static string[] AutoRunList = { "AutoRun/RecoverMonitor.exe", "AutoRun/RecoveryMonitor.Config" };
        /// <summary>
        /// the list of SDCard program file
        /// </summary>
        private static string[] SDCardBootloaderList = { "BackUp/Recovery/boot_serialport_recovery.exe", "BackUp/Recovery/Recovery.config" };

        public static void Check()
        {
            try
            {
                // Source folder of the bundled files; when it does not exist, Check does nothing
                // at all.
                string Local = XmasCE.OS.Utility.StartupPath + "/Bootloader/";
                if (Directory.Exists(Local))
                {
                    if (!File.Exists(BootloaderPath))
                    {
                        foreach (string bootloader in BootloaderList)
                        {
                            // Overwrites any file with the same name; a failed copy throws to the
                            // outer catch and skips every later step, including the version
                            // checks.
                            File.Copy(Local + bootloader, ProgramPath + bootloader, true);
                        }
                    }
                    if (!File.Exists(AutorunPath))
                    {
                        foreach (string autorun in AutoRunList)
                        {
                            try
                            {
                                // The SD card subfolder (for example SD Card/AutoRun) is created
                                // first because File.Copy does not create missing directories; a
                                // failure here is ignored and left for the copy to report.
                                System.IO.FileInfo aFile = new System.IO.FileInfo("SD Card/" + autorun);
                                if (!aFile.Directory.Exists)
                                {
                                    aFile.Directory.Create();
                                }
                            }
                            catch { }
                            File.Copy(Local + autorun, "SD Card/" + autorun, true);
                        }
                    }
                    if (!File.Exists(SDCardBootloaderPath))
                    {
                        foreach (string recoveryProgram in SDCardBootloaderList)
                        {
                            try
                            {
                                System.IO.FileInfo aFile = new System.IO.FileInfo("SD Card/" + recoveryProgram);
                                if (!aFile.Directory.Exists)
                                {
                                    aFile.Directory.Create();
                                }
                            }
                            catch { }
                            File.Copy(Local + recoveryProgram, "SD Card/" + recoveryProgram, true);
                        }
                    }
                    try
                    {
                        Version AutorunVersion = Native.GetProductVersionCe(AutorunPath);
                        Version AutorunNewVersion = Native.GetProductVersionCe(Local + AutoRunList[0]);
                        // A newer bundled RecoverMonitor replaces only the executable, not its
                        // config file, and any running instance is killed first because a running
                        // executable's file cannot be overwritten.
                        if (AutorunNewVersion > AutorunVersion)
                        {
                            //temporarily make way for the subcontract of monitoring 
                            IntPtr handle = new IntPtr();
                            if (CEProcess.IsRunning(AutorunPath, out handle))
                            {
                                CEProcess.Kill(handle);
                            }
                            File.Copy(Local + AutoRunList[0], "SD Card/" + AutoRunList[0], true);
                        }
                        Version SDCardVersion = Native.GetProductVersionCe(SDCardBootloaderPath);
                        Version SDCardNewVersion = Native.GetProductVersionCe(Local + SDCardBootloaderList[0]);
                        // Same update for the SD card recovery program; both comparisons share one
                        // try, so an exception in the first skips this one too.
                        if (SDCardNewVersion > SDCardVersion)
                        {
                            IntPtr handle = new IntPtr();
                            if (CEProcess.IsRunning(SDCardBootloaderPath, out handle))
                            {
                                CEProcess.Kill(handle);
                            }

                            File.Copy(Local + SDCardBootloaderList[0], "SD Card/" + SDCardBootloaderList[0], true);
                        }
                    }
                    catch (System.Exception) { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Recursively copies the contents of sourcePath into destPath, overwriting files; destPath
        /// itself is not created here. Each entry has its own try, so a failing file or folder is
        /// skipped without stopping the rest.
        /// </summary>
        public static void CopyDirectory(string sourcePath, string destPath)
        {
            DirectoryInfo source = new DirectoryInfo(sourcePath);
            FileSystemInfo[] files = source.GetFileSystemInfos();
            foreach (FileSystemInfo file in files)
            {
                try
                {
                    if (file is DirectoryInfo)
                    {
                        // The matching subfolder is created before recursing so the nested
                        // File.Copy calls have a target directory.
                        if (!Directory.Exists(destPath + "\\" + file.Name))
                        {
                            Directory.CreateDirectory(destPath + "\\" + file.Name);
                        }
                        CopyDirectory(file.FullName, destPath + "\\" + file.Name);
                    }
                    else
                    {
                        File.Copy(file.FullName, destPath + "\\" + file.Name, true);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
