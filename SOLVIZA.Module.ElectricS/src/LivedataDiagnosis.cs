/*
 * Decodes a block of eight flag bytes followed by four floats, which are exposed as STM32_TMP,
 * AD_PWR, AD_REF and D_3V. The constructor copies these from startIndex when the buffer is long
 * enough. The boolean properties each test one bit of byte 2, 6 or 7. A default instance has every
 * flag false and every reading 0. One built from null or too short a buffer has every flag false
 * and every reading NaN.
 */
using System;

namespace SOLVIZA.Module.ElectricS
{
    public struct LivedataDiagnosis
    {
        private byte[] _diagnosisBytes;
        private float _STM32_TMP;
        private float _AD_PWR;
        private float _AD_REF;
        private float _D_3V;

        /// <summary>
        /// Allocates eight zero bytes on first use, so a default struct, whose array is null, reads
        /// every flag as false.
        /// </summary>
        private byte[] DiagnosisBytes { get { if (_diagnosisBytes == null) _diagnosisBytes = new byte[8]; return _diagnosisBytes; } }

        /// <summary>
        /// Byte 2 holds five flags in bits 4 down to 0. For example, 0x12 sets AD1_SPI_CRC_ERR and
        /// AD1_ALDO_PSM_ERR.
        /// </summary>
        public bool AD1_SPI_CRC_ERR { get { return (DiagnosisBytes[2] & 0x10) == 0x10; } }
        public bool AD1_REF_DET_ERR { get { return (DiagnosisBytes[2] & 0x8) == 0x8; } }
        public bool AD1_DLDO_PSM_ERR { get { return (DiagnosisBytes[2] & 0x4) == 0x4; } }
        public bool AD1_ALDO_PSM_ERR { get { return (DiagnosisBytes[2] & 0x2) == 0x2; } }
        public bool AD1_TMP_ERR { get { return (DiagnosisBytes[2] & 0x1) == 0x1; } }

        /// <summary>
        /// Only the top bit of byte 6 is used.
        /// </summary>
        public bool TMP117_1_ERR { get { return (DiagnosisBytes[6] & 0x80) == 0x80; } }

        /// <summary>
        /// Byte 7 uses bits 6, 2, 1 and 0. For example, 0x43 sets Stm32_TMP_ERR, AD_REF_ERR and
        /// AD_PWR_ERR.
        /// </summary>
        public bool Stm32_TMP_ERR { get { return (DiagnosisBytes[7] & 0x40) == 0x40; } }
        public bool D_3V_ERR { get { return (DiagnosisBytes[7] & 0x4) == 0x4; } }
        public bool AD_REF_ERR { get { return (DiagnosisBytes[7] & 0x2) == 0x2; } }
        public bool AD_PWR_ERR { get { return (DiagnosisBytes[7] & 0x1) == 0x1; } }

        public float STM32_TMP { get { return _STM32_TMP; } }
        public float AD_PWR { get { return _AD_PWR; } }
        public float AD_REF { get { return _AD_REF; } }
        public float D_3V { get { return _D_3V; } }

        public override string ToString()
        {
            // Hyphen-separated hex of the eight flag bytes, for example 00-00-10-00-00-00-00-00.
            return BitConverter.ToString(DiagnosisBytes);
        }

        public LivedataDiagnosis(byte[] bytes, int startIndex)
        {
            _STM32_TMP = _AD_PWR = _AD_REF = _D_3V = float.NaN;

            int DiagnosisLen = 8;
            int floatByteLen = 4;

            _diagnosisBytes = new byte[DiagnosisLen];
            // With startIndex 0, the buffer must hold at least 24 bytes. Otherwise the flags stay
            // zero and the readings stay NaN.
            if (bytes != null && bytes.Length >= (startIndex + DiagnosisLen + 4 * floatByteLen))
            {
                for (int i = 0, sourceIndex = startIndex; i >= 0 && i < DiagnosisLen; i++, sourceIndex++)
                    _diagnosisBytes[i] = bytes[sourceIndex];
                // The floats sit right after the flags, at startIndex plus 8, 12, 16 and 20. Each
                // is four bytes read by IBitConverter.ToSingle.
                startIndex += DiagnosisLen;

                _STM32_TMP = XmasCE.Conversion.IBitConverter.ToSingle(bytes, startIndex, false);
                startIndex += floatByteLen;
                _AD_PWR = XmasCE.Conversion.IBitConverter.ToSingle(bytes, startIndex, false);
                startIndex += floatByteLen;
                _AD_REF = XmasCE.Conversion.IBitConverter.ToSingle(bytes, startIndex, false);
                startIndex += floatByteLen;
                _D_3V = XmasCE.Conversion.IBitConverter.ToSingle(bytes, startIndex, false);
            }
        }
    }

}
