/*
 * Decodes a current clamp's live-data reply into a CClampLiveData value. Parse returns false for a
 * null array or when any read throws, for example on an array that is too short, and logs the
 * stack trace; otherwise it returns true.
 */
using SOLVIZA.Module.ExternalModules;
using System;
using XmasCE.Conversion;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.CurrentClamp
{
    public struct CClampLiveData
    {
        public bool Diagnosis { get; private set; }
        public bool Original { get; private set; }
        public bool NormalMode { get; private set; }
        public byte Item { get; private set; }
        public float Value { get; private set; }
        public float RawValue { get; private set; }
        public bool ADError { get; private set; }
        public bool STM32Error { get; private set; }
        public float Stm32Temperature { get; private set; }
        public LivedataDiagnosis DiagnosisData { get; private set; }

        public static bool Parse(byte[] bytes, out CClampLiveData liveData)
		{
			liveData = default(CClampLiveData);
			if (bytes != null)
			{
				try
				{
					bool diagnosis = (bytes[0] & 0x01) == 0x01;
					bool original = (bytes[0] & 0x02) == 0x02;
                    // Byte 0 holds flags: 0x01 means diagnosis, 0x02 means a raw value follows,
                    // and 0x04 clear means normal mode. With 0x04 set, everything from offset 1
                    // goes to LivedataDiagnosis instead.
                    bool normalMode = (bytes[0] & 0x04) == 0x00;
					liveData.Diagnosis = diagnosis;
					liveData.Original = original;
                    liveData.NormalMode = normalMode;

					// Normal layout after byte 0 is the item byte, a 4-byte value, a 4-byte raw
					// value if original, a diagnosis byte if diagnosis, then a 4-byte temperature
					// if that byte has 0x08. Example: flags 0x03 put the value at 2, the raw value
					// at 6 and the diagnosis byte at 10.
					int shift = 1;
					if (normalMode)
					{
						liveData.Item = bytes[1];
						shift++;
						liveData.Value = IBitConverter.ToSingle(bytes, shift, false);
						shift += 4;
						if (original)
						{
							liveData.RawValue = IBitConverter.ToSingle(bytes, shift, false);
							shift += 4;
						}

						if (diagnosis)
						{
							bool adError = (bytes[shift] & 0x02) == 0x02;
							bool stm32Error = (bytes[shift] & 0x08) == 0x08;
							liveData.ADError = adError;
							liveData.STM32Error = stm32Error;
							shift++;
							if (stm32Error)
							{
								liveData.Stm32Temperature = IBitConverter.ToSingle(bytes, shift, false);
							}
						}
					}
					else
					{
                        liveData.DiagnosisData = new LivedataDiagnosis(bytes, shift);
					}
					return true;
				}
				catch (Exception ex)
				{
                    LogHelper.WriteDebug(typeof(CClampLiveData), ex.StackTrace);
				}
			}
			return false;
		}
    }
}
