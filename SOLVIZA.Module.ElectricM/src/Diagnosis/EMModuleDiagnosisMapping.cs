using XmasCE.IO.Log;

namespace SOLVIZA.Module.ElectricM.Diagnosis
{
    /// <summary>
    /// The measure board's states that the diagnosis records.
    /// </summary>
    public static class EMModuleDiagnosisMapping
    {
        /// <summary>
        /// Records the loop power state when the live-data thread starts.
        /// </summary>
        public static void InitDiagItems()
        {
            LogHelper.WriteInfo(typeof(EMModuleDiagnosisMapping), "EM loop power " + (ElectricityM.Entity.LoopPowerEnabled ? "on" : "off"));
        }
    }
}
