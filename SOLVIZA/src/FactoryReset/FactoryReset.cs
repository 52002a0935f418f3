using System;
using System.IO;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using XmasCE.IO.Log;

namespace SOLVIZA.FactoryReset
{
    /// <summary>
    /// Carries out at start the factory reset that Setup > Services > Restore or SCPI asked for
    /// (FactoryResetConfig), before any setting is read: the setting files go, so each setting
    /// reads its default again. A reset with ManufactureReset also deletes the task database
    /// (results, instruments, quick tests) before it is opened, so it starts empty.
    /// </summary>
    public static class FactoryReset
    {
        public static void Reset()
        {
            if (!FactoryResetConfig.FactoryReset)
                return;

            LogHelper.WriteInfo(typeof(FactoryReset), "Factory reset");
            try
            {
                if (Directory.Exists(FilePath.Profiles_Config))
                {
                    foreach (string file in Directory.GetFiles(FilePath.Profiles_Config))
                    {
                        if (!string.Equals(Path.GetFileName(file), "FactoryReset.config", StringComparison.OrdinalIgnoreCase))
                            File.Delete(file);
                    }
                }

                if (FactoryResetConfig.ManufactureReset)
                {
                    string db = string.Format("{0}/TaskData.db", Directory.Exists(FilePath.SDCard) ? FilePath.SDCard : FilePath.Profiles_Task);
                    if (File.Exists(db))
                        File.Delete(db);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(typeof(FactoryReset), "Factory reset: " + ex.Message);
            }

            FactoryResetConfig.ManufactureReset = false;
            FactoryResetConfig.FactoryReset = false;
        }
    }
}
