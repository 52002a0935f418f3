/*
 * Turns a service package folder into a ServiceVersionInfo. It first checks for the application
 * folder and reads the program's product version. It then scans every file the search returns and
 * gives each file to the first module slot that is still empty and whose loader reads a non-empty
 * firmware version from it. Finally, for each module, IsUpdate compares the package's versions
 * with the static local versions on ServiceVersionInfo, and SameVersion compares version tokens
 * through iVersion.
 */
using System.IO;

namespace App.Updater
{
    /// <summary>
    /// What the service package holds: the application (folder Application) and each module's
    /// firmware, found among the package's files by the version text that module's loader reads.
    /// A module is to be updated where its firmware is in the package and, with matchFirmware, its
    /// version differs from the module's, and, with matchHardware, it is built for the module's
    /// hardware version.
    /// </summary>
    public static class VersionHelper
    {
        public static ServiceVersionInfo GetVersions(string servicePath, bool matchFirmware, bool matchHardware)
        {
            ServiceVersionInfo info = new ServiceVersionInfo();
            info.ServicePath = servicePath;
            string app = string.Format("{0}/{1}/{2}", servicePath, FilePathHelper.ServiceApp, FilePathHelper.AppExe);
            // The flag depends only on the folder existing. A package with the folder but no
            // executable still counts as an application update, with AppVersion "N/A".
            info.IsAppUpdate = Directory.Exists(string.Format("{0}/{1}", servicePath, FilePathHelper.ServiceApp));
            info.AppVersion = File.Exists(app) ? XmasCE.OS.Native.GetProductVersionCe(app).ToString() : "N/A";

            // A null search result is treated as an empty package: every module path stays null,
            // so every module flag comes out false.
            FileInfo[] files = UpdateEntity.SearchFiles("*", servicePath) ?? new FileInfo[0];
            foreach (FileInfo file in files)
            {
                string name = file.FullName;
                // The else-if chain gives each file at most one slot, tried in the order ES, EM,
                // TMS, ACM, ExtCC, ExtCO, CDP. The first matching file wins a slot. A later file
                // that matches a filled slot falls through and is tested against the loaders after
                // it.
                if (info.ESModuleFilePath == null && ES_CSTLoader.GetFWVersion(name) != string.Empty)
                {
                    info.ESModuleFilePath = name;
                    info.ESModuleFWVersion = ES_CSTLoader.GetFWVersion(name);
                    info.ESModuleHWVersion = ES_CSTLoader.GetHWVersion(name);
                }
                else if (info.EMModuleFilePath == null && EM_CSTLoader.GetFWVersion(name) != string.Empty)
                {
                    info.EMModuleFilePath = name;
                    info.EMModuleFWVersion = EM_CSTLoader.GetFWVersion(name);
                    info.EMModuleHWVersion = EM_CSTLoader.GetHWVersion(name);
                }
                else if (info.TMSModuleFilePath == null && TMS_CSTLoader.GetFWVersion(name) != string.Empty)
                {
                    info.TMSModuleFilePath = name;
                    info.TMSModuleFWVersion = TMS_CSTLoader.GetFWVersion(name);
                    info.TMSModuleHWVersion = TMS_CSTLoader.GetHWVersion(name);
                }
                else if (info.ACMModuleFilePath == null && ACM_CSTLoader.GetFWVersion(name) != string.Empty)
                {
                    info.ACMModuleFilePath = name;
                    info.ACMModuleFWVersion = ACM_CSTLoader.GetFWVersion(name);
                    info.ACMModuleHWVersion = ACM_CSTLoader.GetHWVersion(name);
                }
                else if (info.ExtCCModuleFilePath == null && ExtCC_CSTLoader.GetFWVersion(name) != string.Empty)
                {
                    // One ExtCC file serves both the A and B channels. Both channels get the same
                    // package versions, but each is compared with its own local version below.
                    info.ExtCCModuleFilePath = name;
                    info.ExtCCAModuleFWVersion = info.ExtCCBModuleFWVersion = ExtCC_CSTLoader.GetFWVersion(name);
                    info.ExtCCAModuleHWVersion = info.ExtCCBModuleHWVersion = ExtCC_CSTLoader.GetHWVersion(name);
                }
                else if (info.ExtCOModuleFilePath == null && ExtCO_CSTLoader.GetFWVersion(name) != string.Empty)
                {
                    info.ExtCOModuleFilePath = name;
                    info.ExtCOAModuleFWVersion = info.ExtCOBModuleFWVersion = ExtCO_CSTLoader.GetFWVersion(name);
                    info.ExtCOAModuleHWVersion = info.ExtCOBModuleHWVersion = ExtCO_CSTLoader.GetHWVersion(name);
                }
                else if (info.CDPAModuleFilePath == null && CDP_CSTLoader.GetFWVersion(name) != string.Empty)
                {
                    // CDP fills both channel paths from one file and reads no hardware version, so
                    // the CDP hardware fields stay unset.
                    info.CDPAModuleFilePath = info.CDPBModuleFilePath = name;
                    info.CDPAModuleFWVersion = info.CDPBModuleFWVersion = CDP_CSTLoader.GetFWVersion(name);
                }
            }

            info.IsESModuleUpdate = IsUpdate(info.ESModuleFilePath, info.ESModuleFWVersion, ServiceVersionInfo.LocalESModuleFWVersion, info.ESModuleHWVersion, ServiceVersionInfo.LocalESModuleHWVersion, matchFirmware, matchHardware);
            info.IsEMModuleUpdate = IsUpdate(info.EMModuleFilePath, info.EMModuleFWVersion, ServiceVersionInfo.LocalEMModuleFWVersion, info.EMModuleHWVersion, ServiceVersionInfo.LocalEMModuleHWVersion, matchFirmware, matchHardware);
            info.IsTMSModuleUpdate = IsUpdate(info.TMSModuleFilePath, info.TMSModuleFWVersion, ServiceVersionInfo.LocalTMSModuleFWVersion, info.TMSModuleHWVersion, ServiceVersionInfo.LocalTMSModuleHWVersion, matchFirmware, matchHardware);
            info.IsACMModuleUpdate = IsUpdate(info.ACMModuleFilePath, info.ACMModuleFWVersion, ServiceVersionInfo.LocalACMModuleFWVersion, info.ACMModuleHWVersion, ServiceVersionInfo.LocalACMModuleHWVersion, matchFirmware, matchHardware);
            // The A and B channels can give different answers even though they share one file,
            // because each compares against its own local values.
            info.IsExtCCAModuleUpdate = IsUpdate(info.ExtCCModuleFilePath, info.ExtCCAModuleFWVersion, ServiceVersionInfo.LocalExtCCAModuleFWVersion, info.ExtCCAModuleHWVersion, ServiceVersionInfo.LocalExtCCAModuleHWVersion, matchFirmware, matchHardware);
            info.IsExtCCBModuleUpdate = IsUpdate(info.ExtCCModuleFilePath, info.ExtCCBModuleFWVersion, ServiceVersionInfo.LocalExtCCBModuleFWVersion, info.ExtCCBModuleHWVersion, ServiceVersionInfo.LocalExtCCBModuleHWVersion, matchFirmware, matchHardware);
            info.IsExtCOAModuleUpdate = IsUpdate(info.ExtCOModuleFilePath, info.ExtCOAModuleFWVersion, ServiceVersionInfo.LocalExtCOAModuleFWVersion, info.ExtCOAModuleHWVersion, ServiceVersionInfo.LocalExtCOAModuleHWVersion, matchFirmware, matchHardware);
            info.IsExtCOBModuleUpdate = IsUpdate(info.ExtCOModuleFilePath, info.ExtCOBModuleFWVersion, ServiceVersionInfo.LocalExtCOBModuleFWVersion, info.ExtCOBModuleHWVersion, ServiceVersionInfo.LocalExtCOBModuleHWVersion, matchFirmware, matchHardware);
            // The CDP cores report no hardware version.
            info.IsCDPAModuleUpdate = IsUpdate(info.CDPAModuleFilePath, info.CDPAModuleFWVersion, ServiceVersionInfo.LocalCDPAModuleVersion, null, null, matchFirmware, false);
            info.IsCDPBModuleUpdate = IsUpdate(info.CDPBModuleFilePath, info.CDPBModuleFWVersion, ServiceVersionInfo.LocalCDPBModuleVersion, null, null, matchFirmware, false);
            return info;
        }

        /// <summary>
        /// A module needs a file in the package. With matchFirmware, an equal firmware version
        /// rules it out. With matchHardware, its hardware must equal the local hardware. For
        /// example, fw "V1.3" against local "V1.2" with equal hardware gives true. The same fw with
        /// both flags set gives false. With both flags false, any found file gives true.
        /// </summary>
        private static bool IsUpdate(string filePath, string fw, string localFW, string hw, string localHW, bool matchFirmware, bool matchHardware)
        {
            if (filePath == null)
                return false;
            if (matchFirmware && SameVersion(fw, localFW))
                return false;
            return !matchHardware || SameVersion(hw, localHW);
        }

        /// <summary>Equal version numbers, whatever text stands before the V.</summary>
        private static bool SameVersion(string a, string b)
        {
            iVersion va = new iVersion(a), vb = new iVersion(b);
            // If a's token is empty, the result is always false. So with matchFirmware, a package
            // firmware whose version yields no token is treated as different, and the module is
            // marked for update.
            return va.Token.Length > 0 && new iVersion("", va.Token) == new iVersion("", vb.Token);
        }
    }
}
