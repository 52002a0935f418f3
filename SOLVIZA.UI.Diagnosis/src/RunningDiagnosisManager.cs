using System.IO;
using SOLVIZA.Core;

namespace SOLVIZA.Diagnosis
{
    /// <summary>
    /// The running diagnosis's notification log: log.txt in LogDirectoryPath, and the rolled-over
    /// log{N}.txt (DiagnosisParams.NotificationRollBackupIndex); each line is the time, the code
    /// and the message, split by U+00A0.
    /// </summary>
    public static class RunningDiagnosisManager
    {
        public static string LogDirectoryPath
        {
            get { return FilePath.Log; }
        }

        public static void InitialRunningDiagnosis()
        {
            Directory.CreateDirectory(LogDirectoryPath);
        }

        /// <summary>Deletes the log and its backups; with keepBackup the backups stay.</summary>
        public static void FactoryClearLog(bool keepBackup)
        {
            string log = Path.Combine(LogDirectoryPath, "log.txt");
            if (File.Exists(log))
                File.Delete(log);
            if (keepBackup || !Directory.Exists(LogDirectoryPath))
                return;
            foreach (string backup in Directory.GetFiles(LogDirectoryPath, "log?*.txt"))
                File.Delete(backup);
            DiagnosisParams.NotificationRollBackupIndex = 0;
        }
    }
}
