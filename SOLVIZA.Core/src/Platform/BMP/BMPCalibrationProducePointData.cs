/*
 * Packs up to three reference/measured float pairs, a flag byte and a checksum into a fixed
 * 26-byte frame, and turns such a frame back into an object. The value constructors fill RefValues
 * and MeaValues, write them as 4-byte floats into bytes 0–11 and 12–23, put the flag at 24 and the
 * CRC8 result at 25. The parse methods read the same offsets and compare the stored checksum with
 * a freshly computed one. SetFlagFalse rewrites byte 24 and the checksum in place on an object
 * that already has Bytes.
 */
using System;
using SOLVIZA.Core.Foundation.Extension;
namespace SOLVIZA.Core.Platform.BMP {

    public class BMPCalibrationProducePointData {

        /// <summary>
        /// Frame length: 12 bytes of reference floats, 12 of measured floats, one flag byte and one
        /// checksum byte. The parse methods reject shorter arrays, and the checksum is computed
        /// with a count of BYTES_SIZE - 1.
        /// </summary>
        public const int BYTES_SIZE = 26;

        private float[] _RefValues;
        private float[] _MeaValues;
        private byte _Flag;
        private byte _Crc8;

        public float[] RefValues {
            get {
                return _RefValues;
            }
            private set {
                _RefValues = value;
            }
        }

        public float[] MeaValues {
            get {
                return _MeaValues;
            }
            private set {
                _MeaValues = value;
            }
        }

        public byte Flag {
            get {
                return _Flag;
            }
            private set {
                _Flag = value;
            }
        }

        public byte Crc8 {
            get {
                return _Crc8;
            }
            private set {
                _Crc8 = value;
            }
        }

        /// <summary>
        /// Holds the frame. The value constructors allocate a new array, while the parse methods
        /// keep the caller's array itself, so a later SetFlagFalse on a parsed object also writes
        /// into that array.
        /// </summary>
        byte[] bytes;
        public byte[] Bytes {
            get {

                return bytes;
            }
            private set {
                bytes = value;
            }
        }


        bool _isCrcOk;
        /// <summary>
        /// Result of the checksum comparison. Within this class only the parse methods assign it,
        /// so an object built from values reports false unless a caller sets it.
        /// </summary>
        public bool IsCrcOk {
            get {
                return _isCrcOk;
            }
            set {
                _isCrcOk = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default, with Bytes null; the parse methods start from this
        /// and fill the fields themselves. SetFlagFalse needs Bytes, so it cannot be called on an
        /// object left in this state.
        /// </summary>
        public BMPCalibrationProducePointData() {

        }

        /// <summary>
        /// Builds a full three-pair frame. Example: reference values 1, 2, 3 become bytes 0–3, 4–7
        /// and 8–11 in BitConverter's byte order, the measured values fill 12–23, byte 24 gets 0x3c
        /// and byte 25 gets the checksum.
        /// </summary>
        public BMPCalibrationProducePointData(float refValue1, float meaValue1, float refValue2, float meaValue2, float refValue3, float meaValue3) {
            this.RefValues = new float[] { refValue1, refValue2, refValue3 };
            this.MeaValues = new float[] { meaValue1, meaValue2, meaValue3 };
            this.Flag = 0x3c;
            this.Bytes = new byte[BYTES_SIZE];
            Array.Clear(this.Bytes, 0, this.Bytes.Length);
            byte[] ref_bytes = SingleArrayToBytes(this.RefValues);
            // Math.Min caps each block at 12 bytes, three floats, so a block never runs past its
            // 12-byte slot; with fewer values the rest of the slot stays zero.
            Buffer.BlockCopy(ref_bytes, 0, this.Bytes, 0, Math.Min(ref_bytes.Length, 12));
            byte[] mea_bytes = SingleArrayToBytes(this.MeaValues);
            Buffer.BlockCopy(mea_bytes, 0, this.Bytes, 12, Math.Min(mea_bytes.Length, 12));
            this.Bytes[24] = this.Flag;
            // Order matters: the flag must already be in byte 24 when the checksum is computed,
            // and byte 25 is written only afterwards.
            this.Crc8 = CRC8.Calculate(this.Bytes, this.Bytes.Length - 1);
            this.Bytes[25] = this.Crc8;
        }

        /// <summary>
        /// Two-pair form: the floats land at 0–7 and 12–19, while 8–11 and 20–23 stay zero, so
        /// ParseToMulit on this frame yields 0 as the third reference and third measured value.
        /// </summary>
        public BMPCalibrationProducePointData(float refValue1, float meaValue1, float refValue2, float meaValue2) {
            this.RefValues = new float[2] { refValue1, refValue2 };
            this.MeaValues = new float[2] { meaValue1, meaValue2 };
            this.Flag = 0x3c;
            this.Bytes = new byte[BYTES_SIZE];
            Array.Clear(this.Bytes, 0, this.Bytes.Length);
            byte[] ref_bytes = SingleArrayToBytes(this.RefValues);
            Buffer.BlockCopy(ref_bytes, 0, this.Bytes, 0, Math.Min(ref_bytes.Length, 12));
            byte[] mea_bytes = SingleArrayToBytes(this.MeaValues);
            Buffer.BlockCopy(mea_bytes, 0, this.Bytes, 12, Math.Min(mea_bytes.Length, 12));
            this.Bytes[24] = this.Flag;
            this.Crc8 = CRC8.Calculate(this.Bytes, this.Bytes.Length - 1);
            this.Bytes[25] = this.Crc8;
        }

        /// <summary>
        /// One-pair form: only bytes 0–3 and 12–15 carry values, which are exactly the two that
        /// ParseToSingle reads.
        /// </summary>
        public BMPCalibrationProducePointData(float refValue1, float meaValue1) {
            this.RefValues = new float[1] { refValue1 };
            this.MeaValues = new float[1] { meaValue1 };
            this.Flag = 0x3c;
            this.Bytes = new byte[BYTES_SIZE];
            Array.Clear(this.Bytes, 0, this.Bytes.Length);
            byte[] ref_bytes = SingleArrayToBytes(this.RefValues);
            Buffer.BlockCopy(ref_bytes, 0, this.Bytes, 0, Math.Min(ref_bytes.Length, 12));
            byte[] mea_bytes = SingleArrayToBytes(this.MeaValues);
            Buffer.BlockCopy(mea_bytes, 0, this.Bytes, 12, Math.Min(mea_bytes.Length, 12));
            this.Bytes[24] = this.Flag;
            this.Crc8 = CRC8.Calculate(this.Bytes, this.Bytes.Length - 1);
            this.Bytes[25] = this.Crc8;
        }

        /// <summary>
        /// Clears the flag to 0x00 and recomputes the checksum from the updated frame through
        /// CalculateCRC8, so byte 25 again matches bytes 0–24. Bytes must already exist, or the
        /// write to index 24 throws NullReferenceException.
        /// </summary>
        public void SetFlagFalse() {
            this.Flag = 0x00;
            this.Bytes[24] = this.Flag;
            this.Crc8 = CalculateCRC8(this);
            this.Bytes[25] = this.Crc8;
        }

        /// <summary>
        /// Serialises each float as 4 bytes in BitConverter's byte order, which follows the
        /// machine's endianness, so three values give 12 bytes. A null array yields an empty
        /// result, and the constructors then copy nothing.
        /// </summary>
        static byte[] SingleArrayToBytes(float[] values) {
            if (values == null) {
                return new byte[0];
            } else {
                byte[] bytes = new byte[values.Length * 4];
                for (int i = 0; i < values.Length; i++) {
                    byte[] lbytes = BitConverter.GetBytes(values[i]);
                    Buffer.BlockCopy(lbytes, 0, bytes, i * 4, lbytes.Length);
                }
                return bytes;
            }
        }

        /// <summary>
        /// 计算数据的CRC8值，用于数据校对
        /// </summary>
        /// <param name="caliData"></param>
        /// <returns></returns>
        public static byte CalculateCRC8(BMPCalibrationProducePointData caliData) {
            // Returns 0x00 when there is no object or no frame. Otherwise CRC8.Calculate is called
            // with the frame and a count of BYTES_SIZE - 1 (25), the same count the constructors
            // use.
            if (caliData != null && caliData.Bytes != null)
                return CRC8.Calculate(caliData.Bytes, BYTES_SIZE - 1);
            return 0x00;
        }

        /// <summary>
        /// Reads all three pairs, whatever the frame was built from. Returns null for a null or
        /// too-short array; a longer array is accepted, and the reads ignore anything past index
        /// 25.
        /// </summary>
        public static BMPCalibrationProducePointData ParseToMulit(byte[] bytes) {
            if (bytes == null || bytes.Length < BYTES_SIZE)
                return null;
            BMPCalibrationProducePointData data = new BMPCalibrationProducePointData();
            data.Bytes = bytes;
            data.RefValues = new float[3];
            data.RefValues[0] = BitConverter.ToSingle(bytes, 0);
            data.RefValues[1] = BitConverter.ToSingle(bytes, 4);
            data.RefValues[2] = BitConverter.ToSingle(bytes, 8);
            data.MeaValues = new float[3];
            data.MeaValues[0] = BitConverter.ToSingle(bytes, 12);
            data.MeaValues[1] = BitConverter.ToSingle(bytes, 16);
            data.MeaValues[2] = BitConverter.ToSingle(bytes, 20);
            data.Flag = bytes[24];
            data.Crc8 = bytes[25];
            // The stored byte 25 is compared with a fresh calculation over the same frame. A
            // mismatch still returns the object, only with IsCrcOk false, so callers must check
            // that flag.
            data.IsCrcOk = CalculateCRC8(data) == data.Crc8;
            return data;
        }

        /// <summary>
        /// Reads only the first reference value and the first measured value. The CRC check still
        /// spans bytes 0..24.
        /// </summary>
        public static BMPCalibrationProducePointData ParseToSingle(byte[] bytes) {
            if (bytes == null || bytes.Length < BYTES_SIZE)
                return null;
            BMPCalibrationProducePointData data = new BMPCalibrationProducePointData();
            data.Bytes = bytes;
            data.RefValues = new float[1];
            data.RefValues[0] = BitConverter.ToSingle(bytes, 0);
            data.MeaValues = new float[1];
            // The measured value comes from offset 12, the start of the measured block, not from
            // offset 4.
            data.MeaValues[0] = BitConverter.ToSingle(bytes, 12);
            data.Flag = bytes[24];
            data.Crc8 = bytes[25];
            data.IsCrcOk = CalculateCRC8(data) == data.Crc8;
            return data;
        }
    }
}
