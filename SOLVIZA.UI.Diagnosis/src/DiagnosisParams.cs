namespace SOLVIZA.Diagnosis
{
    /// <summary>The running diagnosis's parameters.</summary>
    public static class DiagnosisParams
    {
        /// <summary>The number N of the rolled-over log log{N}.txt; 0 while there is none.</summary>
        public static int NotificationRollBackupIndex { get; set; }
    }
}
