/*
 * Handles SCPI commands for calibration data and device identity. Each static handler reads
 * positional ParamInfo values from the parsed CommandInfo, acts on a sensor, a module or a
 * SOLVIZAHost property, and returns true on success. Replies go through
 * ScpiListener.Entity.WriteToOutBuffer, while failures are queued with AddMessageToErrorQueue and
 * return false. The barometer handlers pick the factory role when the first parameter equals
 * factorCalibrationCode, choose a data set by a numeric type, and call
 * BMP388.InitialCalibrationData after each successful write or clear. Electrical restore resolves
 * item codes through GetIndexToCalID, and wrapped string parameters such as paths are unwrapped by
 * dropping their first and last characters.
 */
namespace SOLVIZA.SCPI
{
    using SOLVIZA.Core.Platform.BMP;
    using SOLVIZA.Core.Settings;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.ElectricM;
    using SOLVIZA.Module.ElectricS;
    using SOLVIZA.Module.Pressure;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using XmasCE.Application.Core;
    using XmasCE.IO.Profile;
    using XmasCE.OS;
    using XmasCE.Protocols.SCPI;

    /// <summary>
    /// SCPI命令
    /// </summary>
    public partial class SCPICommand
    {
        /// <summary>
        /// 获取指定校准通道的标称通道误差
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private static double GetChannelCalMaxError(CaliItemIndex index)
        {
            // The default of 3 applies to every CaliItemIndex not listed below, for example ES_mV
            // or the clamp items.
            double channelError = 3;

            // Values are returned as given. For example, TM_RTD_400 and TM_RTD_4K share 400.0
            // through the fall-through case, and EM_Hz and ES_Hz both give 5000.0.
            switch (index)
            {
                case CaliItemIndex.EM_mA:
                    channelError = 30.0;
                    break;
                case CaliItemIndex.EM_mV:
                    channelError = 30.0;
                    break;
                case CaliItemIndex.EM_V:
                    channelError = 3.0;
                    break;
                case CaliItemIndex.EM_Hz:
                    channelError = 5000.0;
                    break;
                case CaliItemIndex.ES_mA:
                    channelError = 25.0;
                    break;
                case CaliItemIndex.ES_V:
                    channelError = 15.0;
                    break;
                case CaliItemIndex.ES_Hz:
                    channelError = 5000.0;
                    break;
                case CaliItemIndex.TM_TC_CJC:
                    channelError = 10.0;
                    break;
                case CaliItemIndex.TM_TC_mV:
                    channelError = 7.5;
                    break;
                case CaliItemIndex.TM_RTD_400:
                case CaliItemIndex.TM_RTD_4K:
                    channelError = 400.0;
                    break;
                case CaliItemIndex.TS_TC_mV:
                    channelError = 7.5;
                    break;
                case CaliItemIndex.TS_RTD_400:
                case CaliItemIndex.TS_RTD_4K:
                    channelError = 400.0;
                    break;
                case CaliItemIndex.ACDC_Volt:
                    channelError = 30.0;
                    break;
            }

            return channelError;
        }

        /// <summary>
        /// 还原电量校准数据
        /// </summary>
        private static bool RestoreETMSCalibrateData(CommandInfo commandInfo)
        {
            byte byteParam;
            try
            {
                // Parameter 0 must parse as a byte. A non-numeric or out-of-range value such as
                // 300 lands in the catch and is reported as a data type error.
                byteParam = Byte.Parse(commandInfo.ParamInfo[0].Value);
            }
            catch
            {
                AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                return false;
            }

            // The byte is cast without a range check, so values matched by no case below reach the
            // default branch and are rejected.
            CaliItemIndex itemID = (CaliItemIndex)byteParam;

            byte caliItemId = 0;
            bool IsSuccess = false;
            switch (itemID)
            {
                case CaliItemIndex.EM_mA:
                case CaliItemIndex.EM_mV:
                case CaliItemIndex.EM_V:
                case CaliItemIndex.EM_Hz:
                    // If GetIndexToCalID fails, IsSuccess stays false and the command ends with an
                    // undefined execution error rather than a data type error.
                    if (GetIndexToCalID(itemID, out caliItemId))
                    {
                        // Restore always uses the customer role, and this command offers no
                        // factory option.
                        IsSuccess = ElectricityM.Commands.RestoreCalibrationData(CalibrationRole.Customer, caliItemId);
                    }
                    break;
                case CaliItemIndex.ES_mA:
                case CaliItemIndex.ES_V:
                case CaliItemIndex.ES_Hz:
                case CaliItemIndex.ES_mV:
                case CaliItemIndex.ES_V_L:
                case CaliItemIndex.ES_V_H:
                case CaliItemIndex.ES_Hz_Sine:
                case CaliItemIndex.ES_Hz_Sine_V:
                    if (GetIndexToCalID(itemID, out caliItemId))
                    {
                        IsSuccess = ElectricityS.Commands.RestoreCalibrationData(CalibrationRole.Customer, caliItemId);
                    }
                    break;
                // Clamp and external module items pass their item byte directly, 0 for the 25
                // variant and 1 for the 100 variant, instead of going through GetIndexToCalID,
                // which maps them to the same numbers.
                case CaliItemIndex.CC_ExtA_25:
                    IsSuccess = ExternalModules.Entity.ExtCCA.CClampCommands.RestoreCalibrationData(CalibrationRole.Customer, (byte)0);
                    break;
                case CaliItemIndex.CC_ExtA_100:
                    IsSuccess = ExternalModules.Entity.ExtCCA.CClampCommands.RestoreCalibrationData(CalibrationRole.Customer, (byte)1);
                    break;
                case CaliItemIndex.CC_ExtB_25:
                    IsSuccess = ExternalModules.Entity.ExtCCB.CClampCommands.RestoreCalibrationData(CalibrationRole.Customer, (byte)0);
                    break;
                case CaliItemIndex.CC_ExtB_100:
                    IsSuccess = ExternalModules.Entity.ExtCCB.CClampCommands.RestoreCalibrationData(CalibrationRole.Customer, (byte)1);
                    break;
                case CaliItemIndex.CO_ExtA:
                    IsSuccess = ExternalModules.Entity.ExtCOA.Commands.RestoreCalibrationData(CalibrationRole.Customer, (byte)0);
                    break;
                case CaliItemIndex.CO_ExtB:
                    IsSuccess = ExternalModules.Entity.ExtCOB.Commands.RestoreCalibrationData(CalibrationRole.Customer, (byte)0);
                    break;
                default:
                    AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                    return false;
            }

            // This covers both a module reporting failure and an item code that could not be
            // resolved.
            if (!IsSuccess)
            {
                AddMessageToErrorQueue(ExecutionError.Undefined, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 查询大气压传感器校准系数
        /// </summary>
        private static bool QueryBarometerCalibration(CommandInfo commandInfo)
        {
            BMPCalibrationPointData calData = null;
            string str = "No Data!";

            // Customer is the default, and only an exact match with factorCalibrationCode switches
            // to the factory set.
            CalibrationRole calibrationRole = CalibrationRole.Customer;
            int year = 0;
            int month = 0;
            int day = 0;
            // It starts true, so the &= below yields just the result of the single read that runs.
            bool IsSuccessful = true;

            if (commandInfo.ParamInfo[0].Value == factorCalibrationCode)
            {
                calibrationRole = CalibrationRole.Factory;
            }

            byte byteParam;
            try
            {
                byteParam = Byte.Parse(commandInfo.ParamInfo[1].Value);
            }
            catch
            {
                AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                return false;
            }

            BMPCalibrationProducePointData proDataPoint = new BMPCalibrationProducePointData();
            try
            {
                // Type 0 reports two reference/measured pairs plus year, month and day. Type 1
                // reports one pair plus the date. Type 2 reports three pairs plus the date
                // variables.
                switch (byteParam)
                {
                    case 0:
                        IsSuccessful &= BMP388.ReadMultiPointCalibrationData(calibrationRole, out calData);
                        BMP388.ReadCalibrationDate(calData, out year, out month, out day);
                        // Data is printed only when the read succeeded and the record's Flag
                        // equals 0x3C. Otherwise the reply stays "No Data!", which still counts as
                        // a successful command.
                        if (IsSuccessful && calData.Flag == 0x3C)
                        {
                            str = string.Format("{0},{1},{2},{3},{4},{5},{6}", calData.RefValues[0], calData.MeaValues[0],
                             calData.RefValues[1], calData.MeaValues[1], year, month, day);
                        }
                        break;
                    case 1:
                        IsSuccessful &= BMP388.ReadSinglePointCalibrationData(calibrationRole, out calData);
                        BMP388.ReadCalibrationDate(calData, out year, out month, out day);
                        if (IsSuccessful && calData.Flag == 0x3C)
                        {
                            str = string.Format("{0},{1},{2},{3},{4}", calData.RefValues[0], calData.MeaValues[0], year, month, day);
                        }
                        break;
                    case 2:
                        // Type 2 reads no calibration date, so year, month and day keep their
                        // initial 0 in this reply.
                        IsSuccessful &= BMP388.ReadProduceCalibrationData(out proDataPoint);
                        if (IsSuccessful && proDataPoint.Flag == 0x3C)
                        {
                            str = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8}", proDataPoint.RefValues[0], proDataPoint.MeaValues[0]
                              , proDataPoint.RefValues[1], proDataPoint.MeaValues[1], proDataPoint.RefValues[2], proDataPoint.MeaValues[2]
                              , year, month, day);
                        }
                        break;
                    default:
                        AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                        return false;
                }

                // The reply is written once for all three types, so a query produces either the
                // formatted values or "No Data!".
                ScpiListener.Entity.WriteToOutBuffer(str);
            }
            catch
            {
                // Any exception from the reads, or from indexing RefValues and MeaValues, becomes
                // an undefined execution error.
                AddMessageToErrorQueue(ExecutionError.Undefined, commandInfo);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置大气压传感器校准系数
        /// </summary>
        private static bool SetBarometerCalibration(CommandInfo commandInfo)
        {
            CalibrationRole _calibrartionRole = CalibrationRole.Customer;
            if (commandInfo.ParamInfo[0].Value == factorCalibrationCode)
            {
                _calibrartionRole = CalibrationRole.Factory;
            }

            byte byteParam;
            try
            {
                byteParam = Byte.Parse(commandInfo.ParamInfo[1].Value);
            }
            catch
            {
                AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                return false;
            }

            List<float> refList = new List<float>();
            // Parameters 2 and 3 are lists wrapped in one character on each side. Substring drops
            // the first and last characters before splitting on commas, so a value like [1013,900]
            // yields the strings 1013 and 900.
            string[] refStr = commandInfo.ParamInfo[2].Value.Substring(1, commandInfo.ParamInfo[2].Value.Length - 2).Split(',');
            List<float> calList = new List<float>();
            string[] calStr = commandInfo.ParamInfo[3].Value.Substring(1, commandInfo.ParamInfo[3].Value.Length - 2).Split(',');
            try
            {
                foreach (string str in refStr)
                {
                    refList.Add(float.Parse(str));
                }
                foreach (string str in calStr)
                {
                    calList.Add(float.Parse(str));
                }

                // The reference and measured lists must be the same length. A mismatch is thrown
                // into the catch and reported as a data type error.
                if (refList.Count != calList.Count)
                    throw new Exception();

                for (int i = 0; i < refList.Count; i++)
                {
                    // Zero references are skipped, and each other pair's difference is divided by
                    // the largest reference. For example, refs 100 and 200 with measured 101 and
                    // 212 give 1/200 = 0.005, which is accepted, and 12/200 = 0.06, which exceeds
                    // 0.05. The whole command is then rejected as out of range before anything is
                    // written.
                    if (refList[i] != 0)
                    {
                        if (Math.Abs((refList[i] - calList[i]) / refList.Select(r => r).Max()) > 0.05)
                        {
                            AddMessageToErrorQueue(CommandError.Out_of_Range_Data, commandInfo);
                            return false;
                        }
                    }
                }
            }
            catch
            {
                AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                return false;
            }

            // Parameters 4, 5 and 6 are the year, month and day stored as the calibration date.
            DateTime dateTime = new DateTime(int.Parse(commandInfo.ParamInfo[4].Value), int.Parse(commandInfo.ParamInfo[5].Value),
                int.Parse(commandInfo.ParamInfo[6].Value));

            // Each type requires a specific point count. A count that does not match breaks out of
            // the switch to the final data type error.
            switch (byteParam)
            {
                case 0:
                    // Multi-point data needs exactly two pairs.
                    if (refList.Count == 2)
                    {
                        // The first constructor argument is true for customer data and false for
                        // factory data.
                        BMPCalibrationPointData data2p = new BMPCalibrationPointData(_calibrartionRole == CalibrationRole.Customer,
                            refList[0], calList[0], refList[1], calList[1], dateTime);
                        if (BMP388.WriteMultiPointCalibrationData(_calibrartionRole, data2p))
                        {
                            // After a successful write, the sensor's calibration is reloaded so
                            // the new coefficients take effect. Every successful write or clear in
                            // this file follows the same step.
                            BMP388.InitialCalibrationData();
                            return true;
                        }
                        else
                        {
                            AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                            return false;
                        }
                    }
                    break;
                case 1:
                    // Single-point data needs exactly one pair.
                    if (refList.Count == 1)
                    {
                        BMPCalibrationPointData data1p = new BMPCalibrationPointData(_calibrartionRole == CalibrationRole.Customer,
                            refList[0], calList[0], dateTime);
                        if (BMP388.WriteSinglePointCalibrationData(_calibrartionRole, data1p))
                        {
                            BMP388.InitialCalibrationData();
                            return true;
                        }
                        else
                        {
                            AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                            return false;
                        }
                    }
                    break;
                case 2:
                    // Produce data can only be written with the factory code, so a customer
                    // request is rejected as a data type error.
                    if (_calibrartionRole == CalibrationRole.Customer)
                    {
                        AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                        return false;
                    }
                    BMPCalibrationProducePointData proData;
                    // The constructor overload is chosen by point count: one, two or three pairs.
                    if (refList.Count == 1)
                        proData = new BMPCalibrationProducePointData(refList[0], calList[0]);
                    else if (refList.Count == 2)
                        proData = new BMPCalibrationProducePointData(refList[0], calList[0], refList[1], calList[1]);
                    else
                        proData = new BMPCalibrationProducePointData(refList[0], calList[0], refList[1], calList[1], refList[2], calList[2]);

                    // Counts above three end in an execution error. A failed write with up to
                    // three points falls through to the final data type error.
                    if (refList.Count <= 3)
                    {
                        if (BMP388.WriteProduceCalibrationData(proData))
                        {
                            BMP388.InitialCalibrationData();
                            return true;
                        }
                    }
                    else
                    {
                        AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                        return false;
                    }
                    break;
                default:
                    AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                    return false;
            }

            // This is reached when a point count does not match its type or when a produce write
            // fails.
            AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
            return false;
        }

        /// <summary>
        /// 大气压传感器校准系数还原
        /// </summary>
        private static bool ResetBarometerCalibration(CommandInfo commandInfo)
        {
            CalibrationRole _calibrartionRole = CalibrationRole.Customer;
            byte byteParam;
            bool IsSuccessful = false;
            if (commandInfo.ParamInfo[0].Value == factorCalibrationCode)
            {
                _calibrartionRole = CalibrationRole.Factory;
            }

            try
            {
                byteParam = Byte.Parse(commandInfo.ParamInfo[1].Value);
            }
            catch
            {
                AddMessageToErrorQueue(CommandError.Data_Type_Error, commandInfo);
                return false;
            }

            // Type 0 clears the multi-point set and type 1 the single-point set for the chosen
            // role. Produce data cannot be cleared here, and any other type is an execution error.
            if (byteParam == 0)
            {
                // The type parameter and role are written to the listener's error log before the
                // multi-point set is cleared.
                ScpiListener.Entity.LogError(typeof(int), " _ " + "***" + " " + commandInfo.ParamInfo[1].Value + " " + _calibrartionRole);
                IsSuccessful = BMP388.ClearMultiPointCalibrationData(_calibrartionRole);
            }
            else if (byteParam == 1)
                IsSuccessful = BMP388.ClearSinglePointCalibrationData(_calibrartionRole);
            else
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }

            if (!IsSuccessful)
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }
            else
            {
                BMP388.InitialCalibrationData();
                return true;
            }
        }

        /// <summary>
        /// 查询大气压传感器原始数据
        /// </summary>
        private static bool QueryBaRosensorRawValue(CommandInfo commandInfo)
        {
            // Only an online sensor is read. An offline one gives an execution error and no reply.
            if (BMP.Entity.IsOnline == true)
            {
                StringBuilder strBuilder = new StringBuilder();
                BMPLiveData data = new BMPLiveData();
                BMP.Entity.GetLiveData(out data);
                // The reply holds the produce and multi-point pressures, each followed by a comma,
                // for example 1013.2,1013.5, with a trailing comma.
                strBuilder.Append(string.Format("{0},", data.PressureProduce));
                strBuilder.Append(string.Format("{0},", data.PressureMulti));
                ScpiListener.Entity.WriteToOutBuffer(strBuilder.ToString());
                return true;
            }
            else
            {
                AddMessageToErrorQueue(CustomError.Execution_Error, commandInfo);
                return false;
            }

        }

        /// <summary>
        /// 获取子项的校准索引
        /// </summary>
        private static bool GetIndexToCalID(CaliItemIndex index, out byte caliItemId)
        {
            // It is zeroed first because an out parameter must be assigned on every path,
            // including the false returns.
            caliItemId = 0;

            try
            {
                // Electrical channels take the ItemCode from the module's ChannelDic for the
                // matching FunctionType. ES_Hz, ES_Hz_Sine and ES_Hz_Sine_V use the fixed codes 3,
                // 9 and 10, and clamp and external module items use 0 or 1.
                switch (index)
                {
                    case CaliItemIndex.EM_mA:
                        caliItemId = ElectricityM.ChannelDic[FunctionType.MC_mADC].ItemCode; return true;
                    case CaliItemIndex.EM_mV:
                        caliItemId = ElectricityM.ChannelDic[FunctionType.MC_mVDC_1].ItemCode; return true;
                    case CaliItemIndex.EM_V:
                        caliItemId = ElectricityM.ChannelDic[FunctionType.MC_mVDC_0].ItemCode; return true;
                    case CaliItemIndex.EM_Hz:
                        caliItemId = ElectricityM.ChannelDic[FunctionType.MC_FREQ].ItemCode; return true;
                    case CaliItemIndex.ES_mA:
                        caliItemId = ElectricityS.ChannelDic[FunctionType.SC_mADC_0].ItemCode; return true;
                    case CaliItemIndex.ES_V:
                        caliItemId = ElectricityS.ChannelDic[FunctionType.SC_mVDC_0].ItemCode; return true;
                    case CaliItemIndex.ES_Hz:
                        caliItemId = 3; return true;
                    case CaliItemIndex.ES_mV:
                        caliItemId = ElectricityS.ChannelDic[FunctionType.SC_mVDC_1].ItemCode; return true;
                    case CaliItemIndex.ES_V_L:
                        caliItemId = ElectricityS.ChannelDic[FunctionType.SC_mVDC_2].ItemCode; return true;
                    case CaliItemIndex.ES_V_H:
                        caliItemId = ElectricityS.ChannelDic[FunctionType.SC_mVDC_3].ItemCode; return true;
                    case CaliItemIndex.ES_Hz_Sine:
                        caliItemId = 9; return true;
                    case CaliItemIndex.ES_Hz_Sine_V:
                        caliItemId = 10; return true;
                    case CaliItemIndex.CC_ExtA_25:
                        caliItemId = 0; return true;
                    case CaliItemIndex.CC_ExtA_100:
                        caliItemId = 1; return true;
                    case CaliItemIndex.CC_ExtB_25:
                        caliItemId = 0; return true;
                    case CaliItemIndex.CC_ExtB_100:
                        caliItemId = 1; return true;
                    case CaliItemIndex.CO_ExtA:
                        caliItemId = 0; return true;
                    case CaliItemIndex.CO_ExtB:
                        caliItemId = 0; return true;
                }
            }
            catch (System.Exception)
            {
                // A lookup that throws, such as a FunctionType missing from a ChannelDic, returns
                // false with caliItemId left at 0.
                return false;
            }

            // Any index not listed, including the temperature items, returns false.
            return false;
        }

        /// <summary>
        /// 通讯质量测试
        /// </summary>
        /// <returns></returns>        
        private static bool CommunicationQualityTest(CommandInfo commandInfo)
        {
            // This echoes parameter 0 with its first and last characters removed. For example, a
            // 7-character quoted "hello" comes back as hello.
            ScpiListener.Entity.WriteToOutBuffer(commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2));
            return true;
        }

        /// <summary>
        /// 读取序列号
        /// </summary>
        private static bool GetSerialNumber(CommandInfo commandInfo)
        {
            // The value of SOLVIZAHost.SerialNumber is sent as it is.
            ScpiListener.Entity.WriteToOutBuffer(SOLVIZAHost.SerialNumber);

            return true;
        }
        /// <summary>
        /// 设置序列号
        /// </summary>
        private static bool SetSerialNumber(CommandInfo commandInfo)
        {
            // Any value, including an empty one, is stored without validation and without
            // unwrapping.
            SOLVIZAHost.SerialNumber = commandInfo.ParamInfo[0].Value;

            return true;
        }
        /// <summary>
        /// 模型
        /// </summary>
        private static bool GetModel(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(SOLVIZAHost.Model);

            return true;
        }
        /// <summary>
        /// 设置模型
        /// </summary>
        private static bool SetModel(CommandInfo commandInfo)
        {
            bool isSuccess = false;
            string model = string.Empty;
            // Model is the only identity setter here that rejects null or empty input, which it
            // reports as Invalid_Version.
            model = commandInfo.ParamInfo[0].Value;

            if (string.IsNullOrEmpty(model))
                AddMessageToErrorQueue(ExecutionError.Invalid_Version, commandInfo);
            else
            {
                SOLVIZAHost.Model = model;
                isSuccess = true;
            }

            return isSuccess;
        }
        /// <summary>
        /// 设备标签
        /// </summary>
        private static bool GetTag(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(SOLVIZAHost.Tag);

            return true;
        }
        /// <summary>
        /// 设置设备标签
        /// </summary>
        private static bool SetTag(CommandInfo commandInfo)
        {
            // The tag, name and GUID setters store parameter 0 verbatim, like the serial number.
            SOLVIZAHost.Tag = commandInfo.ParamInfo[0].Value;

            return true;
        }
        /// <summary>
        /// 过程变量
        /// </summary>
        private static bool GetName(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(SOLVIZAHost.Name);

            return true;
        }
        /// <summary>
        /// 设置过程变量
        /// </summary>
        private static bool SetName(CommandInfo commandInfo)
        {
            SOLVIZAHost.Name = commandInfo.ParamInfo[0].Value;

            return true;
        }
        /// <summary>
        /// GUID
        /// </summary>
        private static bool GetGuid(CommandInfo commandInfo)
        {
            ScpiListener.Entity.WriteToOutBuffer(SOLVIZAHost.Guid);

            return true;
        }
        /// <summary>
        /// 设置GUID
        /// </summary>
        private static bool SetGuid(CommandInfo commandInfo)
        {
            SOLVIZAHost.Guid = commandInfo.ParamInfo[0].Value;

            return true;
        }

        /// <summary>
        /// 读取配置文件字段的值
        /// </summary>
        private static bool QueryProfileFieldValue(CommandInfo commandInfo)
        {
            string absolutePath = string.Empty;

            // A value of two characters or fewer would leave nothing after the wrapping characters
            // are removed, so it is rejected as Invalid_Version.
            if (commandInfo.ParamInfo[0].Value.Length <= 2)
            {
                AddMessageToErrorQueue(ExecutionError.Invalid_Version, commandInfo);
                return false;
            }

            // The path is unwrapped, but the section and key names are used as given.
            absolutePath = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            string sectionName = commandInfo.ParamInfo[1].Value;
            string keyName = commandInfo.ParamInfo[2].Value;

            // A missing file is reported as data out of range rather than as a file error.
            if (!File.Exists(absolutePath))
            {
                AddMessageToErrorQueue(ExecutionError.Data_Out_of_Range, commandInfo);
                return false;
            }

            iProfile o_ConfigFile = new iProfile(absolutePath);
            // Whatever GetValue returns for the section and key is written as the reply.
            string str = o_ConfigFile.GetValue(sectionName, keyName);

            ScpiListener.Entity.WriteToOutBuffer(str);
            return true;
        }

        /// <summary>
        /// 设置设置文件字段的值
        /// </summary>
        private static bool SetProfileFieldValue(CommandInfo commandInfo)
        {
            // Both the path and the new value are wrapped strings and must hold at least one
            // character inside the wrapping.
            if (commandInfo.ParamInfo[0].Value.Length <= 2 || commandInfo.ParamInfo[3].Value.Length <= 2)
            {
                AddMessageToErrorQueue(ExecutionError.Invalid_Version, commandInfo);
                return false;
            }
            string absolutePath = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
            string sectionName = commandInfo.ParamInfo[1].Value;
            string keyName = commandInfo.ParamInfo[2].Value;
            string keyValue = commandInfo.ParamInfo[3].Value.Substring(1, commandInfo.ParamInfo[3].Value.Length - 2);
            if (!File.Exists(absolutePath))
            {
                AddMessageToErrorQueue(ExecutionError.Data_Out_of_Range, commandInfo);
                return false;
            }

            bool isOK = false;
            // Exceptions from opening or writing the profile are swallowed here. They leave isOK
            // false and surface as an undefined execution error.
            try
            {
                iProfile o_ConfigFile = new iProfile(absolutePath);
                isOK = o_ConfigFile.SetValue(sectionName, keyName, keyValue);
            }
            catch (Exception)
            {
            }

            if (isOK)
                return true;
            else
            {
                AddMessageToErrorQueue(ExecutionError.Undefined, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 读取固件的版本号
        /// </summary>
        private static bool QureyAppVersion(CommandInfo commandInfo)
        {
            // An empty parameter returns the host application version prefixed with "SOLVIZA ".
            if (commandInfo.ParamInfo[0].Value == string.Empty)
            {
                string appVersion = SOLVIZAHost.AppVersion.ToString();
                ScpiListener.Entity.WriteToOutBuffer(string.Format("SOLVIZA {0}", appVersion));
                return true;
            }

            if (commandInfo.ParamInfo[0].Value == "ALL")
            {
                // DLLs are listed only when their DirectoryName equals the startup path. EXE
                // results are listed without that check.
                string path = Utility.StartupPath;
                string tempString = "";

                FileInfo[] fi = SearchFiles(@"*.dll", path);
                foreach (FileInfo fj in fi)
                {
                    if (fj.DirectoryName == path)
                    {
                        Assembly asm = System.Reflection.Assembly.LoadFrom(fj.FullName);

                        // The reported version comes from GetProductVersionCe on the file path,
                        // and a null result is printed as Null.
                        Version v1 = Native.GetProductVersionCe(fj.FullName);

                        // Each entry is the quoted file name, a comma, the version and a newline,
                        // for example "app.dll",1.2.0.0.
                        tempString += string.Format("\"{0}\",{1}\n", fj.Name, v1 == null ? "Null" : v1.ToString());
                    }
                }

                FileInfo[] fi2 = SearchFiles(@"*.exe", path);
                foreach (FileInfo fj in fi2)
                {
                    Assembly asm = System.Reflection.Assembly.LoadFrom(fj.FullName);

                    Version v1 = Native.GetProductVersionCe(fj.FullName);

                    tempString += string.Format("\"{0}\",{1}\n", fj.Name, v1 == null ? "Null" : v1.ToString());

                }
                // This builds a definite-length block header from the payload length plus one,
                // preceded by that number's digit count. For a 57-character list, len_len is "58"
                // and the reply begins #258, then a newline and the list.
                string len_len = string.Format("{0}", tempString.Length + 1);
                ScpiListener.Entity.WriteToOutBuffer(string.Format("#{0}{1}\n{2}", len_len.Length, len_len, tempString));
            }
            else
            {
                // Any other parameter is a wrapped file path, and a missing file is reported as
                // data out of range.
                string tmpPath = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);
                if (!File.Exists(tmpPath))
                {
                    AddMessageToErrorQueue(ExecutionError.Data_Out_of_Range, commandInfo);
                    return false;
                }
                // A leading backslash is added so the path is rooted before the file is loaded and
                // its version read.
                if (!tmpPath.StartsWith("\\"))
                {
                    tmpPath = "\\" + tmpPath;
                }
                Assembly asm = System.Reflection.Assembly.LoadFrom(tmpPath);
                Version v1 = Native.GetProductVersionCe(tmpPath);
                // For a single file, only the version or Null is returned, without the file name.
                ScpiListener.Entity.WriteToOutBuffer(v1 == null ? "Null" : v1.ToString());
            }
            return true;
        }
    }
}
