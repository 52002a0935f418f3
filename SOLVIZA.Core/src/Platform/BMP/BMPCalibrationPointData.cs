/*
 * Holds one stored calibration record and its fixed 33-byte EEPROM image. The public constructors
 * build the image from one or two reference/measured float pairs and a date. ParseToMulit and
 * ParseToSingle rebuild an object around bytes read back and keep that same array. Layout: byte 0
 * flag, 1 data flag, 2 point count, 3 reserved, 4–15 reference floats, 16–27 measured floats,
 * 28–29 year high byte first, 30 month, 31 day, 32 CRC8 over bytes 0–31. BMP388 writes Bytes to
 * the EEPROM and reads RefValues, MeaValues, Flag, DataFlag and IsCrcOk to decide whether a record
 * applies.
 */
using SOLVIZA.Core.Foundation.Extension;
using System;
using XmasCE.Application.Core;

namespace SOLVIZA.Core.Platform.BMP
{
    /// <summary>
    /// BMP388双点校校准系数定义,有三种校准数据
    /// 1：产品级校准参数
    /// </summary>
    public class BMPCalibrationPointData
    {
        #region Fields
        /// <summary>
        /// FLAG_OK for a valid record, set to 0 by SetFlagFalse; only images whose byte 0 is
        /// FLAG_OK can be parsed back.
        /// </summary>
        private byte _Flag; //0x3c OK/0x00 Fail
        private byte _dataFlag;//0x00清除 0x01 produce 0x02 user
        private byte count;
        private float[] _RefValues;
        private float[] _MeaValues;
        private Int16 year;
        private byte month;
        private byte day;
        private byte _Crc8;

        /// <summary>
        /// The EEPROM image. For a parsed record this is the caller's array itself, so SetFlagFalse
        /// also changes that buffer.
        /// </summary>
        private byte[] _Bytes;
        /// <summary>
        /// Set only by the parsers, by comparing byte 32 with a fresh CRC. Constructed records
        /// leave it false even though their CRC is written.
        /// </summary>
        private bool _IsCrcOk = false;
        #endregion
        #region Properties
        public byte Flag
        {
            get { return _Flag; }
            private set { _Flag = value; }
        }
        public byte DataFlag
        {
            get { return _dataFlag; }
            private set { _dataFlag = value; }
        }
        public float[] RefValues
        {
            get { return _RefValues; }
            private set { _RefValues = value; }
        }
        public float[] MeaValues
        {
            get { return _MeaValues; }
            private set { _MeaValues = value; }
        }
        public byte Crc8
        {
            get { return _Crc8; }
            private set { _Crc8 = value; }
        }
        public byte[] Bytes
        {
            get { return _Bytes; }
            private set { _Bytes = value; }
        }
        public bool IsCrcOk
        {
            get { return _IsCrcOk; }
            set { _IsCrcOk = value; }
        }
        #endregion

        /// <summary>
        /// Fixed image size: reads use it as the byte count, and the CRC covers every byte but the
        /// last.
        /// </summary>
        public const int BYTES_SIZE = 33;
        public const byte FLAG_OK = 0x3c;
        private byte reserve = 0x00;
        private BMPCalibrationPointData()
        {
        }

        public BMPCalibrationPointData(
            bool isUser,
            float refValue1, float meaValue1, float refValue2, float meaValue2,
            DateTime dateTime)
        {
            // Two pairs fill 8 of the 12 bytes at offsets 4 and 16; the rest stay zero from
            // Array.Clear.
            RefValues = new float[2] { refValue1, refValue2 };
            MeaValues = new float[2] { meaValue1, meaValue2 };

            Flag = FLAG_OK;
            Bytes = new byte[BYTES_SIZE];
            Array.Clear(Bytes, 0, Bytes.Length);
            Bytes[0] = Flag;
            Bytes[1] = _dataFlag = (isUser ? (byte)0x02 : (byte)0x01);
            Bytes[2] = count = 0x02;
            Bytes[3] = reserve;
            // 单片机为大端模式，win 为小端模式...
            var refData = SingleArrayToBytes(RefValues);
            // Math.Min caps each block at 12 bytes, room for three floats.
            Buffer.BlockCopy(refData, 0, Bytes, 4, Math.Min(refData.Length, 12)); //RefValues
            var meaData = SingleArrayToBytes(MeaValues);
            Buffer.BlockCopy(meaData, 0, Bytes, 16, Math.Min(meaData.Length, 12)); //MeaValues
            year = Convert.ToInt16(dateTime.Year);
            // The year goes in high byte first, unlike the floats, which use BitConverter's host
            // byte order.
            Bytes[28] = (byte)(year >> 8);
            Bytes[29] = (byte)year;
            Bytes[30] = month = Convert.ToByte(dateTime.Month);
            Bytes[31] = day = Convert.ToByte(dateTime.Day);
            // The CRC covers bytes 0–31 and is stored in the last byte, the same range that
            // CalculateCRC8 and the parsers check.
            Crc8 = CRC8.Calculate(Bytes, Bytes.Length - 1);
            Bytes[32] = Crc8;
        }

        public BMPCalibrationPointData(
            bool isUser,
            float refValue1, float meaValue1,
            DateTime dateTime)
        {
            // The single-pair form: only bytes 4–7 and 16–19 carry values, and the image is
            // otherwise built as in the two-pair constructor.
            RefValues = new float[1] { refValue1 };
            MeaValues = new float[1] { meaValue1 };

            Flag = FLAG_OK;
            Bytes = new byte[BYTES_SIZE];
            Array.Clear(Bytes, 0, Bytes.Length);
            Bytes[0] = Flag;
            Bytes[1] = _dataFlag = (isUser ? (byte)0x02 : (byte)0x01);
            Bytes[2] = count = 0x01;
            Bytes[3] = reserve;
            // 单片机为大端模式，win 为小端模式...
            var refData = SingleArrayToBytes(RefValues);
            Buffer.BlockCopy(refData, 0, Bytes, 4, Math.Min(refData.Length, 12)); //RefValues
            var meaData = SingleArrayToBytes(MeaValues);
            Buffer.BlockCopy(meaData, 0, Bytes, 16, Math.Min(meaData.Length, 12)); //MeaValues
            year = Convert.ToInt16(dateTime.Year);
            Bytes[28] = (byte)(year >> 8);
            Bytes[29] = (byte)year;
            Bytes[30] = month = Convert.ToByte(dateTime.Month);
            Bytes[31] = day = Convert.ToByte(dateTime.Day);
            Crc8 = CRC8.Calculate(Bytes, Bytes.Length - 1);
            Bytes[32] = Crc8;
        }

        /// <summary>
        /// 将校准数据标志置为无效
        /// </summary>
        public void SetFlagFalse()
        {
            //=0处为flag
            Flag = 0x00;
            // Only the in-memory image changes. The CRC is recomputed to match, and once written
            // back the record is refused by both parsers, because byte 0 is no longer FLAG_OK.
            Bytes[0] = Flag;
            Crc8 = CalculateCRC8(this);
            Bytes[32] = Crc8;
        }

        /// <summary>
        /// 单精度浮点数转换为4字节的小端模式字节组
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        static byte[] SingleArrayToBytes(float[] values)
        {
            if (values == null) return new byte[0];
            // Each float takes sizeof(float)=4 bytes in host order, so two values give 8 bytes;
            // null gives an empty array.
            var bytes = new byte[values.Length * sizeof(float)];
            for (int i = 0; i < values.Length; ++i)
            {
                var iBytes = BitConverter.GetBytes(values[i]);
                Buffer.BlockCopy(iBytes, 0, bytes, i * sizeof(float), iBytes.Length);
            }
            return bytes;
        }

        /// <summary>
        /// 用多项式 x8+x2+x+1 计算CRC8
        /// </summary>
        /// <param name="caliData"></param>
        /// <returns></returns>
        static public byte CalculateCRC8(BMPCalibrationPointData caliData)
        {
            if (caliData == null || caliData.Bytes == null) return 0;
            // Always covers the first BYTES_SIZE - 1 = 32 bytes, the range the constructors
            // compute the CRC over.
            return CRC8.Calculate(caliData.Bytes, BYTES_SIZE - 1);
        }

        /// <summary>
        /// 从字节组转化为校准数据
        /// 多点校准
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        static public BMPCalibrationPointData ParseToMulit(byte[] bytes)
        {
            // Short data or a first byte other than FLAG_OK gives null. A CRC mismatch does not:
            // it only sets IsCrcOk false. Two pairs are read whatever the count byte holds.
            if (bytes == null || bytes.Length < BYTES_SIZE || bytes[0] != FLAG_OK) return null;
            var caliData = new BMPCalibrationPointData();
            caliData.Bytes = bytes;
            caliData.Flag = bytes[0];
            caliData._dataFlag = caliData.Bytes[1];
            caliData.count = caliData.Bytes[2];
            caliData.reserve = caliData.Bytes[3];
            //2个单精度浮点
            caliData.RefValues = new float[(2)];
            caliData.RefValues[0] = BitConverter.ToSingle(bytes, 4);
            caliData.RefValues[1] = BitConverter.ToSingle(bytes, 8);

            //2个单精度浮点(小端模式)
            caliData.MeaValues = new float[(2)];
            caliData.MeaValues[0] = BitConverter.ToSingle(bytes, 16);
            caliData.MeaValues[1] = BitConverter.ToSingle(bytes, 20);

            // The year is rebuilt high byte first from bytes 28–29.
            caliData.year = Convert.ToInt16(Convert.ToInt32(caliData.Bytes[28]) << 8 | caliData.Bytes[29]);
            caliData.month = caliData.Bytes[30];
            caliData.day = caliData.Bytes[31];
            caliData.Crc8 = bytes[32];
            caliData.IsCrcOk = CalculateCRC8(caliData) == caliData.Crc8;
            return caliData;
        }


        /// <summary>
        /// 从字节组转化为校准数据
        /// 单点校准
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        static public BMPCalibrationPointData ParseToSingle(byte[] bytes)
        {
            // The same checks as ParseToMulit, but only the first reference and measured floats
            // are read, at offsets 4 and 16.
            if (bytes == null || bytes.Length < BYTES_SIZE || bytes[0] != FLAG_OK) return null;
            var caliData = new BMPCalibrationPointData();
            caliData.Bytes = bytes;
            caliData.Flag = bytes[0];
            caliData._dataFlag = caliData.Bytes[1];
            caliData.count = caliData.Bytes[2];
            caliData.reserve = caliData.Bytes[3];
            //单精度浮点
            caliData.RefValues = new float[(1)];
            caliData.RefValues[0] = BitConverter.ToSingle(bytes, 4);

            //单精度浮点(小端模式)
            caliData.MeaValues = new float[(1)];
            caliData.MeaValues[0] = BitConverter.ToSingle(bytes, 16);

            caliData.year = Convert.ToInt16(Convert.ToInt32(caliData.Bytes[28]) << 8 | caliData.Bytes[29]);
            caliData.month = caliData.Bytes[30];
            caliData.day = caliData.Bytes[31];
            caliData.Crc8 = bytes[32];
            caliData.IsCrcOk = CalculateCRC8(caliData) == caliData.Crc8;
            return caliData;
        }
    }
}
