/*
 * Decodes one live-data diagnosis block of 24 bytes: eight status bytes followed by four 4-byte
 * floats. The constructor copies the status bytes and reads the floats in order. The boolean
 * properties then test single bits of the copied bytes, and the float properties return the stored
 * readings.
 */
using System;
using XmasCE.Conversion;

namespace SOLVIZA.Module.ExternalModules {
    public struct LivedataDiagnosis {

        #region Private

        private byte[] _diagnosisBytes;
        private float _STM32_TMP;
        private float _AD_PWR;
        private float _AD_REF;
        private float _D_3V;

        /// <summary>
        /// Falls back to eight zero bytes when the field is null, as in default(LivedataDiagnosis),
        /// so every flag then reads false.
        /// </summary>
        byte[] DiagnosisBytes { get => _diagnosisBytes ?? (_diagnosisBytes = new byte[8]); }
        #endregion

        #region Properties

        /// <summary>
        /// The byte 2 flags use its five low bits; for example, byte 2 = 0x11 sets only
        /// AD1_SPI_CRC_ERR and AD1_TMP_ERR.
        /// </summary>
        public bool AD1_SPI_CRC_ERR => (DiagnosisBytes[2] & 0b010000) == 0b010000;

        public bool AD1_REF_DET_ERR => (DiagnosisBytes[2] & 0b001000) == 0b001000;

        public bool AD1_DLDO_PSM_ERR => (DiagnosisBytes[2] & 0b000100) == 0b000100;

        public bool AD1_ALDO_PSM_ERR => (DiagnosisBytes[2] & 0b000010) == 0b000010;

        public bool AD1_TMP_ERR => (DiagnosisBytes[2] & 0b000001) == 0b000001;

        public bool TMP117_1_ERR => (DiagnosisBytes[6] & 0b10000000) == 0b10000000;

        /// <summary>
        /// The byte 7 flags read bits 6, 2, 1 and 0; for example, 0x41 makes Stm32_TMP_ERR and
        /// AD_PWR_ERR true.
        /// </summary>
        public bool Stm32_TMP_ERR => (DiagnosisBytes[7] & 0b01000000) == 0b01000000;

        public bool D_3V_ERR => (DiagnosisBytes[7] & 0b00000100) == 0b00000100;

        public bool AD_REF_ERR => (DiagnosisBytes[7] & 0b00000010) == 0b00000010;

        public bool AD_PWR_ERR => (DiagnosisBytes[7] & 0b00000001) == 0b00000001;

        public float STM32_TMP => _STM32_TMP;

        public float AD_PWR => _AD_PWR;

        public float AD_REF => _AD_REF;

        public float D_3V => _D_3V;


        #endregion

        public override string ToString() {
            return BitConverter.ToString(DiagnosisBytes);
        }

        public LivedataDiagnosis(byte[] bytes, int startIndex) {
            // NaN marks the readings as absent when the buffer is too short, while a default
            // struct holds 0 in them.
            _STM32_TMP = _D_3V =   _AD_REF =   _AD_PWR =   float.NaN;
            int diagnosisSize = 8;
            int diagnosisFloatSize = 4;
            _diagnosisBytes = new byte[diagnosisSize];

            // The length must be at least startIndex + 24, e.g. 24 bytes for startIndex 0.
            // Otherwise all flags stay false.
            if (bytes != null && bytes.Length >= startIndex + diagnosisSize + diagnosisFloatSize * 4) {
                for (int i = 0, j = startIndex; i >= 0 && i < diagnosisSize; i++, j++) {
                    _diagnosisBytes[i] = bytes[j];
                }
                // The floats follow the status bytes at startIndex+8, +12, +16 and +20, in this
                // fixed order.
                startIndex += diagnosisSize;
                _STM32_TMP = bytes.ToSingle(startIndex, false) ;

                startIndex += diagnosisFloatSize;
                _AD_PWR = bytes.ToSingle(startIndex, false);

                startIndex += diagnosisFloatSize;
                _AD_REF = bytes.ToSingle(startIndex, false);

                startIndex += diagnosisFloatSize;
                _D_3V = bytes.ToSingle(startIndex, false);
            }
        }
    }
}
