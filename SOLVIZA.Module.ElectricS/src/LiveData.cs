/*
 * Decodes a live-data frame into a LiveData value. The first byte holds flags. Bit 0 marks
 * diagnostic bytes, bit 1 selects Sensor or AI, a clear bit 2 means normal mode, and bit 3 marks a
 * clock value. In normal mode the fields follow at a moving offset. Otherwise the rest of the
 * frame is handed to LivedataDiagnosis.
 */
using System;
using SOLVIZA.Core;
using XmasCE.Conversion;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ElectricS
{
    /// <summary>
    /// 实时数据
    /// </summary>
    public struct LiveData
    {
        /// <summary>
        /// 是否有诊断数据
        /// </summary>
        public bool Diagnosis { get; private set; }

        /// <summary>
        /// 诊断实时数据
        /// </summary>
        public LivedataDiagnosis DiagnosisData { get; private set; }

        /// <summary>
        /// 输出件类型 开关标志0=电信号
        /// </summary>
        public SourceType SourceType { get; private set; }

        /// <summary>
        /// 工作模式标志 0=源    1=测
        /// </summary>
        public bool NormalMode { get; private set; }

        /// <summary>
        /// 是否存在时钟值
        /// </summary>
        public bool IsHasClockValue { get; private set; }

        /// <summary>
        /// 输出项
        /// </summary>
        public byte SourceItem { get; private set; }

        /// <summary>
        /// 输出值。数据类型 Float
        /// </summary>
        public float SourceValue { get; private set; }

        /// <summary>
        /// 当前时钟值。数据类型 Double
        /// </summary>
        public double ClockValue { get; private set; }


        /// <summary>
        /// 斜坡阶段
        /// </summary>
        public byte SlopeStage { get; private set; }

        /// <summary>
        /// 斜坡状态
        /// </summary>
        public byte SlopeState { get; private set; }

        /// <summary>
        /// 已输出斜坡个数
        /// </summary>
        public uint SlopeCount { get; private set; }

        /// <summary>
        /// AD有错误
        /// </summary>
        public bool ADError { get; private set; }

        /// <summary>
        /// Stm32有错误
        /// </summary>
        public bool STM32Error { get; private set; }

        /// <summary>
        /// Stm32温度
        /// </summary>
        public float Stm32Temperature { get; private set; }

        /// <summary>
        /// OE异常
        /// </summary>
        public LivedataException Exception { get; private set; }

        /// <summary>
        /// 解析十六进制
        /// </summary>
        public static bool Parse(byte[] bytes, out LiveData liveData)
        {
            // A null array returns false with a default value. If an exception occurs mid-parse,
            // for example on a frame that is too short, it is logged and false is returned. The
            // out value then keeps whatever fields were set before the failure.
            liveData = new LiveData();
            if (bytes != null)
            {
                try
                {
                    // Example: a flags byte of 0x09 sets bits 0 and 3. That means diagnostics
                    // present, AI source (bit 1 clear), normal mode (bit 2 clear), and a clock
                    // value present.
                    var diaFlag = (bytes[0] & 0x1) == 0x01;
                    var sourceType = (bytes[0] & 0x2) == 0x02;
                    var normalMode = (bytes[0] & 0x4) == 0;
                    var isClock = (bytes[0] & 0x8) == 0x08;
                    liveData.Diagnosis = diaFlag;
                    liveData.SourceType = sourceType ? SourceType.Sensor : SourceType.AI;
                    liveData.NormalMode = normalMode;
                    liveData.IsHasClockValue = isClock;
                    // The index starts after the flags byte and moves past each field as it is
                    // read. This makes later positions depend on which earlier fields were
                    // present.
                    int index = 1;
                    if (normalMode)
                    {
                        liveData.SourceItem = bytes[index++];
                        // AI layout after the item byte: a 4-byte float value, then an 8-byte
                        // double clock only if bit 3 is set. For 0x09 the diagnostic byte is
                        // therefore at offset 14, so the frame is 15 bytes.
                        if (!sourceType)
                        {
                            liveData.SourceValue = IBitConverter.ToSingle(bytes, index, false);
                            index += 4;

                            if (liveData.IsHasClockValue)
                            {
                                liveData.ClockValue = IBitConverter.ToDouble(bytes, index, false);
                                index += 8;
                            }
                        }
                        else
                        {
                            //斜坡阶段，斜坡状态，已输出斜坡个数
                            liveData.SourceValue = IBitConverter.ToSingle(bytes, index, false);
                            index += 4;

                            // A single byte holds two values: stage in the high nibble and state
                            // in the low nibble. For example, 0x21 gives stage 2 and state 1. The
                            // 4-byte count follows.
                            liveData.SlopeStage = (byte)((bytes[index] & 0xF0) >> 4);
                            liveData.SlopeState = (byte)(bytes[index] & 0x0F);
                            index += 1;
                            liveData.SlopeCount = IBitConverter.ToUInt32(bytes, index, false);
                            index += 4;
                        }

                        //diagnostic
                        if (diaFlag)
                        {
                            // Inside the diagnostic byte, bit 1 flags an AD error and bit 3 flags
                            // an STM32 error.
                            var adError = (bytes[index] & 0x2) == 0x2;
                            var stm32Error = (bytes[index] & 0x8) == 0x8;
                            liveData.ADError = adError;
                            liveData.STM32Error = stm32Error;
                            index += 1;

                            // The 4-byte temperature float is read only when the STM32 error bit
                            // is set. Otherwise it stays zero.
                            if (stm32Error)
                            {
                                liveData.Stm32Temperature = IBitConverter.ToSingle(bytes, index, false);
                            }
                        }
                    }
                    else
                    {
                        // When not in normal mode, LivedataDiagnosis reads from offset 1, and none
                        // of the normal-mode fields are set.
                        liveData.DiagnosisData = new LivedataDiagnosis(bytes, index);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteDebug(typeof(LiveData), ex.StackTrace);
                    return false;
                }
            }
            return false;
        }
    }
}
