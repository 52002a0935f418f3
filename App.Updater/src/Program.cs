/*
 * Entry point of the updater. It hides the shell UI, starts the popup manager and splash, and
 * stops with an error popup if the boot module file is missing. Without arguments it runs a local
 * recovery: once the user confirms, it ends the running application and picks a *.HFCupdate
 * package from the startup folder, asking when there are several. It then extracts the package to
 * a fresh folder and builds the update configuration string itself. With arguments, the first one
 * is that string. The string is parsed into UpdateInfo, optionally confirmed by the user, and
 * passed to UpdateHelper.Update.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace App.Updater
{
    static class Program
    {
        /// <summary>
        /// CAB,Zip文件自更新入口函数
        /// </summary>
        /// <param name="args">更新配置文件</param>
        [MTAThread]
        static void Main(string[] args)
        {
            Cursor.Hide();

            XmasCE.OS.Native.HideTaskBar();
            XmasCE.OS.Native.HideIMPanel();

            SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.Start();
            // Waits up to 2 s for the popup manager to come up and carries on either way.
            SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.InitializedEvent.WaitOne(2000, false);
            SOLVIZA.Core.ApplicationEx.InitializeFonts();

            Splash.Entity.ShowMessage(string.Empty);

            //检查升级模块是否存在
            if (!System.IO.File.Exists(FilePathHelper.Boot_Dll))
            {

                // The splash drops from topmost so the error popup shows above it.
                Splash.Entity.TopMost = false;

                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(StrResources.GetString("Update_CannotFoundBoot"), StrResources.GetString("Update"),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                string strUpdateURL = string.Empty;
                //判断是否从升级程序启动
                if (args == null || args.Length == 0)
                {
                    Splash.Entity.TopMost = false;

                    Splash.Entity.ShowMessage(string.Empty);

                    //弹出确认提示窗口
                    RecoveryTipForm msgForm = new RecoveryTipForm();
                    msgForm.TopMost = true;
                    // Any answer other than OK leaves before anything is changed.
                    if (msgForm.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    msgForm.TopMost = false;
                    msgForm.Dispose();
                    // The running application is ended only after the user has agreed.
                    UpdateEntity.KillApp();

                    //查找安装包
                    System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(XmasCE.OS.Utility.StartupPath);
                    System.IO.FileSystemInfo[] updateFiles = directory.GetFileSystemInfos("*.HFCupdate");

                    string updateFile = string.Empty;
                    // With no package, an error popup shows and the program exits. One package is
                    // used directly. With several, the user picks one, and cancelling exits.
                    if (updateFiles.Length > 0)        //如果安装包数量大于1，弹出安装包列表窗口供用户选择
                    {
                        if (updateFiles.Length > 1)
                        {
                            PackSelectForm form = new PackSelectForm(updateFiles);
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                updateFile = form.SelectedItem;
                                form.Dispose();
                            }
                            else
                            {
                                form.Dispose();
                                return;
                            }
                        }
                        else
                        {
                            updateFile = updateFiles[0].FullName;
                        }
                    }
                    else
                    {
                        SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(StrResources.GetString("Update_ServicePackUnavailableMessage"),
                            StrResources.GetString("Recovery"),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    //解压安装包"\\Temp\\Update\\"
                    Splash.Entity.ShowMessage(StrResources.GetString("AppUpdater_Extracting"));
                    // Earlier extractions are removed, and this one goes into a new GUID
                    // subfolder.
                    if (System.IO.Directory.Exists("Temp/Update")) System.IO.Directory.Delete("Temp/Update", true);
                    string webServicePath = string.Format(@"{0}/{1}", "Temp/Update", System.Guid.NewGuid().ToString());
                    XmasCE.IO.Zip.ZipHelper zip = new XmasCE.IO.Zip.ZipHelper();
                    bool isSucees = zip.Extract(updateFile, "PACKAGE_PASSWORD_PLACEHOLDER", webServicePath);

                    Splash.Entity.ShowMessage(string.Empty);

                    // A failed extraction is reported as an unavailable package, and the program
                    // exits.
                    if (isSucees)       //设置升级配置信息
                    {
                        List<string> list = new List<string>();
                        // These entries are joined with ';' into text such as
                        // "ServicePath=Temp/Update/<guid>;RootPath=...;ShowResult=False;...;UpdateType=USB",
                        // the same kind of string UpdateInfo parses from a caller's first
                        // argument.
                        list.Add(string.Format("ServicePath={0}", webServicePath));
                        list.Add(string.Format("RootPath={0}", SOLVIZA.Core.FilePath.Root));
                        list.Add("ShowResult=False");
                        list.Add("NeedComfirm=False");
                        list.Add("MatchFirmware=False");
                        list.Add("MatchHardware=False");
                        list.Add("UpdateType=USB");
                        strUpdateURL = string.Format("{0}", string.Join(";", list.ToArray()));
                    }
                    //显示安装包异常错误
                    else
                    {
                        SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(StrResources.GetString("Update_ServicePackUnavailableMessage"),
                            StrResources.GetString("Recovery"),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    // The splash goes back on top for the update itself.
                    Splash.Entity.TopMost = true;
                }
                else
                {
                    // Only the first argument is used.
                    strUpdateURL = args[0];
                }


                Log.WriteLine("args", strUpdateURL);
                Splash.Entity.ShowMessage(StrResources.GetString("Update_ParsingInfo"));

                UpdateInfo updateInfo = new UpdateInfo(strUpdateURL);


                // When confirmation is required and the user refuses, the process is killed at
                // once.
                if (updateInfo.Options.NeedConfirm)
                {
                    UpdateInfomationNew updateInfomation = new UpdateInfomationNew(updateInfo.VersionInfo);
                    updateInfomation.TopMost = true;

                    Splash.Entity.ShowMessage(string.Empty);

                    if (updateInfomation.ShowDialog() != DialogResult.OK)
                        System.Diagnostics.Process.GetCurrentProcess().Kill();

                    updateInfomation.Dispose();
                }

                Splash.Entity.ShowMessage(StrResources.GetString("Upate_Start"));

                UpdateHelper.Update(updateInfo);

                SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.Stop();

            }
        }
    }
}
