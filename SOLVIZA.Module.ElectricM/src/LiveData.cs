using System;
using XmasCE.Conversion;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ElectricM
{
    /// <summary>
    /// A live-data frame of the measure board: the item measured, its raw and its calibrated
    /// reading, and the duty cycle of a frequency; a frame in diagnosis mode carries the board's
    /// diagnosis instead.
    /// </summary>
    public struct LiveData
    {
        public bool Diagnosis { get; private set; }
        public bool NormalMode { get; private set; }
        public LivedataDiagnosis DiagnosisData { get; private set; }
        public byte MeasureItem { get; private set; }
        public float MeasureRawValue { get; private set; }
        public float MeasureValue { get; private set; }
        public float FrequencyDutyCycle { get; private set; }

        /// <summary>
        /// Byte 0 holds the flags (bit 0 diagnosis, bit 2 set outside normal mode); a normal frame
        /// goes on with the item byte and three floats, high byte first.
        /// </summary>
        public static bool Parse(byte[] bytes, out LiveData liveData)
        {
            liveData = new LiveData();
            if (bytes == null)
                return false;
            try
            {
                liveData.Diagnosis = (bytes[0] & 0x1) == 0x1;
                liveData.NormalMode = (bytes[0] & 0x4) == 0;
                if (liveData.NormalMode)
                {
                    liveData.MeasureItem = bytes[1];
                    liveData.MeasureRawValue = IBitConverter.ToSingle(bytes, 2, false);
                    liveData.MeasureValue = IBitConverter.ToSingle(bytes, 6, false);
                    liveData.FrequencyDutyCycle = IBitConverter.ToSingle(bytes, 10, false);
                }
                else
                    liveData.DiagnosisData = new LivedataDiagnosis(bytes, 1);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(typeof(LiveData), ex.StackTrace);
                return false;
            }
        }
    }
}
