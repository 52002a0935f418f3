/*
 * Decodes a 24-byte diagnostic block from device live data into eight status bytes and four
 * single-precision readings. The constructor copies the status bytes and reads the floats that
 * follow. When the input is null or too short, every reading stays NaN and every status byte stays
 * zero. The error flags are fixed bit tests on the status bytes.
 */
using System;
using XmasCE.Conversion;

namespace SOLVIZA.Module.ElectricM
{
    public struct LivedataDiagnosis
    {
        byte[] _diagnosisBytes;
        float _STM32_TMP;
        float _AD_PWR;
        float _AD_REF;
        float _D_3V;

        /// <summary>
        /// A default struct value has no array, so the getter supplies eight zero bytes and the
        /// flags read false instead of throwing.
        /// </summary>
        byte[] DiagnosisBytes
        {
            get
            {
                if (_diagnosisBytes == null)
                {
                    _diagnosisBytes = new byte[8];
                }
                return _diagnosisBytes;
            }
        }

        /// <summary>
        /// Byte 2 flags use bits 0 to 4; e.g. byte 2 equal to 0x11 sets AD1_SPI_CRC_ERR and
        /// AD1_TMP_ERR.
        /// </summary>
        public bool AD1_SPI_CRC_ERR
        {
            get
            {
                return (DiagnosisBytes[2] & 16) == 16;
            }
        }

        public bool AD1_REF_DET_ERR
        {
            get
            {
                return (DiagnosisBytes[2] & 8) == 8;
            }
        }

        public bool AD1_DLDO_PSM_ERR
        {
            get
            {
                return (DiagnosisBytes[2] & 4) == 4;
            }
        }

        public bool AD1_ALDO_PSM_ERR
        {
            get
            {
                return (DiagnosisBytes[2] & 2) == 2;
            }
        }

        public bool AD1_TMP_ERR
        {
            get
            {
                return (DiagnosisBytes[2] & 1) == 1;
            }
        }

        public bool TMP117_1_ERR
        {
            get
            {
                return (DiagnosisBytes[6] & 128) == 128;
            }
        }

        /// <summary>
        /// Byte 7 flags: e.g. 0x45 sets Stm32_TMP_ERR, D_3V_ERR and AD_PWR_ERR but not AD_REF_ERR.
        /// </summary>
        public bool Stm32_TMP_ERR
        {
            get
            {
                return (DiagnosisBytes[7] & 64) == 64;
            }
        }

        public bool D_3V_ERR
        {
            get
            {
                return (DiagnosisBytes[7] & 4) == 4;
            }
        }

        public bool AD_REF_ERR
        {
            get
            {
                return (DiagnosisBytes[7] & 2) == 2;
            }
        }

        public bool AD_PWR_ERR
        {
            get
            {
                return (DiagnosisBytes[7] & 1) == 1;
            }
        }

        public float STM32_TMP
        {
            get
            {
                return _STM32_TMP;
            }
        }

        public float AD_PWR
        {
            get
            {
                return _AD_PWR;
            }
        }

        public float AD_REF
        {
            get
            {
                return _AD_REF;
            }
        }

        public float D_3V
        {
            get
            {
                return _D_3V;
            }
        }

        public override string ToString()
        {
            // Hex pairs joined by dashes, e.g. 00-00-1F-00-00-00-80-45.
            return BitConverter.ToString(DiagnosisBytes);
        }

        public LivedataDiagnosis(byte[] bytes, int startIndex)
        {
            // NaN marks readings that were not decoded.
            _D_3V = _AD_REF = _AD_PWR = _STM32_TMP = float.NaN;
            const int diagnosisCount = 8;
            const int floatCount = 4;
            _diagnosisBytes = new byte[diagnosisCount];
            // Requires at least startIndex + 24 bytes. Example: startIndex 3 needs at
            // least 27 bytes, of which 24 are read.
            if (bytes != null && bytes.Length >= startIndex + diagnosisCount + floatCount * 4)
            {
                // Copies the eight status bytes unchanged.
                for (int i = 0, j = startIndex; i >= 0 && i < diagnosisCount; i++, j++)
                {
                    _diagnosisBytes[i] = bytes[j];
                }
                // The floats follow at startIndex plus 8, 12, 16 and 20, e.g. offsets 8, 12, 16
                // and 20 for startIndex 0.
                startIndex += diagnosisCount;
                _STM32_TMP = IBitConverter.ToSingle(bytes, startIndex, false);
                startIndex += 4;
                _AD_PWR = IBitConverter.ToSingle(bytes, startIndex, false);
                startIndex += 4;
                _AD_REF = IBitConverter.ToSingle(bytes, startIndex, false);
                startIndex += 4;
                _D_3V = IBitConverter.ToSingle(bytes, startIndex, false);

            }
        }
    }
}
