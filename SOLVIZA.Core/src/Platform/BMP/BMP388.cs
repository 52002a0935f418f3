/*
 * Turns raw BMP388 readings into calibrated pressure, and keeps the calibration records behind
 * that conversion in an MP24AA16 EEPROM. Initialize opens the driver, parses the chip's own
 * coefficients and loads the stored records into static fields. ReadValue then reads the raw
 * counts, converts and smooths them, and passes the result through three corrections in a fixed
 * order: the product two-point line, the user multi-point line and the user single-point offset.
 * Each correction passes its input through unchanged when its record is missing, fails its CRC or
 * lacks the OK flag. The other methods read, write and clear those records and a serial number at
 * fixed EEPROM addresses, with a default slot and a user slot for both multi-point and
 * single-point records.
 */
#region

using SOLVIZA.Core.Platform.BMP;
using System;
using XmasCE.Application.Core;
using XmasCE.IO.Log;

#endregion

namespace SOLVIZA.Core.Platform.BMP
{
    /// <summary>
    /// BMP388为外购气压芯片
    /// 外购的芯片量程是30KPa-125KPa，芯片没有量程转换装置，直接将芯片作为量程为30KPa-125KPa的气压芯
    /// </summary>
    public class BMP388
    {
        #region BMP388 Read  address

        /// <summary>
        /// EEPROM start addresses of the stored records. A point record spans
        /// BMPCalibrationPointData.BYTES_SIZE bytes, so the default multi-point slot at 0xC8 (200)
        /// ends at 0xE8 (232), before the user slot at 0x108. The product record is read as 26
        /// bytes from 0xA0.
        /// </summary>
        public const ushort BMP388_CAL_ADDRESS_PRODUCE = 0xA0;

        public const ushort BMP388_CAL_ADDRESS_DEFAULT = 0xC8;

        public const ushort BMP388_CAL_ADDRESS_USER = 0x108;

        /// <summary>
        /// Serial number area: INFO_SIZE bytes of zero-padded ASCII, written by SetSerialnumber and
        /// read by GetSerialnumber.
        /// </summary>
        public const ushort BMP388_INFO_ADDRESS = 0x14A;

        /// <summary>
        /// Single-point offset slots, default and user; ClearCalibrationData zeroes the byte that
        /// follows each start address.
        /// </summary>
        public const ushort BMP388_CAL_SINGLE_ADDRESS_DEFAULT = 0x190;
        public const ushort BMP388_CAL_SINGLE_ADDRESS_USER = 0x1d0;
        public const ushort INFO_SIZE = 20;

        #endregion

        #region private member
        /// <summary>
        /// These records are loaded by InitialCalibrationData and read by the three corrections in
        /// ReadValue. They stay null until that load, and the write and clear methods never assign
        /// them, so new EEPROM contents take effect only after InitialCalibrationData runs again.
        /// </summary>
        private static BMPCalibrationProducePointData _produceCaliData = null;
        private static BMPCalibrationPointData _userMultiCaliData = null;
        private static BMPCalibrationPointData _offsetCaliData = null;

        /// <summary>
        /// BMP388系数
        /// </summary>
        private static BMP388_Cali_Coeff _Cali_Coeff = null;

        /// <summary>
        /// Smoothed pressure, shared across ReadValue calls. It starts at 0, so a first reading
        /// further than 0.05 kPa from zero is taken as it is.
        /// </summary>
        private static double p_value = 0;
        #endregion

        #region Propeties
        /// <summary>
        /// True when a product record was loaded and its flag is 0x3c; the CRC plays no part in
        /// this test.
        /// </summary>
        public static bool CaliDataExist
        {
            get
            {
                //产品级校正点至少有一组
                if (_produceCaliData != null && _produceCaliData.Flag == 0x3c) return true;

                return false;
            }
        }

        /// <summary>
        /// True when a product record was loaded and its CRC matched, whatever its flag holds.
        /// </summary>
        public static bool CaliDataNormal
        {
            get
            {
                //产品级校正点至少有一组
                if (_produceCaliData != null && _produceCaliData.IsCrcOk) return true;

                return false;
            }
        }

        public static BMP388_Cali_Coeff Cali_Coeff
        {
            get { return _Cali_Coeff; }
        }

        /// <summary>
        /// True only when the loaded user record has data flag 2. A user slot holding data written
        /// with flag 1 still feeds ReadValue, because the corrections do not test the data flag,
        /// but it makes this false.
        /// </summary>
        public static bool IsMultiCaliDataUser
        {
            get { return _userMultiCaliData != null && _userMultiCaliData.DataFlag == 2; }
        }

        public static bool IsSingleCaliDataUser
        {
            get { return _offsetCaliData != null && _offsetCaliData.DataFlag == 2; }
        }
        #endregion

        /// <summary>
        /// BMP388驱动
        /// 
        /// </summary>
        /// <returns></returns>
        public static bool Initialize()
        {
            // Order matters here: the I2C handle must exist before the coefficient bytes are read,
            // and ReadValue cannot convert anything until the coefficients are parsed. A failed
            // EEPROM init is only logged. The calibration load that follows then fails on its
            // product read, and that makes the result false.
            int result = 0;
            if ((result = BMP388Driver.Initialize()) != 0)
            {
                //初始化失败
                LogHelper.WriteError(typeof(BMP388), $"BMP388Driver Initialize failed. error={result}");
                return false;
            }
            //读两件标参数坐标
            byte[] calibrationParam;
            if (!BMP388Driver.ReadSelfCalibrationParam(out calibrationParam))
            {
                LogHelper.WriteError(typeof(BMP388), $"BMP388Driver ReadSelfCalibrationParam failed.");
                return false;
            }
            // The result of EnableMeasurement is ignored. If Parse gives null, the && on the
            // return line skips InitialCalibrationData, so the stored records are not loaded and
            // Initialize returns false.
            _Cali_Coeff = BMP388_Cali_Coeff.Parse(calibrationParam);
            //根据BMP3.1.7 Device Initialization part19 ，执行测量
            BMP388Driver.EnableMeasurement(true);
            //初始化保存转换的EEPROM
            if ((result = MP24AA16.Initialize()) != 0)
            {
                LogHelper.WriteError(typeof(BMP388), $"MP24AA16.Initialize failed. error={result}");
            }
            return _Cali_Coeff != null && InitialCalibrationData();
        }

        /// <summary>
        /// 初始化校准数据
        /// </summary>
        /// <returns></returns>
        public static bool InitialCalibrationData()
        {
            #region BMP388

            // Only a failed product read returns false. A user record that is missing or rejected
            // leaves its field null, or set to a record whose data flag is not 2. An exception is
            // logged at debug level, and the method still returns true, keeping the fields
            // assigned before it.
            try
            {
                //读出产品校正点
                if (!ReadProduceCalibrationData(out _produceCaliData)) return false;
                //读出用户多点校准报数据
                ReadMultiPointCalibrationData(CalibrationRole.User, out _userMultiCaliData);
                //读出用户单点校准报数据
                ReadSinglePointCalibrationData(CalibrationRole.User, out _offsetCaliData);
            }
            catch (Exception e)
            {
                LogHelper.WriteDebug(typeof(BMP388), e.StackTrace);
            }
            return true;
            #endregion
        }

        /// <summary>
        /// 初始化测量组件
        /// 读取压力值和温度值
        /// </summary>
        /// <param name="pRaw_kPa"></param>
        /// <param name="pProduce_kPa"></param>
        /// <param name="pMultiCal_kPa"></param>
        /// <param name="pOffset_kPa"></param>
        /// <param name="pATM_kPa"></param>
        /// <param name="temperature_C"></param>
        /// <returns></returns>
        public static bool ReadValue(out float pRaw_kPa, out float pProduce_kPa, out float pMultiCal_kPa, out float pOffset_kPa, out float pATM_kPa, out float temperature_C)
        {
            // Every output is NaN whenever false is returned, that is, when no coefficients exist
            // or the 6-byte data read fails.
            pRaw_kPa = pProduce_kPa = pMultiCal_kPa = pOffset_kPa = pATM_kPa = temperature_C = float.NaN;
            if (Cali_Coeff == null) return false;
            uint digPress;
            uint digTemp;
            if (!BMP388Driver.ReadData(out digPress, out digTemp)) return false;
            Cali_Coeff.ConvertADToValue(digPress, digTemp, out pRaw_kPa, out temperature_C);
            // Within 0.01 kPa of the previous value the new sample gets weight 0.1, within 0.05
            // kPa it gets 0.15, and a larger jump replaces the value outright. Example with a
            // previous value of 100.000: raw 100.004 gives 100.0004, raw 100.030 gives 100.0045,
            // and raw 100.200 gives 100.200.
            var diff = Math.Abs(pRaw_kPa - p_value);
            if (diff < 0.01)
                p_value = p_value * 0.9 + pRaw_kPa * 0.1;
            else
            if (diff < 0.05)
                p_value = p_value * 0.85 + pRaw_kPa * 0.15;
            else
                p_value = pRaw_kPa;

            // pATM_kPa first holds the smoothed value that enters the chain, and is then
            // overwritten with the final offset-corrected value. pRaw_kPa stays unsmoothed.
            pATM_kPa = (float)p_value;
            pProduce_kPa = BMP388_Calibrate_Calculate_Producte(pATM_kPa); //产品级校准
            pMultiCal_kPa = BMP388_Calibrate_Calculate_Multi(pProduce_kPa); //用户级多点校20-30KPa
            pOffset_kPa = BMP388_Calibrate_Calculate_Offset(pMultiCal_kPa); //用户级单点校准生成30-120KPa新值
            pATM_kPa = pOffset_kPa;
            return true;
        }

        /// <summary>
        /// 产品级校正计算
        /// </summary>
        /// <param name="rawValue"></param>
        /// <returns></returns>
        static float BMP388_Calibrate_Calculate_Producte(float rawValue)
        {
            // The line passes through (MeaValues[0], RefValues[0]) and (MeaValues[1],
            // RefValues[1]), so a measured m0 maps to r0 and m1 maps to r1. Example: m0=30, r0=31,
            // m1=110, r1=111 give slope 1 and intercept (3410-3330)/80=1, so 50 becomes 51. When
            // m0 equals m1 the division gives an infinite or NaN result, and the input is
            // returned.
            if (_produceCaliData != null && _produceCaliData.IsCrcOk && _produceCaliData.Flag == 0x3c)
            {
                float ret;
                var r0 = _produceCaliData.RefValues[0];
                var m0 = _produceCaliData.MeaValues[0];
                var r1 = _produceCaliData.RefValues[1];
                var m1 = _produceCaliData.MeaValues[1];
                ret = ((r1 - r0) / (m1 - m0)) * rawValue + ((r0 * m1 - r1 * m0) / (m1 - m0));
                if (float.IsInfinity(ret) || float.IsNaN(ret)) return rawValue;
                return ret;
            }
            return rawValue;
        }

        /// <summary>
        /// 用户级多点校准
        /// </summary>
        /// <param name="produceValue"></param>
        /// <returns></returns>
        static float BMP388_Calibrate_Calculate_Multi(float produceValue)
        {
            // The same line formula as the product correction, applied to the product-corrected
            // value with the user multi-point record.
            if (_userMultiCaliData != null && _userMultiCaliData.IsCrcOk && _userMultiCaliData.Flag == BMPCalibrationPointData.FLAG_OK)
            {
                float ret;
                var r0 = _userMultiCaliData.RefValues[0];
                var m0 = _userMultiCaliData.MeaValues[0];
                var r1 = _userMultiCaliData.RefValues[1];
                var m1 = _userMultiCaliData.MeaValues[1];
                ret = ((r1 - r0) / (m1 - m0)) * produceValue + ((r0 * m1 - r1 * m0) / (m1 - m0));
                if (float.IsInfinity(ret) || float.IsNaN(ret)) return produceValue;
                return ret;
            }
            return produceValue;
        }

        /// <summary>
        /// 单点校生成新值
        /// </summary>
        /// <param name="multiCalValue"></param>
        /// <returns></returns>
        static float BMP388_Calibrate_Calculate_Offset(float multiCalValue)
        {
            if (_offsetCaliData != null && _offsetCaliData.IsCrcOk && _offsetCaliData.Flag == BMPCalibrationPointData.FLAG_OK)
            {
                // Adds the single stored difference between the reference and measured values.
                // Example: ref 101.0 and measured 100.8 shift every value up by 0.2 kPa.
                float ret = multiCalValue + (_offsetCaliData.RefValues[0] - _offsetCaliData.MeaValues[0]);
                if (float.IsInfinity(ret) || float.IsNaN(ret)) return multiCalValue;
                return ret;
            }
            return multiCalValue;
        }


        #region Read Write Calibration Data

        public static bool ReadProduceCalibrationData(out BMPCalibrationProducePointData caliData)
        {
            caliData = null;
            byte[] data;
            // False means either the EEPROM read failed or the parser gave null; caliData is then
            // null.
            if (!MP24AA16.Read(BMP388_CAL_ADDRESS_PRODUCE, 26, out data)) return false;
            caliData = BMPCalibrationProducePointData.ParseToMulit(data);
            return caliData != null;
        }

        public static bool WriteProduceCalibrationData(BMPCalibrationProducePointData caliData)
        {
            // Writes the record's bytes as they are; _produceCaliData is not updated here.
            if (caliData.Bytes == null) return false;
            return MP24AA16.Write(BMP388_CAL_ADDRESS_PRODUCE, caliData.Bytes);
        }

        public static bool ClearCalibrationData(ushort address)
        {
            // Writes one zero byte at start+1, which in a point record is the data flag. The
            // role-based reads then reject the record because its data flag is 0, while its other
            // bytes stay in place.
            if (!MP24AA16.Write((ushort)(address + 1), new byte[1])) return false;
            return true;
        }

        #region Serialnumber
        public static bool SetSerialnumber(string sn)
        {
            // Encoding.ASCII turns non-ASCII characters into '?'. The bytes are cut to INFO_SIZE
            // or padded with zeros, so "AB12" is stored as 4 ASCII bytes followed by 16 zero
            // bytes.
            if (string.IsNullOrEmpty(sn)) return false;

            var bytes = System.Text.Encoding.ASCII.GetBytes(sn);
            var buffer = new byte[INFO_SIZE];
            Array.Clear(buffer, 0, INFO_SIZE);
            if (bytes.Length > INFO_SIZE)
            {
                Buffer.BlockCopy(bytes, 0, buffer, 0, INFO_SIZE); //只取前20个字节
            }
            else
            {
                Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
            }
            return MP24AA16.Write(BMP388_INFO_ADDRESS, buffer);
        }

        public static string GetSerialnumber()
        {
            byte[] caliData;
            if (MP24AA16.Read(BMP388_INFO_ADDRESS, INFO_SIZE, out caliData))
            {
                // Trimming whitespace, then NUL characters, then whitespace again strips the zero
                // padding. A failed read gives an empty string.
                var sn = System.Text.Encoding.ASCII.GetString(caliData, 0, caliData.Length);
                if (!string.IsNullOrEmpty(sn))
                {
                    sn = sn.Trim().Trim('\0').Trim();
                    return sn;
                }
            }
            return string.Empty;
        }
        #endregion
        /// <summary>
        /// 从EEPROM读取BMP388单点校准数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="caliData"></param>
        /// <returns></returns>
        private static bool ReadSinglePointCalibrationData(ushort address, out BMPCalibrationPointData caliData)
        {
            caliData = null;
            byte[] data;
            // Parses one reference float and one measured float. Short data or a first byte other
            // than FLAG_OK gives null and false.
            if (!MP24AA16.Read(address, BMPCalibrationPointData.BYTES_SIZE, out data)) return false;
            caliData = BMPCalibrationPointData.ParseToSingle(data);
            return caliData != null;
        }

        /// <summary>
        /// 写单点校准数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="caliData"></param>
        /// <returns></returns>
        private static bool WriteSinglePointCalibrationData(ushort address, BMPCalibrationPointData caliData)
        {
            if (caliData.Bytes == null) return false;
            return MP24AA16.Write(address, caliData.Bytes);
        }

        /// <summary>
        /// 清除单点校准数据
        /// </summary>
        /// <returns></returns>
        public static bool ClearSinglePointCalibrationData(CalibrationRole role)
        {
            // A User clear touches only the user slot. Any other role clears the default slot and
            // then the user slot; &= still attempts both, and the result is false if either write
            // failed.
            var ret = true;
            if (role != CalibrationRole.User)
            {
                ret &= ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_DEFAULT);
            }

            ret &= ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_USER);
            return ret;
        }

        /// <summary>
        /// 从EEPROM读取BMP388多点校准数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="caliData"></param>
        /// <returns></returns>
        private static bool ReadMultiPointCalibrationData(ushort address, out BMPCalibrationPointData caliData)
        {
            caliData = null;
            byte[] data;
            if (!MP24AA16.Read(address, BMPCalibrationPointData.BYTES_SIZE, out data)) return false;
            caliData = BMPCalibrationPointData.ParseToMulit(data);
            return caliData != null;
        }

        /// <summary>
        /// 写多点校准数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="caliData"></param>
        /// <returns></returns>
        private static bool WriteMultiPointCalibrationData(ushort address, BMPCalibrationPointData caliData)
        {
            if (caliData.Bytes == null) return false;
            return MP24AA16.Write(address, caliData.Bytes);
        }

        /// <summary>
        /// 读单点校准数据
        /// </summary>
        /// <returns></returns>
        public static bool ReadSinglePointCalibrationData(CalibrationRole role, out BMPCalibrationPointData caliData)
        {
            var ret = true;
            // A record is kept only when its data flag is nonzero, its CRC matched and its flag is
            // FLAG_OK; otherwise caliData is null. For the User role, a kept record whose data
            // flag is not 2 still comes back in caliData, but the method returns false.
            // InitialCalibrationData stores caliData whatever the return value is.
            var address = role == CalibrationRole.User ? BMP388_CAL_SINGLE_ADDRESS_USER : BMP388_CAL_SINGLE_ADDRESS_DEFAULT;

            //原始数据
            if (!ReadSinglePointCalibrationData(address, out caliData))
            {
                return false;
            }
            //废弃数据
            if (!(caliData.DataFlag != 0 && caliData.IsCrcOk && caliData.Flag == BMPCalibrationPointData.FLAG_OK))
            {
                caliData = null;
                return false;
            }

            if (role == CalibrationRole.User)
                ret &= caliData.DataFlag == 2;
            return ret;
        }

        /// <summary>
        /// 读多点校准数据
        /// </summary>
        /// <returns></returns>
        public static bool ReadMultiPointCalibrationData(CalibrationRole role, out BMPCalibrationPointData caliData)
        {
            var ret = true;
            // The same acceptance rules as the single-point read, applied to the multi-point
            // slots.
            var address = role == CalibrationRole.User ? BMP388_CAL_ADDRESS_USER : BMP388_CAL_ADDRESS_DEFAULT;

            //原始数据
            if (!ReadMultiPointCalibrationData(address, out caliData))
            {
                return false;
            }
            //废弃数据
            if (!(caliData.DataFlag != 0 && caliData.IsCrcOk && caliData.Flag == BMPCalibrationPointData.FLAG_OK))
            {
                caliData = null;
                return false;
            }

            if (role == CalibrationRole.User)
                ret &= caliData.DataFlag == 2;
            return ret;
        }

        /// <summary>
        /// 写单点校准数据
        /// </summary>
        /// <param name="role"></param>
        /// <param name="caliData"></param>
        /// <returns></returns>
        public static bool WriteSinglePointCalibrationData(CalibrationRole role, BMPCalibrationPointData caliData)
        {
            if (caliData == null) return false;
            // A user write goes to the user slot only. Any other role writes the default slot and
            // then the same bytes to the user slot, stopping at the first failure.
            if (role == CalibrationRole.User)
            {
                if (!WriteSinglePointCalibrationData(BMP388_CAL_SINGLE_ADDRESS_USER, caliData)) return false;
            }
            else //CalibrationRole.ProduceDealer
            {
                if (!WriteSinglePointCalibrationData(BMP388_CAL_SINGLE_ADDRESS_DEFAULT, caliData)) return false;
                if (!WriteSinglePointCalibrationData(BMP388_CAL_SINGLE_ADDRESS_USER, caliData)) return false;
            }
            return true;
        }

        /// <summary>
        /// 写多点校准数据
        /// </summary>
        /// <param name="role"></param>
        /// <param name="caliData"></param>
        /// <returns></returns>
        public static bool WriteMultiPointCalibrationData(CalibrationRole role, BMPCalibrationPointData caliData)
        {
            if (caliData == null) return false;
            // Offset slots are cleared before the new multi-point record is written, so an offset
            // stored earlier is no longer accepted by the reads. A later failed write leaves the
            // offset already cleared.
            if (role == CalibrationRole.User)
            {
                if (!ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_USER)) return false;
                if (!WriteMultiPointCalibrationData(BMP388_CAL_ADDRESS_USER, caliData)) return false;
            }
            else //CalibrationRole.ProduceDealer
            {
                if (!ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_DEFAULT)
                    || !ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_USER)) return false;
                if (!WriteMultiPointCalibrationData(BMP388_CAL_ADDRESS_DEFAULT, caliData)) return false;
                if (!WriteMultiPointCalibrationData(BMP388_CAL_ADDRESS_USER, caliData)) return false;
            }
            return true;
        }

        /// <summary>
        /// 读校准时间
        /// </summary>
        /// <param name="caliData"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static bool ReadCalibrationDate(BMPCalibrationPointData caliData, out int year, out int month, out int day)
        {
            year = 0;
            month = 0;
            day = 0;
            if (caliData == null) return false;
            // The year is stored high byte first in bytes 28 and 29, the month in byte 30 and the
            // day in byte 31. Values outside 1–2099, 1–12 and 1–31 become 0 while the method still
            // returns true; only a null record gives false.
            year = Convert.ToUInt16(caliData.Bytes[28] << 8 | caliData.Bytes[29]);
            month = Convert.ToInt32(caliData.Bytes[30]);
            day = Convert.ToInt32(caliData.Bytes[31]);
            if (year <= 0 || year > 2099) year = 0;
            if (month <= 0 || month > 12) month = 0;
            if (day <= 0 || day > 31) day = 0;

            return true;
        }

        /// <summary>
        /// 多点校清零函数
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static bool ClearMultiPointCalibrationData(CalibrationRole role)
        {
            // A User reset clears the user multi-point and offset slots, then copies the default
            // records into them. The multi-point copy must come first, because
            // WriteMultiPointCalibrationData for User clears the user offset slot again. The
            // results of the copy steps are ignored, and a default record that fails to read
            // arrives as null, which both writes refuse.
            if (role == CalibrationRole.User)
            {
                //用户级/厂家级
                if (!ClearCalibrationData(BMP388_CAL_ADDRESS_USER)
                    || !ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_USER)) return false;
                BMPCalibrationPointData data;
                ReadMultiPointCalibrationData(CalibrationRole.ProduceDealer, out data);
                WriteMultiPointCalibrationData(CalibrationRole.User, data);
                BMPCalibrationPointData data2;
                ReadSinglePointCalibrationData(CalibrationRole.ProduceDealer, out data2);
                WriteSinglePointCalibrationData(CalibrationRole.User, data2);
            }
            else
            {
                //厂商级
                if (!ClearCalibrationData(BMP388_CAL_ADDRESS_DEFAULT)) return false;
                //用户级/厂家级
                if (!ClearCalibrationData(BMP388_CAL_ADDRESS_USER)) return false;

                // Reaching this point means both multi-point slots were cleared. The offset slots
                // follow, and a failure part-way leaves the earlier slots already cleared.
                if (!ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_DEFAULT)
               || !ClearCalibrationData(BMP388_CAL_SINGLE_ADDRESS_USER)) return false;
            }
            return true;
        }
        #endregion
    }
}
