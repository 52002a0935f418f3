/*
 * Holds fixed relative paths and names, using forward slashes, for the boot files, the main
 * executable, the window text, the update log, and the startup, logo and profile folders.
 */
namespace App.Updater
{
    public class FilePathHelper
    {
        public static readonly string FlashDisk = "FlashDisk";
        public static readonly string Boot_Dll = "FlashDisk/SOLVIZA/boot.dll";
        public static readonly string Boot_Data = "FlashDisk/SOLVIZA/boot.data";
        public static readonly string AppMainFormText = "SOLVIZA";
        public static readonly string AppExe = "SOLVIZA.exe";
        public static readonly string UpdateLog = "UpdateLog";
        /// <summary>
        /// The value is composed from UpdateLog as UpdateLog/UpdateLog.ini. Static initializers run
        /// in textual order, so UpdateLog must stay declared above this line or it would be null
        /// here.
        /// </summary>
        public static readonly string UpdateLogIni = string.Format("{0}/UpdateLog.ini", UpdateLog);
        public static readonly string StartupPath = "FlashDisk/StartUp";
        public static readonly string LogoPath = "Logo";
        public static readonly string AppHostProfile = "Profiles/SOLVIZA.Host";
        public static readonly string AppConfigProfile = "Profiles/SOLVIZA.Configuration.Host";
        public static readonly string ServiceApp = "Application";
    }
}
