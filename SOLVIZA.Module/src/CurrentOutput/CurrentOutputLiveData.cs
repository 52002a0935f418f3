/*
 * Decodes the live-data block of a current output into an immutable struct, whose properties are
 * written only inside Parse. Byte 0 holds mode flags that decide which fields follow and at which
 * offsets; Parse walks the rest of the block with a running index. In normal mode it reads the
 * source item, value, optional slope fields and optional diagnosis status in order. Otherwise the
 * block from byte 1 onward goes to LivedataDiagnosis.
 */
using XmasCE.Conversion;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using System.IO.Ports;
using SOLVIZA.Module.CurrentOutput;

namespace SOLVIZA.Module.CurrentOutput
{
     public struct CurrentOutPutLiveData
     {

         public bool Diagnosis { get; private set; }

         public SOLVIZA.Module.ExternalModules.LivedataDiagnosis DiagnosisData { get; private set; }

         public SourceType SourceType { get; private set; }

         public bool NormalMode { get; private set; }

         public byte SourceItem { get; private set; }

         public float SourceValue { get; private set; }

         public byte SlopeStage { get; private set; }

         public byte SlopeState { get; private set; }

         public uint SlopeCount { get; private set; }

         public bool Power24VError { get; private set; }

         public bool STM32Error { get; private set; }

         public float Stm32Temperature { get; private set; }

         /// <summary>
         /// Returns false for a null array or when any read throws, for example on a block too
         /// short for the fields its flags call for; properties already written before the
         /// exception keep their values in liveData.
         /// </summary>
         public static bool Parse(byte[] bytes, out CurrentOutPutLiveData liveData)
     {
             liveData = default(CurrentOutPutLiveData);

         if (bytes != null)
         {
             try
             {
                         // Flag byte: bit 0 set means diagnosis data follows, bit 1 set means
                         // slope source, and bit 2 clear means normal mode, so 0x03 is normal mode
                         // with slope and diagnosis.
                         bool diagnosis = (bytes[0] & (byte)0x01) == (byte)0x01;

                         bool sourceType = (bytes[0] & (byte)0x02) == (byte)0x02;

                         bool normalMode = (bytes[0] & (byte)0x04) == (byte)0x00;

                         liveData.Diagnosis = diagnosis;
                         liveData.SourceType = sourceType ? SourceType.Slope : SourceType.Const;
                         liveData.NormalMode = normalMode;

                         // Fields after the flag byte start at offset 1, and each read below
                         // advances the index by that field's size so the next offset depends on
                         // the flags.
                         int index = 0x01;

                         // Normal模式
                         if (normalMode)
                         {
                             liveData.SourceItem = bytes[index];

                             index++;

                             if (!sourceType)
                             {
                                 // Const source: item byte plus a 4-byte float, so with flag byte
                                 // 0x00 the block needs 6 bytes and the index ends at 6.
                                 liveData.SourceValue = IBitConverter.ToSingle(bytes, index, false);
                                 index += 4;
                             }
                             else
                             {
                                 liveData.SourceValue = IBitConverter.ToSingle(bytes, index, false);
                                 index += 4;

                                 // One byte packs two values: 0x35 gives stage 3 from the high
                                 // nibble and state 5 from the low nibble.
                                 liveData.SlopeStage = (byte)((bytes[index] & 0xF0) >> 4);
                                 liveData.SlopeState = (byte)(bytes[index] & 0x0F);

                                 index++;

                                 // With flag byte 0x02 the layout is item at 1, value at 2–5,
                                 // stage/state at 6 and count at 7–10, leaving the index at 11.
                                 liveData.SlopeCount = IBitConverter.ToUInt32(bytes, index, false);

                                 index += 4;
                             }

                             // Diagnosis模式
                             if (diagnosis)
                             {

                                 // Status byte: bit 1 reports a 24 V error and bit 3 an STM32
                                 // error; other bits are ignored.
                                 bool power24VError = (bytes[index] & (byte)0x02) == (byte)0x02;
                                 bool stm32Error = (bytes[index] & (byte)0x08) == (byte)0x08;

                                 liveData.Power24VError = power24VError;
                                 liveData.STM32Error = stm32Error;

                                 index++;

                                 // The temperature float is present only when the STM32 error bit
                                 // is set, so it occupies the four bytes right after the status
                                 // byte.
                                 if (stm32Error)
                                 {
                                     liveData.Stm32Temperature = IBitConverter.ToSingle(bytes, index, false);
                                 }

                             }
                         }
                         else
                         {
                             // Non-normal mode skips every field above and hands the whole block
                             // from offset 1 to LivedataDiagnosis, leaving the other properties at
                             // their defaults.
                             liveData.DiagnosisData = new SOLVIZA.Module.ExternalModules.LivedataDiagnosis(bytes, index);
                         }

                         return true;
             }
             catch
             {
                 return false;
             }
         }
         else return false;
     }

     }
}
