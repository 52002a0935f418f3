/*
 * Handles SCPI commands for several jobs: querying the external modules (software version,
 * hardware version, diagnosis code and error code), receiving and installing update packages, and
 * managing folders and the tasks inside them. Each handler reads its arguments from
 * commandInfo.ParamInfo and writes its reply text through ScpiListener.Entity.WriteToOutBuffer. On
 * failure it queues an error with AddMessageToErrorQueue and returns false. The update handlers
 * share the update folder FilePath.AppUpdateZipPath, and GetUpdatePackagePath keeps
 * client-supplied file names inside that folder. A package is built up by repeated
 * DownloadUpdateZip chunk commands, its size can be checked with GetUpdateInfo, and GotoUpdate
 * then hands the first package found there to the updater. The folder and task queries page
 * through the document tables and reply with a protobuf list encoded as Base64, followed by a
 * CRC-16 check code.
 */
using System;
using XmasCE.CRC;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ProtoBuf;

using XmasCE.OS;
using XmasCE.Formulae;
using XmasCE.Protocols;
using XmasCE.Protocols.SCPI;
using XmasCE.IO.Log;
using XmasCE.IO.Zip;
using XmasCE.IO.Profile;
using SOLVIZA.UI.Setup.Service.Update;

using SOLVIZA.UI;
using SOLVIZA.Core;
using SOLVIZA.Core.Platform;
using SOLVIZA.Documenting.DataInterface;

namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        #region Update

        /// <summary>
        /// 获取扩展模块软件版本
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool GetSWVersion(CommandInfo commandInfo)
        {
            // The first parameter selects the module. A value matching none of the four cases
            // falls to default, which writes an empty version and still returns true.
            string extModuleType = commandInfo.ParamInfo[0].Value;
            string version = string.Empty;
            switch (extModuleType)
            {
                case "Ext_CC_A":
                    // An offline module queues a "not connected" error and returns false without
                    // replying. Both A modules share the moduleA error and both B modules share
                    // the moduleB error.
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCA.IsOnline)
                        return false;
                    // The reply is the module's software version text as the module object holds
                    // it.
                    version = Module.Pressure.ExternalModules.Entity.ExtCCA.SWVersion.Text;
                    break;
                case "Ext_CC_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    version = Module.Pressure.ExternalModules.Entity.ExtCCB.SWVersion.Text;
                    break;
                case "Ext_CO_A":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    version = Module.Pressure.ExternalModules.Entity.ExtCOA.SWVersion.Text;
                    break;
                case "Ext_CO_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    version = Module.Pressure.ExternalModules.Entity.ExtCOB.SWVersion.Text;
                    break;
                default:
                    break;
            }
            // Only reached for an online module or an unknown name, so the reply is either the
            // version text or an empty string.
            ScpiListener.Entity.WriteToOutBuffer(version);
            return true;
        }

        /// <summary>
        /// 获取扩展模块诊断代码
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool GetCheckCode(CommandInfo commandInfo)
        {
            // The reply starts as "0", so an unrecognised module name replies "0" with success
            // rather than an error.
            string extModuleType = commandInfo.ParamInfo[0].Value;
            string code = "0";
            switch (extModuleType)
            {
                case "Ext_CC_A":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    // Diagnosis mode is switched on, the code is read after a 500 ms pause on this
                    // thread, and the mode is switched off again. The caller is blocked for at
                    // least that pause.
                    Module.Pressure.ExternalModules.Entity.ExtCCA.CClampCommands.EnableDiagnosisMode(true);
                    Thread.Sleep(500);
                    code = Module.Pressure.ExternalModules.Entity.ExtCCA.GetDiagnosisCode();
                    Module.Pressure.ExternalModules.Entity.ExtCCA.CClampCommands.EnableDiagnosisMode(false);
                    break;
                case "Ext_CC_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    Module.Pressure.ExternalModules.Entity.ExtCCB.CClampCommands.EnableDiagnosisMode(true);
                    Thread.Sleep(500);
                    code = Module.Pressure.ExternalModules.Entity.ExtCCB.GetDiagnosisCode();
                    Module.Pressure.ExternalModules.Entity.ExtCCB.CClampCommands.EnableDiagnosisMode(false);
                    break;
                case "Ext_CO_A":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    // The CO modules reach EnableDiagnosisMode through Commands, while the CC
                    // modules use CClampCommands. The on/wait/read/off order is the same for all
                    // four.
                    Module.Pressure.ExternalModules.Entity.ExtCOA.Commands.EnableDiagnosisMode(true);
                    Thread.Sleep(500);
                    code = Module.Pressure.ExternalModules.Entity.ExtCOA.GetDiagnosisCode();
                    Module.Pressure.ExternalModules.Entity.ExtCOA.Commands.EnableDiagnosisMode(false);
                    break;
                case "Ext_CO_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    Module.Pressure.ExternalModules.Entity.ExtCOB.Commands.EnableDiagnosisMode(true);
                    Thread.Sleep(500);
                    code = Module.Pressure.ExternalModules.Entity.ExtCOB.GetDiagnosisCode();
                    Module.Pressure.ExternalModules.Entity.ExtCOB.Commands.EnableDiagnosisMode(false);
                    break;
                default:
                    break;
            }
            // Written after the mode has been switched back off, so the reply never precedes the
            // module leaving diagnosis mode.
            ScpiListener.Entity.WriteToOutBuffer(code);
            return true;
        }

        /// <summary>
        /// 获取扩展模块故障代码
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool GetErrorCode(CommandInfo commandInfo)
        {
            // Same selection and offline handling as the version queries. An unknown module name
            // again replies with the "0" default.
            string extModuleType = commandInfo.ParamInfo[0].Value;
            string errCode = "0";
            switch (extModuleType)
            {
                case "Ext_CC_A":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    // The module's own exception code is read directly; unlike the diagnosis code,
                    // no mode switch or wait is needed.
                    errCode = Module.Pressure.ExternalModules.Entity.ExtCCA.GetExceptionCode();
                    break;
                case "Ext_CC_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    errCode = Module.Pressure.ExternalModules.Entity.ExtCCB.GetExceptionCode();
                    break;
                case "Ext_CO_A":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    errCode = Module.Pressure.ExternalModules.Entity.ExtCOA.GetExceptionCode();
                    break;
                case "Ext_CO_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    errCode = Module.Pressure.ExternalModules.Entity.ExtCOB.GetExceptionCode();
                    break;
                default:
                    break;
            }
            ScpiListener.Entity.WriteToOutBuffer(errCode);
            return true;
        }

        /// <summary>
        /// 获取扩展模块硬件版本
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool GetHWVersion(CommandInfo commandInfo)
        {
            // No default branch is present, but the effect matches GetSWVersion: an unknown name
            // replies with an empty string and returns true.
            string extModuleType = commandInfo.ParamInfo[0].Value;
            string version = string.Empty;

            switch (extModuleType)
            {
                case "Ext_CC_A":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    version = Module.Pressure.ExternalModules.Entity.ExtCCA.HWVersion.Text;
                    break;
                case "Ext_CC_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    version = Module.Pressure.ExternalModules.Entity.ExtCCB.HWVersion.Text;
                    break;
                case "Ext_CO_A":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleA_is_not_connected, commandInfo);
                        return false;
                    }
                    version = Module.Pressure.ExternalModules.Entity.ExtCOA.HWVersion.Text;
                    break;
                case "Ext_CO_B":
                    if (!Module.Pressure.ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        AddMessageToErrorQueue(CustomError.External_moduleB_is_not_connected, commandInfo);
                        return false;
                    }
                    version = Module.Pressure.ExternalModules.Entity.ExtCOB.HWVersion.Text;
                    break;
            }
            ScpiListener.Entity.WriteToOutBuffer(version);
            return true;
        }

        /// <summary>
        /// 获取升级包信息：升级包长度
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool GetUpdateInfo(CommandInfo commandInfo)
        {
            // The reply is the size in bytes of a package in the update folder, or 0 when none is
            // found.
            string fileName = string.Empty;
            if (string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value))
            {
                // An empty first parameter means the default package name is used.
                fileName = UpdagePackage_Default_FileName;
            }
            else
            {
                // The first and last characters (the surrounding quotes) are dropped. For example,
                // "pkg.zip" with its quotes becomes pkg.zip.
                fileName = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            }
            long fileSize = 0;
            StringBuilder strBuilder = new StringBuilder();
            // A name that resolves outside the update folder gives null, so the named-file branch
            // is skipped and the folder search below is used instead.
            string filePath = GetUpdatePackagePath(fileName);
            FileInfo localUpdatePackage;
            if (filePath != null && System.IO.File.Exists(filePath))
            {
                localUpdatePackage = new FileInfo(filePath);
                fileSize = localUpdatePackage.Length;
            }
            else
            {
                // Fallback: the first file in the update folder that matches the package search
                // pattern gives the size. When the folder is absent or has no match, fileSize
                // stays 0.
                if (System.IO.Directory.Exists(FilePath.AppUpdateZipPath))
                {
                    string[] result = System.IO.Directory.GetFiles(FilePath.AppUpdateZipPath, UpdatePackage_SearchPattern);

                    if (result.Length > 0)
                    {
                        localUpdatePackage = new FileInfo(result[0]);
                        fileSize = localUpdatePackage.Length;
                    }
                }
            }
            // The size is sent as plain decimal text, for example "1048576".
            strBuilder.Append(fileSize);
            ScpiListener.Entity.WriteToOutBuffer(strBuilder.ToString());
            return true;
        }

        /// <summary>
        /// 下载升级包
        /// </summary>
        /// <param name="command">发送的命令</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool DownloadUpdateZip(string command)
        {
            // This handler receives the raw command line rather than parsed parameters. It builds
            // its own CommandInfo so that errors can still be queued against the command header.
            CommandInfo commandInfo = new CommandInfo();

            // The header is the text before the first space, and everything after it is the
            // comma-separated parameter list. Base64 text contains no commas, so the chunk
            // survives the split intact.
            int headerPartEnd = command.IndexOf(' ');

            commandInfo.ErrorMessage = CommandError.NoError;
            commandInfo.HeaderPart = command.Substring(0, headerPartEnd);
            string paramValues = command.Substring(headerPartEnd + 1, command.Length - headerPartEnd - 1);
            string[] chunkGroup = paramValues.Split(',');

            // A missing SD card directory ends the command with FileWriteError before anything is
            // parsed or written.
            if (!System.IO.Directory.Exists(FilePath.SDCard))
            {
                AddMessageToErrorQueue(ExecutionError.FileWriteError, commandInfo);
                return false;
            }

            if (!System.IO.Directory.Exists(FilePath.AppUpdateZipPath))
            {
                System.IO.Directory.CreateDirectory(FilePath.AppUpdateZipPath);
            }

            FileStream fs = null;
            try
            {
                #region 分块发送
                // With two fields the layout is chunk,check and the data goes to the default
                // package name. With three fields it is name,chunk,check.
                int index = 0; string fileName = UpdagePackage_Default_FileName;

                if (chunkGroup.Length == 3)
                {
                    index = 1; fileName = chunkGroup[0];
                }

                // Offset only matters when isAppend is set; otherwise the long.MaxValue start
                // value is never used.
                bool isAppend = false; long offset = long.MaxValue;
                // Four fields, name,chunk,check,offset, switch to positioned writing. The chunk
                // goes at that byte offset instead of at the end of the file.
                if (chunkGroup.Length == 4)
                {
                    index = 1; fileName = chunkGroup[0];
                    isAppend = true;
                    offset = long.Parse(chunkGroup[3]);
                }

                // Malformed Base64 or a non-numeric check code or offset throws here, which the
                // catch below turns into Execution_Error.
                byte[] chunkBuffer = Convert.FromBase64String(chunkGroup[index]);

                ushort chunkCheckCode = ushort.Parse(chunkGroup[index + 1]);

                // The CRC-16 of the decoded bytes must equal the sender's check code. On a
                // mismatch Data_CRC_Error is queued and nothing is written, so the sender can
                // resend that chunk.
                ushort calcChunkCheckCode = (ushort)new XmasCE.CRC.CRCEntity(XmasCE.CRC.CRCCoding.Method_CRC_16).Sum(chunkBuffer);
                if (chunkCheckCode != calcChunkCheckCode)
                {
                    AddMessageToErrorQueue(CustomError.Data_CRC_Error, commandInfo);
                    return false;
                }
                // The file name is resolved inside the update folder. A name such as ../x that
                // escapes it gives null and Execution_Error.
                string filePath = GetUpdatePackagePath(fileName);
                if (filePath == null)
                {
                    AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                    return false;
                }
                // A new file is created for the first chunk. An existing file is reopened without
                // truncation, so earlier chunks are kept.
                if (!System.IO.File.Exists(filePath))
                {
                    fs = new FileStream(filePath, FileMode.Create);
                }
                else
                {
                    fs = new FileStream(filePath, FileMode.OpenOrCreate);

                    // Without an offset the chunk is appended at the end. Sending the same chunk
                    // twice without an offset therefore stores it twice.
                    if (!isAppend)
                        fs.Seek(0, SeekOrigin.End);
                }

                // Seeking to an offset past the current length makes the write extend the file
                // from that position.
                if (isAppend) fs.Seek(offset, SeekOrigin.Begin);
                fs.Write(chunkBuffer, 0, chunkBuffer.Length);


                #endregion

                return true;
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            finally
            {

                // The stream is closed on every path, including CRC and path failures after it was
                // opened, so the file is not left locked for the next chunk.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

        }

        /// <summary>
        /// 获取升级包目录下指定文件的完整路径，路径不在升级包目录内时返回 null
        /// </summary>
        private static string GetUpdatePackagePath(string fileName)
        {
            // The result is a full path under the update folder, or null when the name escapes it
            // or cannot be resolved.
            try
            {
                // Both paths are made absolute so that segments such as .. are resolved before the
                // comparison.
                string basePath = Path.GetFullPath(FilePath.AppUpdateZipPath);
                string fullPath = Path.GetFullPath(Path.Combine(FilePath.AppUpdateZipPath, fileName));
                // A trailing separator is required on the prefix, so a sibling folder whose name
                // merely starts with the update folder's name does not pass.
                string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
                // The prefix is compared ignoring case. An empty name resolves to the folder
                // itself, which lacks the trailing separator and so also returns null.
                if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return null;
                return fullPath;
            }
            catch
            {
                // Invalid path characters or other resolution errors give null instead of an
                // exception, and callers treat that as a refusal.
                return null;
            }
        }

        /// <summary>
        /// 删除已下载的升级包
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool DeleteHistoryUpdateFile(CommandInfo commandInfo)
        {
            // Unlike most handlers here, this one always replies: "1" once the folder is emptied,
            // "0" on any failure.
            try
            {
                if (!System.IO.Directory.Exists(FilePath.SDCard))
                {
                    AddMessageToErrorQueue(CustomError.SDMemory_is_not_found, commandInfo);
                    ScpiListener.Entity.WriteToOutBuffer("0");
                    return false;
                }

                // The folder is created when absent, so a later chunk upload finds it and an empty
                // folder still counts as success.
                if (!System.IO.Directory.Exists(FilePath.AppUpdateZipPath))
                {
                    System.IO.Directory.CreateDirectory(FilePath.AppUpdateZipPath);
                }
                DirectoryInfo di = new DirectoryInfo(FilePath.AppUpdateZipPath);
                FileSystemInfo[] infos = di.GetFileSystemInfos();
                if (infos.Length > 0)
                {
                    // Files and subfolders alike are removed, subfolders recursively. An exception
                    // part way through leaves the remaining entries in place and replies "0".
                    foreach (FileSystemInfo info in infos)
                    {
                        if (info is DirectoryInfo)
                        {
                            DirectoryInfo subdir = new DirectoryInfo(info.FullName);
                            subdir.Delete(true);
                        }
                        else
                        {
                            System.IO.File.Delete(info.FullName);
                        }
                    }
                }
                ScpiListener.Entity.WriteToOutBuffer("1");
                return true;
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.FileWriteError, commandInfo);
                ScpiListener.Entity.WriteToOutBuffer("0");
                return false;
            }
        }

        /// <summary>
        /// 进入升级
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool GotoUpdate(CommandInfo commandInfo)
        {
            try
            {
                // The package uploaded to the update folder is handed to the updater; its extension
                // is matched in any case, as the device's file system does (the default name is
                // SOLVIZA.HFCupdate).
                string[] packages = Array.FindAll(Directory.GetFiles(FilePath.AppUpdateZipPath), p => p.EndsWith(UpdateHelper.AppExtension, StringComparison.OrdinalIgnoreCase));
                // With confirmation and result display both on, the first matching package is
                // passed to Update. When none matches, null is passed and Update reports
                // FileWriteError. A missing update folder makes GetFiles throw, which is caught
                // below.
                return Update(packages.Length > 0 ? packages[0] : null, true, true, commandInfo);
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.FileWriteError, commandInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 进入升级
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        private static bool GotoUpdateByPath(CommandInfo commandInfo)
        {
            // The path is taken from the first parameter with its surrounding quotes removed and
            // is passed to Update as given.
            string packageFilePath = commandInfo.ParamInfo[0].Value.Substring(1,commandInfo.ParamInfo[0].Value.Length-2);
            // Only the exact text "1" turns either flag on; any other value means false.
            bool isNeedConfirm = commandInfo.ParamInfo[1].Value == "1" ? true : false;
            bool isShowResult = commandInfo.ParamInfo[2].Value == "1" ? true : false;
            return Update(packageFilePath, isNeedConfirm, isShowResult, commandInfo);
        }

        private static bool Update(string packageFilePath, bool isNeedConfirm, bool isShowResult, CommandInfo commandInfo)
        {
            // An empty path or a file that does not exist is logged and reported as FileWriteError
            // before any thread is started.
            if (string.IsNullOrEmpty(packageFilePath) || !System.IO.File.Exists(packageFilePath))
            {
                LogHelper.WriteInfo(typeof(int), "----NOPackage");
                AddMessageToErrorQueue(ExecutionError.FileWriteError, commandInfo);
                return false;
            }
            try
            {
                // As Setup's update screen does: 020's UpdateHelper extracts the package and starts
                // App.Updater, which closes this program.
                if (UpdateHelper.ShowUpdateMessage == null)
                    UpdateHelper.ShowUpdateMessage = delegate { };
                // The updater runs on a background thread, so this command replies at once. True
                // only means the thread was started; errors inside the updater are not reported
                // back through this command.
                Thread thread = new Thread(delegate() { UpdateHelper.Update(packageFilePath, isNeedConfirm, isShowResult); });
                // As a background thread it does not keep the process alive when the application
                // exits.
                thread.IsBackground = true;
                thread.Start();
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.FileWriteError, commandInfo);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 进入升级
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功 false：失败</returns>
        public static bool GotoUpdateSystem(CommandInfo commandInfo)
        {
            // Both version strings are set but not read in this method.
            string localSystemVersion,serverSystemVersion;
            localSystemVersion = string.Empty;
            serverSystemVersion = string.Empty;
            // The fixed minimum version is compared with the product version of the executable in
            // the SD card's AutoRun folder. A lower version queues InvalidVersion and refuses the
            // update.
            Version serverUpdateMethodMinVersion = new Version("1.2.0.0");
            Version localUpdateMethodVersion = Native.GetProductVersionCe(FilePath.SDCard + "/AutoRun/RecoverMonitor.exe");
            if (serverUpdateMethodMinVersion>localUpdateMethodVersion)
            {
                AddMessageToErrorQueue(ExecutionError.InvalidVersion, commandInfo);
                return false;
            }
            // The system service pack beside the program is handed to RecoverMonitor, which gets
            // this program's process name, and the program closes.
            UIHelper.UIThread(Program.Mainform, delegate
                    {
                        // When the service pack file is absent nothing happens, yet the method
                        // still returns true.
                        if (File.Exists(Path.GetDirectoryName(FilePath.AppPath) + "/SIC_OSUpdate.spp"))
                        {
                            LogHelper.WriteInfo(typeof(int), "LowPower or Updating");
                            System.Diagnostics.Process.Start(FilePath.AppPath + "/AutoRun/RecoverMonitor.exe", System.Diagnostics.Process.GetCurrentProcess().ProcessName);
                            Application.Exit();
                        }
                    });
            return true;
        }

        /// <summary>
        /// 开始解压扩展模块升级包
        /// </summary>
        /// <param name="commandInfo">命令信息</param>
        /// <returns>true：成功</returns>
        public static bool GotoExtract(CommandInfo commandInfo)
        {
            try
            {
                // The quoted file name is unwrapped and resolved inside the update folder. A name
                // that escapes the folder returns true without extracting anything.
                string LocalServicePack = GetUpdatePackagePath(commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2));
                if (LocalServicePack == null)
                    return true;

                ZipHelper zip = new ZipHelper();
                // This program's home screen has no progress labels: the extraction runs unseen.
                Thread unZipThread = new Thread(new ThreadStart(delegate { zip.Unzip(LocalServicePack, FilePath.ExternalModelPath); }));
                unZipThread.IsBackground = true;
                unZipThread.Start();
            }
            catch (Exception)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            // This is true once the extraction thread has been started.
            return true;
        }
        #endregion
        #region LowPowerCheck
        /// <summary>
        /// Running on the adapter never counts as low power. On battery, power is low when the
        /// remaining charge is at most 20% of full charge.
        /// </summary>
        private static bool IsLowPower()
        {
            if (Gpios.IsAdapterOnline) return false;
            ushort fullbat = 0;
            ushort remainbat = 0;
            SMBus.GetRemainingCapacity(out remainbat);
            SMBus.GetFullChargeCapacity(out fullbat);
            // For example, 400 of 2000 gives 0.2 and returns true, while 401 gives 0.2005 and
            // returns false. Multiplying by 1.0 keeps the division from being integer division.
            if (((remainbat * 1.0) / fullbat) <= 0.2)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Folder

        /// <summary>
        /// 查询文件夹数量
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool QueryFolderCount(CommandInfo commandInfo)
        {
            // The reply is the total number of folder groups as decimal text.
            int count = Documenting.DataAccess.GroupTableManager.GetGroupCount();
            ScpiListener.Entity.WriteToOutBuffer(count.ToString());
            return true;
        }

        /// <summary>
        /// 查询文件夹目录
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool QueryFolderCatalog(CommandInfo commandInfo)
        {
            // Non-numeric start or count values throw from int.Parse. A count of zero or less, or
            // a negative start, is rejected as InvalidData.
            int startIndex = int.Parse(commandInfo.ParamInfo[0].Value);
            int itemCountToFetch = int.Parse(commandInfo.ParamInfo[1].Value);
            if (itemCountToFetch <= 0 || startIndex < 0)
            {
                AddMessageToErrorQueue(ExecutionError.InvalidData, commandInfo);
                return false;
            }
            List<DITGroup> groups = new List<DITGroup>();
            // An empty third parameter pages through groups with the overload that takes no id.
            // Otherwise that parameter is parsed as a Guid and the id-filtered overload is used.
            if (string.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
            {
                groups.AddRange(Documenting.DataAccess.GroupTableManager.LoadGroups(startIndex, itemCountToFetch).ConvertAll<DITGroup>(x => new DITGroup(x)));
            }
            else
            {
                Guid guid = new Guid(commandInfo.ParamInfo[2].Value);
                groups.AddRange(Documenting.DataAccess.GroupTableManager.LoadGroups(guid, startIndex, itemCountToFetch).ConvertAll<DITGroup>(x => new DITGroup(x)));
            }
            // The page is serialized with protobuf into memory and the whole buffer is read back
            // from position 0 for encoding.
            MemoryStream memory = new MemoryStream();
            Serializer.Serialize<List<DITGroup>>(memory, groups);
            memory.Position = 0;
            byte[] dataBuffer = new byte[memory.Length];
            memory.Read(dataBuffer, 0, dataBuffer.Length);
            string response = Convert.ToBase64String(dataBuffer);
            CRCEntity crc8 = new CRCEntity(CRCCoding.Method_CRC_16);
            // The check code is CRC-16, the same algorithm the upload side verifies, computed over
            // the raw serialized bytes rather than the Base64 text.
            ushort checkCode = (ushort)crc8.Sum(dataBuffer);
            memory.Close();
            memory.Dispose();
            // The reply has three comma-separated fields: the type name, the Base64 payload and
            // the check code, for example "DITGroup,<base64>,12345". The client uses the type name
            // to pick the protobuf type.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", typeof(DITGroup).Name, response, checkCode));
            return true;
        }

        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool AddFolder(CommandInfo commandInfo)
        {
            // The second parameter must be a parseable Guid; the empty Guid means the new folder
            // has no parent.
            string folderName = commandInfo.ParamInfo[0].Value;
            Guid parentGuid = new Guid(commandInfo.ParamInfo[1].Value);
            // A folder with no parent is created at level 1 with the Personal flag.
            if (parentGuid==Guid.Empty)
                Documenting.DataAccess.GroupTableManager.Add(new Documenting.TGroup(folderName, SOLVIZA.Documenting.Common.CreationFlag.Personal, 1, parentGuid));
            else
            {
                ushort folderLevel = Documenting.DataAccess.GroupTableManager.Load(parentGuid).Level;
                // Children are allowed only under level 1 parents. A level 1 parent yields a level
                // 2 child, while a parent at level 2 or deeper gives Execution_Error, so folders
                // nest at most two levels deep.
                if (folderLevel >= 2)
                {
                    AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                    return false;
                }
                Documenting.DataAccess.GroupTableManager.Add(new Documenting.TGroup(folderName, SOLVIZA.Documenting.Common.CreationFlag.Personal, (ushort)(folderLevel+1), parentGuid));
            }
            return true;
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool DeleteFolder(CommandInfo commandInfo)
        {
            // The Guid is passed straight to the table manager, and the reply is success without
            // checking whether such a folder existed.
            Documenting.DataAccess.GroupTableManager.Delete(new Guid(commandInfo.ParamInfo[0].Value));
            return true;
        }

        /// <summary>
        /// 根据文件夹ID查询文件夹下的任务目录
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool QueryTaskHeaderByFolder(CommandInfo commandInfo)
        {
            // The reply format matches QueryFolderCatalog, but the list holds the task headers
            // inside the given folder.
            Guid guid = new Guid(commandInfo.ParamInfo[0].Value);
            int startIndex = int.Parse(commandInfo.ParamInfo[1].Value);
            int itemCountToFetch = int.Parse(commandInfo.ParamInfo[2].Value);
            // Paging limits match the folder catalog: the count must be positive and the start
            // must be zero or more.
            if (itemCountToFetch <= 0 || startIndex < 0)
            {
                AddMessageToErrorQueue(ExecutionError.InvalidData, commandInfo);
                return false;
            }
            List<DITTaskHeader> taskHeader = Documenting.DataAccess.InstrumentTableManager.LoadTasks(guid, startIndex, itemCountToFetch);

            MemoryStream memory = new MemoryStream();
            Serializer.Serialize<List<DITTaskHeader>>(memory, taskHeader);
            memory.Position = 0;
            byte[] dataBuffer = new byte[memory.Length];
            memory.Read(dataBuffer, 0, dataBuffer.Length);
            string response = Convert.ToBase64String(dataBuffer);
            CRCEntity crc8 = new CRCEntity(CRCCoding.Method_CRC_16);
            ushort checkCode = (ushort)crc8.Sum(dataBuffer);
            memory.Close();
            memory.Dispose();
            // The reply has the same three fields, with DITTaskHeader as the type name the client
            // decodes against.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", typeof(DITTaskHeader).Name, response, checkCode));
            return true;
        }

        /// <summary>
        /// 根据文件夹ID查询文件夹是否存在
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool QueryFolderExist(CommandInfo commandInfo)
        {
            Guid guid = new Guid(commandInfo.ParamInfo[0].Value);
            // The reply is "1" when a group with that id exists and "0" otherwise.
            ScpiListener.Entity.WriteToOutBuffer(Documenting.DataAccess.GroupTableManager.IsGroupExist(guid) ? "1" : "0");
            return true;
        }

        /// <summary>
        /// 根据文件夹ID,修改文件名称
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool UpdateFolderName(CommandInfo commandInfo)
        {
            Guid guid = new Guid(commandInfo.ParamInfo[0].Value);
            string name = commandInfo.ParamInfo[1].Value;
            // The stored group is loaded, only its name is changed, and it is saved back, so its
            // level, parent and flag stay as they were.
            Documenting.TGroup group = Documenting.DataAccess.GroupTableManager.Load(guid);
            group.Name = name;
            Documenting.DataAccess.GroupTableManager.Update(group);
            return true;
        }

        #endregion Folder

        #region Task

        /// <summary>
        /// 查询文件夹下的任务数量
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool QueryTaskCountByFolder(CommandInfo commandInfo)
        {
            Guid guid = new Guid(commandInfo.ParamInfo[0].Value);
            // The reply is the number of tasks recorded under the given folder id, as decimal
            // text.
            int count = Documenting.DataAccess.InstrumentTableManager.GetInstrumentCountByGroupID(guid);
            ScpiListener.Entity.WriteToOutBuffer(count.ToString());
            return true;
        }

        /// <summary>
        /// 查询任务数量
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool QueryTaskCount(CommandInfo commandInfo)
        {
            // Counts every task regardless of folder.
            int count = Documenting.DataAccess.InstrumentTableManager.GetInstrumentCount();
            ScpiListener.Entity.WriteToOutBuffer(count.ToString());
            return true;
        }

        /// <summary>
        /// 查询任务头部
        /// </summary>
        /// <param name="commandInfo">命令体</param>
        /// <returns>true成功 false失败</returns>
        private static bool QueryTaskHeader(CommandInfo commandInfo)
        {
            // Pages through all tasks without a folder filter. The limits and reply format are the
            // same as QueryTaskHeaderByFolder.
            int startIndex = int.Parse(commandInfo.ParamInfo[0].Value);
            int itemCountToFetch = int.Parse(commandInfo.ParamInfo[1].Value);
            if (itemCountToFetch <= 0||startIndex<0)
            {
                AddMessageToErrorQueue(ExecutionError.InvalidData, commandInfo);
                return false;
            }
            List<DITTaskHeader> taskHeader = Documenting.DataAccess.InstrumentTableManager.LoadTasks(startIndex, itemCountToFetch);

            MemoryStream memory = new MemoryStream();
            Serializer.Serialize<List<DITTaskHeader>>(memory, taskHeader);
            memory.Position = 0;
            byte[] dataBuffer = new byte[memory.Length];
            memory.Read(dataBuffer, 0, dataBuffer.Length);
            string response = Convert.ToBase64String(dataBuffer);
            CRCEntity crc8 = new CRCEntity(CRCCoding.Method_CRC_16);
            ushort checkCode = (ushort)crc8.Sum(dataBuffer);
            memory.Close();
            memory.Dispose();
            // The check code covers the serialized bytes before Base64 encoding, so the client
            // must decode the payload before verifying it.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", typeof(DITTaskHeader).Name, response, checkCode));
            return true;
        }

        #endregion Task
    }
}
