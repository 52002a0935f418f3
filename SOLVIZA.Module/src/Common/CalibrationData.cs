/*
 * Holds one calibration record: an item id, a data type, a point count, paired calibration and
 * actual values stored as floats, and a date. It converts that record to and from telegram blocks
 * in two layouts. The general layout starts with itemID, dataType and count. The linear-correction
 * layout starts with itemID and count only, and its decoder sets the data type to
 * LFrameType.LinearCorrect. Both layouts then carry count calibration floats, then count actual
 * floats, each converted by IBitConverter with the flag false, and end with a two-byte big-endian
 * year, a month and a day. The decoders return null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XmasCE.Conversion;

namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// 校准数据
    /// </summary>
    public class CalibrationData
    {
        private byte _itemID;
        /// <summary>
        /// 校准项目ID
        /// </summary>
        public byte ItemID
        {
            get { return _itemID; }
            set { _itemID = value; }
        }

        private byte _dataType;
        /// <summary>
        /// 校准数据类型
        /// </summary>
        public byte DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        private byte _pointCount;
        /// <summary>
        /// 校准点数量
        /// </summary>
        public byte PointCount
        {
            get { return _pointCount; }
            set { _pointCount = value; }
        }

        /// <summary>
        /// The arrays are stored by reference as given. PointCount is kept separately, and the
        /// encoders read only the first PointCount entries.
        /// </summary>
        private float[] _calibrationPoints;
        /// <summary>
        /// 校准点数据
        /// </summary>
        public float[] CalibrationPoints
        {
            get { return _calibrationPoints; }
            set { _calibrationPoints = value; }
        }

        private float[] _actualsPoints;
        /// <summary>
        /// 实际标准数据
        /// </summary>
        public float[] ActualsPoints
        {
            get { return _actualsPoints; }
            set { _actualsPoints = value; }
        }

        private DateTime _calibrationDate;
        /// <summary>
        /// 校准日期
        /// </summary>
        public DateTime CalibrationDate
        {
            get { return _calibrationDate; }
            set { _calibrationDate = value; }
        }

        /// <summary>
        /// 实例化校准数据
        /// </summary>
        /// <param name="itemID">测量项目</param>
        /// <param name="dataType">校准数据类型</param>
        /// <param name="count">校准数量</param>
        /// <param name="caliPoints">校准点数据</param>
        /// <param name="standardPoints">实际数据</param>
        /// <param name="caliDate">校准日期</param>
        public CalibrationData(byte itemID, byte dataType, byte count, float[] caliPoints, float[] standardPoints, DateTime caliDate)
        {
            _itemID = itemID;
            _dataType = dataType;
            _pointCount = count;
            _calibrationPoints = caliPoints;
            _actualsPoints = standardPoints;
            _calibrationDate = caliDate;
        }

        /// <summary>
        /// Converts each double with NumericConverter.ConvertToFloat. A null array makes Select
        /// throw ArgumentNullException.
        /// </summary>
        public CalibrationData(byte itemID, byte dataType, byte count, double[] caliPoints, double[] standardPoints, DateTime caliDate)
        {
            _itemID = itemID;
            _dataType = dataType;
            _pointCount = count;
            _calibrationPoints = caliPoints.Select(i => XmasCE.Conversion.NumericConverter.ConvertToFloat(i)).ToArray();
            _actualsPoints = standardPoints.Select(i => XmasCE.Conversion.NumericConverter.ConvertToFloat(i)).ToArray();
            _calibrationDate = caliDate;
        }

        /// <summary>
        /// 将校准数据结构转换为电报
        /// </summary>
        /// <param name="data">校准数据结构</param>
        /// <returns>电报块</returns>
        public static byte[] ConvertToTelegram(CalibrationData data)
        {
            // The block is 3 + 8 × count + 4 bytes long; for example, count 2 gives 23 bytes.
            List<byte> list = new List<byte>();
            list.Add(data.ItemID);  //操作项目
            list.Add(data.DataType);
            list.Add(data.PointCount);
            // Arrays shorter than PointCount throw IndexOutOfRangeException, and entries beyond
            // PointCount are ignored.
            for (int i = 0; i < data.PointCount; i++) list.AddRange(IBitConverter.GetBytes(data.CalibrationPoints[i], false));
            for (int i = 0; i < data.PointCount; i++) list.AddRange(IBitConverter.GetBytes(data.ActualsPoints[i], false));
            // The year's high byte comes first, then its low byte, then the month, then the day,
            // which is the order ConvertToData reads back.
            list.Add((byte)(data.CalibrationDate.Year >> 8));
            list.Add((byte)(data.CalibrationDate.Year));
            list.Add((byte)(data.CalibrationDate.Month));
            list.Add((byte)(data.CalibrationDate.Day));
            return list.ToArray();
        }

        /// <summary>
        /// 将电报转换为校准数据结构
        /// </summary>
        /// <param name="blocks">数据块</param>
        /// <returns>校准数据结构</returns>
        public static CalibrationData ConvertToData(byte[] blocks)
        {
            CalibrationData data = null;
            try
            {
                // A block that is too short, or a date out of range, throws inside this try, and
                // the method then returns null.
                byte itemID = blocks[0];
                byte dataType = blocks[1];
                byte count = blocks[2];
                int offset = 3;
                float[] caliPoints = new float[count];
                for (int i = 0; i < count; i++)
                {
                    caliPoints[i] = IBitConverter.ToSingle(blocks, offset, false);
                    // Each value takes 4 bytes, so the actual values start at offset 3 + 4 ×
                    // count.
                    offset += sizeof(float);
                }

                float[] standardPoints = new float[count];
                for (int i = 0; i < count; i++)
                {
                    standardPoints[i] = IBitConverter.ToSingle(blocks, offset, false);
                    offset += sizeof(float);
                }

                // The date follows both arrays, at offset 3 + 8 × count.
                DateTime date = new DateTime(blocks[offset] << 8 | blocks[offset + 1], blocks[offset + 2], blocks[offset + 3]);
                data = new CalibrationData(itemID, dataType, count, caliPoints, standardPoints, date);
            }
            catch { }
            return data;
        }

        /// <summary>
        /// 将校准数据结构转换为电报
        /// </summary>
        /// <param name="data">校准数据结构</param>
        /// <returns>电报块</returns>
        public static byte[] ConvertToLinearCorrectTelegram(CalibrationData data)
        {
            // Same as ConvertToTelegram but without the DataType byte, giving 2 + 8 × count + 4
            // bytes; for example, count 3 gives 30 bytes.
            List<byte> list = new List<byte>();
            list.Add(data.ItemID);  //操作项目
            list.Add(data.PointCount);
            for (int i = 0; i < data.PointCount; i++) list.AddRange(IBitConverter.GetBytes(data.CalibrationPoints[i], false));
            for (int i = 0; i < data.PointCount; i++) list.AddRange(IBitConverter.GetBytes(data.ActualsPoints[i], false));
            list.Add((byte)(data.CalibrationDate.Year >> 8));
            list.Add((byte)(data.CalibrationDate.Year));
            list.Add((byte)(data.CalibrationDate.Month));
            list.Add((byte)(data.CalibrationDate.Day));
            return list.ToArray();
        }

        /// <summary>
        /// 将电报转换为校准数据结构
        /// </summary>
        /// <param name="blocks">数据块</param>
        /// <returns>校准数据结构</returns>
        public static CalibrationData ConvertToLinearCorrectData(byte[] blocks)
        {
            CalibrationData data = null;
            try
            {
                byte itemID = blocks[0];
                byte count = blocks[1];
                // Values start at offset 2 because this layout has no data-type byte.
                int offset = 2;
                float[] caliPoints = new float[count];
                for (int i = 0; i < count; i++)
                {
                    caliPoints[i] = IBitConverter.ToSingle(blocks, offset, false);
                    offset += sizeof(float);
                }

                float[] standardPoints = new float[count];
                for (int i = 0; i < count; i++)
                {
                    standardPoints[i] = IBitConverter.ToSingle(blocks, offset, false);
                    offset += sizeof(float);
                }

                DateTime date = new DateTime(blocks[offset] << 8 | blocks[offset + 1], blocks[offset + 2], blocks[offset + 3]);
                // The block carries no data type, so DataType is set to the LinearCorrect constant
                // rather than read.
                data = new CalibrationData(itemID, (byte)LFrameType.LinearCorrect, count, caliPoints, standardPoints, date);
            }
            catch { }
            return data;
        }
    }
}
