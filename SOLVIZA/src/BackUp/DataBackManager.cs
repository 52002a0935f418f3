/*
 * Copies a fixed list of profile files from the profiles folder into a backup folder on the SD
 * card. Each name is processed on its own: the backup's parent directory is created if needed, and
 * the file is copied when no backup exists yet or when the backup's last-write time differs from
 * the local file's. A failure on one file is logged with its stack trace, and the loop moves on to
 * the next name.
 */
using System;
using XmasCE.IO.Log;
using System.IO;

namespace SOLVIZA.BackUp
{
    public class DataBackManager
    {
        /// <summary>
        /// Entries are appended straight to this prefix, so it must end with a slash; a name with a
        /// subfolder such as SensorLib/Sensors.db lands in the matching subfolder.
        /// </summary>
        const string BACKUP_PATH = "SD Card/BackUp/data/userdata/Profiles/";
        static string[] backupList = new string[]{ "SOLVIZA.Configuration.Host"
                                                 , "SOLVIZA.Host"
                                                 , "Applications.setting"
                                                 , "SensorLib/Sensors.db" };

        public static void BackUp()
        {
            try
            {
                var path = SOLVIZA.Core.FilePath.Profiles + "/";

                foreach (var file in backupList)
                {
                    try
                    {
                        var backup = new FileInfo(BACKUP_PATH + file);
                        var local = new FileInfo(path + file);
                        // Creating the parent first lets the copy succeed for nested names, where
                        // the subfolder may not exist yet.
                        if (!Directory.Exists(backup.Directory.FullName))
                        {
                            Directory.CreateDirectory(backup.Directory.FullName);
                        }

                        if (backup.Exists)
                        {
                            // Only the timestamps are compared, in either direction, so a backup
                            // newer than the local file is also overwritten.
                            if (backup.LastWriteTime != local.LastWriteTime)
                            {
                                File.Copy(path + file, backup.FullName, true);
                            }
                        }
                        else
                        {
                            File.Copy(path + file, backup.FullName, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteError(typeof(DataBackManager), ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(typeof(DataBackManager), ex.StackTrace);
            }
        }
    }
}
