/*
 * Carries out the file operations listed in UpdateOptions.FileOptions, in list order. The
 * operations are copying or deleting a directory or file, plus copy variants whose source is
 * relative to the update service path. The device serial number is read from the host profile
 * under userdataPath, and each option is checked against its SN list before it runs. Each helper
 * checks that its source exists before acting. The helpers catch and log their own exceptions, so
 * one failing entry does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace App.Updater
{
    /// <summary>
    /// 指定文件更新处理帮助器
    /// </summary>
    public class FileOptionHelper
    {
        /// <summary>
        /// 根据指示文件更新Ｕpdate日志信息
        /// </summary>
        /// <param name="userdataPath">当前系统主目录的绝对路径</param>
        /// <param name="updateOptions">升级选项设置</param>
        /// <param name="servicePath">升级服务所在绝对物理路径</param>
        public static void UpdateFileOptions(string userdataPath, UpdateOptions updateOptions, string servicePath)
        {
            List<FileOption> FileOptions = updateOptions.FileOptions;
            // Returns before logging, showing a message or reading the profile when there is
            // nothing to do.
            if (FileOptions == null || FileOptions.Count == 0) return;
            Log.WriteLine("Program", "Copy Directory Start.");
            Splash.Entity.ShowMessage(StrResources.GetString("Update_CopyFiles"));
            XmasCE.IO.Profile.iProfile profile = new XmasCE.IO.Profile.iProfile(string.Format(@"{0}/{1}", userdataPath, FilePathHelper.AppHostProfile));
            // "?" is used when the profile has no SerialNumber entry; the value is trimmed before
            // matching.
            string strSerialNumber = profile.GetValue("General", "SerialNumber", "?").Trim();
            foreach (FileOption option in FileOptions)
            {
                if (string.IsNullOrEmpty(option.Path))
                {
                    continue;
                }

                // An entry is skipped only when MatchSerialNumber returns 0; any other result lets
                // it run.
                if (UpdateEntity.MatchSerialNumber(updateOptions.SNLists, option.SNListName, strSerialNumber) == 0)
                {
                    continue;
                }                
                string[] paths;
                // A mode not handled by any case does nothing.
                switch (option.Mode)
                {
                    case FileOptionMode.CopyDirectory:
                        // Path holds a source and a target separated by ';' or ','. "A;B" gives
                        // source A and target B, and "A,B;C" also uses A and B and ignores C. With
                        // fewer than two parts, nothing happens.
                        paths = option.Path.Split(';', ',');
                        if (paths.Length > 1) CopyDirectory(paths[0], paths[1]);
                        break;
                    case FileOptionMode.CopyFile:
                        paths = option.Path.Split(new char[]{';', ','});
                        if (paths.Length > 1) CopyFile(paths[0], paths[1]);
                        break;
                    case FileOptionMode.DeleteDirectory:
                        DeleteDirectory(option.Path);
                        break;
                    case FileOptionMode.DeleteFile:
                        DeleteFile(option.Path);
                        break;
                    case FileOptionMode.CopyFileRelativePath:
                        paths = option.Path.Split(new char[] { ';', ',' });
                        // The source is servicePath joined to paths[0] by plain concatenation,
                        // with no separator added. With servicePath "/svc/" and
                        // "fw/a.bin;/dst/a.bin", the code copies "/svc/fw/a.bin" to "/dst/a.bin".
                        // The target is used as given.
                        if (paths.Length > 1) CopyFile(string.Format("{0}{1}", servicePath, paths[0]), paths[1]);
                        break;
                    case FileOptionMode.CopyDirectoryRelativePath:
                        paths = option.Path.Split(new char[] { ';', ',' });
                        if (paths.Length > 1) CopyDirectory(string.Format("{0}{1}", servicePath, paths[0]), paths[1]);
                        break;
                }
            }
        }

        /// <summary>
        /// 源目录和目标目录
        /// </summary>
        /// <param name="soureDir">源目录绝对路径</param>
        /// <param name="targetDir">目标目录绝对路径</param>
        private static void CopyDirectory(string soureDir, string targetDir)
        {
            // A missing source directory is skipped without any log entry.
            if (Directory.Exists(soureDir))
            {
                Log.WriteLine("Program", "Copy Directory: from" + soureDir + " to " + targetDir);
                try
                {
                    // DirectoryEx.Copy rethrows on the first failed file; that exception is caught
                    // here, and the files copied before it remain.
                    DirectoryEx.Copy(soureDir, targetDir);
                }
                catch (Exception ex)
                {
                    Log.WriteLine("Program", "Copy Directory Exception:" + ex.Message);
                    // Returning here skips the completion message, so the log shows which
                    // directory copies failed.
                    return;
                }
                Log.WriteLine("Program", "Copy Directory  Commpleted.");
            }
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="soureFileName">源文件绝对路径</param>
        /// <param name="targetFileName">目标文件绝对路径</param>
        private static void CopyFile(string soureFileName, string targetFileName)
        {
            // A missing source file is skipped silently.
            if (File.Exists(soureFileName))
            {
                Log.WriteLine("Program", "Copy File: from " + soureFileName + " to " + targetFileName);
                try
                {
                    FileInfo targetfile = new FileInfo(targetFileName);
                    // File.Copy does not create folders, so the target's parent directory is
                    // created first.
                    if (!Directory.Exists(targetfile.DirectoryName))
                    {
                        Directory.CreateDirectory(targetfile.DirectoryName);
                    }

                    FileInfo soureFile = new FileInfo(soureFileName);
                    // Clears the read-only flag because overwriting a read-only file with
                    // File.Copy throws.
                    if (targetfile.Exists && (targetfile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        targetfile.Attributes &= ~FileAttributes.ReadOnly;
                    }
                    File.Copy(soureFileName, targetFileName, true);
                }
                catch (Exception ex)
                {
                    Log.WriteLine("Program", "Copy File Exception:" + ex.Message);
                }
                // This line is also reached after a caught exception, so it follows both
                // successful and failed copies.
                Log.WriteLine("Program", "Copy File.");
            }
        }

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="soureDir">目录绝对路径</param>
        private static void DeleteDirectory(string soureDir)
        {
            try
            {
                if (Directory.Exists(soureDir))
                {
                    Log.WriteLine("Program", "Copy Directory:" + soureDir);
                    // Recursive delete removes the directory together with all its files and
                    // subfolders.
                    Directory.Delete(soureDir, true);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLine("Program", "Delete Directory Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="soureFileName">文件绝对路径</param>
        private static void DeleteFile(string soureFileName)
        {
            try
            {
                // Deleting a file that does not exist is a no-op.
                if (File.Exists(soureFileName))
                {
                    Log.WriteLine("Program", "Copy File:" + soureFileName);
                    File.Delete(soureFileName);
                }
            }
            catch (Exception ex)
            {
                Log.WriteLine("Program", "Delete File Exception:" + ex.Message);
            }
        }
    }
}
