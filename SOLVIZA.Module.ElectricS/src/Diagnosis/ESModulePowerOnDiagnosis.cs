/*
 * Logs the source board's power-on outcome. After a successful initialization it writes an info
 * line with the software version, hardware version and serial number from ElectricityS.Entity;
 * otherwise it writes an error.
 */
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ElectricS.Diagnosis
{
    /// <summary>
    /// Records the source board's power-on result in the log.
    /// </summary>
    public static class ESModulePowerOnDiagnosis
    {
        public static void PowerOnDiagnosis()
        {
            var entity = ElectricityS.Entity;
            if (ElectricityS.IsElectricityInitializedOk)
                LogHelper.WriteInfo(typeof(ESModulePowerOnDiagnosis), string.Format("ES power-on OK: SW {0}, HW {1}, SN {2}", entity.SWVersion, entity.HWVersion, entity.SN));
            else
                LogHelper.WriteError(typeof(ESModulePowerOnDiagnosis), "ES power-on failed: the board does not answer on COM3");
        }
    }
}
