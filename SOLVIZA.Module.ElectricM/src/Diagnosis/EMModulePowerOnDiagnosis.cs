/*
 * Logs the measure board's power-on result: an info line with its software and hardware versions
 * and serial number when initialization succeeded, otherwise an error line.
 */
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ElectricM.Diagnosis
{
    /// <summary>
    /// Records the measure board's power-on result in the log.
    /// </summary>
    public static class EMModulePowerOnDiagnosis
    {
        public static void PowerOnDiagnosis()
        {
            var entity = ElectricityM.Entity;
            if (ElectricityM.IsElectricityInitializedOk)
                LogHelper.WriteInfo(typeof(EMModulePowerOnDiagnosis), string.Format("EM power-on OK: SW {0}, HW {1}, SN {2}", entity.SWVersion, entity.HWVersion, entity.SN));
            else
                LogHelper.WriteError(typeof(EMModulePowerOnDiagnosis), "EM power-on failed: the board does not answer on COM1");
        }
    }
}
