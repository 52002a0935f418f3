using System;
using System.IO;
using SOLVIZA.Core;

namespace SOLVIZA.Diagnosis.HardwareTestInterface
{
    /// <summary>
    /// The main board's check at power-on (run once the peripherals start): is the memory card
    /// there, and can a file be written to it and removed again. DIAGnostic:MBDetect:SDCard? reads
    /// the result.
    /// </summary>
    public static class MainBoardPowerOnDiagnosis
    {
        public static MainBoardDiagnosisData Livedata = new MainBoardDiagnosisData();

        public static void PowerOnDiagnosis()
        {
            Livedata.SdCardExist = Directory.Exists(FilePath.SDCard);
            Livedata.SdCardNormal = false;
            if (Livedata.SdCardExist)
            {
                try
                {
                    string probe = Path.Combine(FilePath.SDCard, "PowerOnDiagnosis.tmp");
                    File.WriteAllText(probe, DateTime.Now.ToString());
                    File.Delete(probe);
                    Livedata.SdCardNormal = true;
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public class MainBoardDiagnosisData
    {
        public bool SdCardExist;
        public bool SdCardNormal;
    }
}
