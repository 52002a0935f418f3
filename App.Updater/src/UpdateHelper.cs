/*
 * Runs a USB update described by an UpdateInfo. It first checks the device serial number from the
 * application's host profile against the package's SNLists. When allowed, it stops the application
 * and updates device ids, logo, language, file options and profiles. It then sets up GPIOs,
 * updates the application and then the module firmware, storing each outcome in updateInfo. On a
 * serial mismatch only a failure result is stored, and in both cases the results are shown and the
 * device is rebooted through UpdateEntity.
 */
using System;
using System.Text;

namespace App.Updater
{
    /// <summary>
    /// ｕｓｂ硬件更新类
    /// </summary>
    public class UpdateHelper
    {
        public static void Update(UpdateInfo updateInfo)
        {
            XmasCE.IO.Profile.iProfile profile = new XmasCE.IO.Profile.iProfile(
                    string.Format(@"{0}/{1}", updateInfo.AppUserDataPath, FilePathHelper.AppHostProfile));
            // "?" is used when the profile has no SerialNumber entry.
            string strSerialNumber = profile.GetValue("General", "SerialNumber", "?").Trim();
            // An empty or missing SNLists allows every device.
            bool allowUpdate = string.IsNullOrEmpty(updateInfo.Options.SNLists);
            if (!string.IsNullOrEmpty(updateInfo.Options.SNLists))
            {
                // Entries are split on commas, trimmed and compared ignoring case, so "A100, b200"
                // admits a device whose serial is "B200".
                string[] SNLists = updateInfo.Options.SNLists.Split(new char[] { ',' });

                foreach (string SerialNumber in SNLists)
                {
                    if (strSerialNumber.Equals(SerialNumber.Trim(), System.StringComparison.OrdinalIgnoreCase))
                    {
                        //允许升级
                        allowUpdate = true;
                    }
                }

            }

            if (allowUpdate)
            {
                // The update log is kept under the user data path.
                Log.Initial(string.Format(@"{0}/{1}", updateInfo.AppUserDataPath, FilePathHelper.UpdateLog));
                Log.WriteLine("Program", "======Update Start!======");

                UpdateEntity.KillApp();

                UpdateEntity.Initialize(updateInfo);                

                UpdateEntity.DeleteStartupLinks();

                //设置ＶＩＤ和ＰＩＤ
                UpdateEntity.UpdateDeviceId(updateInfo.Options.VID, updateInfo.Options.PID);

                //Copy Logo and Setup Logo
                UpdateEntity.CopyLogo(updateInfo.ServicePath);

                //更新语言资源
                LanguageHelper.UpdateLanguage(updateInfo.Options.LanguageOption, updateInfo.AppUserDataPath);
                FileOptionHelper.UpdateFileOptions(updateInfo.AppUserDataPath, updateInfo.Options,updateInfo.ServicePath);
                UpdateEntity.UpdateProfiles(updateInfo.AppUserDataPath, updateInfo.Options);
                // GPIOs are set up after the profile updates and before any module update, and the
                // EM loader's power switching goes through Gpios.
                SOLVIZA.Core.Platform.Gpios.Initialize();
                SOLVIZA.Core.Platform.Gpios.InitializeBoardCard();

                //更新应用程序包
                updateInfo.AppUpdateResult = UpdateEntity.UpdateApplication(updateInfo.Options.FactoryRestore,
                    updateInfo.AppUserDataPath, updateInfo.ApplicationStartup, updateInfo.TargetApplicationStartup, updateInfo.ServicePath);

                //CDP-A Core Module
                if (updateInfo.VersionInfo.IsCDPAModuleUpdate)
                {
                    // The application is updated before any module. CDP A and B share
                    // UpdateCDPModule, with true selecting A and false selecting B.
                    updateInfo.CDPAModuleUpdateResult = UpdateEntity.UpdateCDPModule(true,updateInfo);
                }

                //CDP-B Core Module
                if (updateInfo.VersionInfo.IsCDPBModuleUpdate)
                {
                    updateInfo.CDPBModuleUpdateResult = UpdateEntity.UpdateCDPModule(false,updateInfo);
                }

                //EM Core Module
                if (updateInfo.VersionInfo.IsEMModuleUpdate)
                {
                    // EM, ES, TMS and ACM each run only when VersionInfo asks for them. Each goes
                    // through UpdateModule with its shared loader, firmware file, MatchFirmware
                    // flag, reset type and display name.
                    updateInfo.EMModuleResult = UpdateEntity.UpdateModule(EM_CSTLoader.Entity, updateInfo.FullFileNameFirmwareEMMoule,
                        updateInfo.Options.MatchFirmware, updateInfo.EMModuleResetType, StrResources.GetString("Update_EM"));
                }
                //ES Core Module
                if (updateInfo.VersionInfo.IsESModuleUpdate)
                {
                    updateInfo.ESModuleResult = UpdateEntity.UpdateModule(ES_CSTLoader.Entity, updateInfo.FullFileNameFirmwareESMoule,
                    updateInfo.Options.MatchFirmware, updateInfo.ESModuleResetType, StrResources.GetString("Update_ES"));
                }
                //TMS Core Module
                if (updateInfo.VersionInfo.IsTMSModuleUpdate)
                {
                    updateInfo.TMSModuleResult = UpdateEntity.UpdateModule(TMS_CSTLoader.Entity, updateInfo.FullFileNameFirmwareTMSMoule,
                        updateInfo.Options.MatchFirmware, updateInfo.TMSModuleResetType, StrResources.GetString("Update_TMS"));
                }

                if (updateInfo.VersionInfo.IsACMModuleUpdate)
                {
                    updateInfo.ACMModuleResult = UpdateEntity.UpdateModule(ACM_CSTLoader.Entity, updateInfo.FullFileNameFirmwareACMMoule,
                        updateInfo.Options.MatchFirmware, updateInfo.ACMModuleResetType, StrResources.GetString("Update_ACM"));
                }
                // The ExtCC and ExtCO modules, on ports A and B, go to UpdateModule without any
                // VersionInfo check here.
                updateInfo.ExtCCAModuleResult = UpdateEntity.UpdateModule(ExtCC_CSTLoader.EntityA, updateInfo.FullFileNameFirmwareExtCCAMoule,
                       updateInfo.Options.MatchFirmware, updateInfo.ExtCCAModuleResetType, StrResources.GetString("Update_ExtCC"));

                updateInfo.ExtCCBModuleResult = UpdateEntity.UpdateModule(ExtCC_CSTLoader.EntityB, updateInfo.FullFileNameFirmwareExtCCBMoule,
                    updateInfo.Options.MatchFirmware, updateInfo.ExtCCBModuleResetType, StrResources.GetString("Update_ExtCC"));

                updateInfo.ExtCOAModuleResult = UpdateEntity.UpdateModule(ExtCO_CSTLoader.EntityA, updateInfo.FullFileNameFirmwareExtCOAMoule,
                       updateInfo.Options.MatchFirmware, updateInfo.ExtCOAModuleResetType, StrResources.GetString("Update_ExtCO"));

                updateInfo.ExtCOBModuleResult = UpdateEntity.UpdateModule(ExtCO_CSTLoader.EntityB, updateInfo.FullFileNameFirmwareExtCOBMoule,
                    updateInfo.Options.MatchFirmware, updateInfo.ExtCOBModuleResetType, StrResources.GetString("Update_ExtCO"));

                // delete all the old log files 
                UpdateEntity.DeleteTempLog(updateInfo.AppUserDataPath);
            }
            else
            {
                // On a serial mismatch no update step runs, and the application result records a
                // failure with code 101.
                UpdateResultInfo resultInfo = new UpdateResultInfo();
                resultInfo.Code = UpdateResult.Fail;
                ErrorMessage errorMessage = new ErrorMessage();
                errorMessage.ErrorCode = 101;
                errorMessage.Message = "Serial number mismatch";
                resultInfo.Message = errorMessage;
                updateInfo.AppUpdateResult = resultInfo;
            }

            //显示更新结果
            UpdateEntity.ShowResult(updateInfo);

            Log.WriteLine("Program", "======Update Completed!======");

            // Rebooting is the last step in both branches, after the results have been shown.
            UpdateEntity.Reboot(updateInfo);

        }
    }
}
