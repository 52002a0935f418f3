/*
 * Connects the stored sensor table with the temperature conversion objects. InitializeSensorLib
 * opens the table on dataFilePath and seeds it once with built-in RTD types. GetSensor reloads a
 * record by Id and builds the matching conversion object with the record attached as
 * BindingSensorInfo. GetSensorShowStr and GetSensorInfoShowStr choose between name and serial
 * number using the per-type display settings in SystemSettings. Every other method reads through
 * TableUUTSensor, so InitializeSensorLib is called before them.
 */
using System;
using System.Drawing;
using System.Linq;
using XmasCE.Formulae.Temperature;
using XmasCE.Formulae.Temperature.NTCS;
using XmasCE.Formulae.Temperature.RTDS;
using XmasCE.Formulae.Temperature.SPRTS;
using XmasCE.Formulae.Temperature.TCS;
using XmasCE.IO.Profile;
using XmasCE.SensorLib;
using XmasCE.SensorLib.DataAccess;
using XmasCE.SensorLib.Enums;
using XmasCE.SensorLib.Sensors;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Core.Module
{
    public static class SensorInfosMgr
    {
        #region Profile Content

        /// <summary>
        /// Sensor database under the profiles folder; InitializeSensorLib opens the table on this
        /// file.
        /// </summary>
        public static readonly string dataFilePath = string.Format("{0}/SensorLib/Sensors.db", FilePath.Profiles);
        public static readonly Color HeadTextCustomColor = Color.FromArgb(85, 111, 181);
        public static readonly Color HeadTextIndustyColor = Color.FromArgb(90, 90, 90);

        /// <summary>
        /// Header labels for sensor categories; only StandardRTDHead comes from the localized
        /// strings, the others are fixed text.
        /// </summary>
        public static readonly string RTDHead = "RTD";
        public static readonly string StandardRTDHead = SOLVIZA.Resources.StringsManager.GetString("SOLVIZA_Sensor_RTDSensors");
        public static readonly string SPRTHead = "ITS-90";
        public static readonly string CVDHead = "CVD";
        public static readonly string NTCHead = "NTC";
        public static readonly string SmartHead = "Smart";
        public static readonly string TCHead = "TC";
        public static readonly string STCHead = "Standard TC";
        public static readonly string CustomTCHead = "Custom TC";

        /// <summary>
        /// Static initializers run in text order, so SmartHead, SPRTHead and CVDHead are already
        /// set, giving "Smart ITS-90" and "Smart CVD"; moving these lines above them would format
        /// nulls as empty text.
        /// </summary>
        public static string SmartSPRTHead = string.Format("{0} {1}", SmartHead, SPRTHead);
        public static string SmartCVDHead = string.Format("{0} {1}", SmartHead, CVDHead);

        #endregion

        #region Methods

        /// <summary>
        /// 初始化传感器Lib,如果是第一次启动,加入已经定义的温度类型的RTD传感器
        /// </summary>
        public static void InitializeSensorLib()
        {
            TableUUTSensor.InitializeTableUUTSensor(dataFilePath);

            // Seeding needs both the flag unset and an empty table; if rows already exist the flag
            // stays unset and the count check repeats on each start.
            if (!SystemSettings.IsSensorTableInitialized)
            {
                if (TableUUTSensor.GetTotalCount() == 0)
                {
                    RTD[] rtds = RTD.UserRTDs;

                    // Walks the built-in list from last to first and adds only RTD types that can
                    // convert to temperature, each under a fresh Guid.
                    for (int i = rtds.Length - 1; i >= 0; i--)
                    {
                        RTD sensor = rtds[i];

                        if (sensor.IsTemperatureConvertible)
                        {
                            TemperatureSensorInfo sensorInfo =
                                new RTDSensor(System.Guid.NewGuid(), sensor.Name, new System.DateTime(2099, 12, 31), 0,
                                              sensor.Name, string.Empty, sensor.R0, sensor,false);
                            TableUUTSensor.AddSensor(sensorInfo);
                        }
                    }
                    // Once set, later starts skip seeding even if the table is emptied afterwards.
                    SystemSettings.IsSensorTableInitialized = true;
                }
            }
        }

        /// <summary>
        /// 得到传感器
        /// </summary>
        public static TemperatureSensor GetSensor(TemperatureSensorInfo sensorInfo)
        {
            TemperatureSensor sensor = null;
            // A null argument, or an Id no longer in the table, returns null.
            if (sensorInfo == null) return sensor;
            // Reloading by Id means the stored record, not the caller's copy, supplies every
            // parameter and becomes the bound info.
            sensorInfo = TableUUTSensor.GetSensor(sensorInfo.Id);
            if (sensorInfo == null) return sensor;
            switch (sensorInfo.Type)
            {
                // Each case casts the record to the class for its SensorType, builds the
                // conversion object from the stored coefficients and range, and binds the record.
                case SensorType.ClassicalRTD:
                    RTDCVDSensor rtdcvdSensor = sensorInfo as RTDCVDSensor;
                    sensor = new CVDEquation(sensorInfo.Id.ToString(), sensorInfo.SN, sensorInfo.Name, sensorInfo.Name,
                                             rtdcvdSensor.TemperatureUnitId, rtdcvdSensor.R0, rtdcvdSensor.A,
                                             rtdcvdSensor.B, rtdcvdSensor.C, rtdcvdSensor.eMin, rtdcvdSensor.eMax,
                                             rtdcvdSensor.TMin, rtdcvdSensor.TMax);
                    sensor.BindingSensorInfo = rtdcvdSensor;
                    break;
                case SensorType.SPRT:
                    SPRTSensor sprtSensor = sensorInfo as SPRTSensor;
                    // Both range enums are converted through int, so SPRT_LR_Type and SRPT_HR_Type
                    // must keep the same numeric values as the record's LRType and HRType.
                    sensor = new SPRT(sensorInfo.Id.ToString(), sensorInfo.SN, sensorInfo.Name, sensorInfo.Name,
                                      sprtSensor.TemperatureUnitId, sprtSensor.TMin, sprtSensor.TMax, sprtSensor.Rtp,
                                      sprtSensor.W660_323, sprtSensor.a, sprtSensor.b, sprtSensor.c, sprtSensor.d,
                                      sprtSensor.a4, sprtSensor.b4, (SPRT_LR_Type)(int)sprtSensor.LRType,
                                      (SRPT_HR_Type)(int)sprtSensor.HRType);
                    sensor.BindingSensorInfo = sprtSensor;
                    break;
                case SensorType.Smart:
                    RTDSensor rtdSensor = sensorInfo as RTDSensor;
                    // Smart records hold no coefficients: the base RTD is found by its official
                    // name and combined with the record's R0.
                    sensor = new RTD(RTD.GetRTDByOfficalName(rtdSensor.BaseSensorName, false), rtdSensor.R0,
                                     rtdSensor.Name, sensorInfo.Id.ToString(), sensorInfo.SN, true);
                    sensor.BindingSensorInfo = rtdSensor;
                    break;
                case SensorType.NTC:
                    NTCSensor ntcSensor = sensorInfo as NTCSensor;
                    sensor = new NTC(sensorInfo.Id.ToString(), sensorInfo.SN, ntcSensor.Name, ntcSensor.Name,
                                     ntcSensor.TemperatureUnitId, ntcSensor.TMin, ntcSensor.TMax, ntcSensor.Rn,
                                     ntcSensor.Tn, ntcSensor.B);
                    sensor.BindingSensorInfo = ntcSensor;
                    break;
                case SensorType.NTC_SH2:
                    NTC_SH2Sensor ntcshSensor = sensorInfo as NTC_SH2Sensor;
                    sensor = new NTC_Steinhart_Hart2(sensorInfo.Id.ToString(), sensorInfo.SN, ntcshSensor.Name, ntcshSensor.Name, ntcshSensor.TemperatureUnitId, ntcshSensor.TMin, ntcshSensor.TMax, ntcshSensor.a, ntcshSensor.b, ntcshSensor.c);
                    sensor.BindingSensorInfo = ntcshSensor;
                    break;
                case SensorType.StandardTC_B:
                    TCStandardSensor stcSensor = sensorInfo as TCBStandardSensor;
                    sensor = new StandardTC_B(stcSensor.Id.ToString(), stcSensor.SN, stcSensor.Name, TC.B, stcSensor.SensorParameter);
                    sensor.BindingSensorInfo = stcSensor;
                    break;
                case SensorType.StandardTC_S:
                    TCSStandardSensor stcsSensor = sensorInfo as TCSStandardSensor;
                    sensor = new StandardTC_S(stcsSensor.Id.ToString(), stcsSensor.SN, stcsSensor.Name, TC.S, stcsSensor.SensorParameter, stcsSensor.ParamType);
                    sensor.BindingSensorInfo = stcsSensor;
                    break;
                case SensorType.CustomTC:
                    CustomTCSensor ctcSesnor = sensorInfo as CustomTCSensor;
                    // With ParamType 0 the range is the stored TMin and TMax; with any other
                    // ParamType it is the smallest and largest SensorParameter value, so values
                    // 10, 400 and 1200 give 10 to 1200.
                    sensor = new CustomTC(sensorInfo.Id.ToString(), sensorInfo.Name, sensorInfo.SN, TC.GetTCByName(ctcSesnor.BaseTCName), ctcSesnor.ParamType, ctcSesnor.A, ctcSesnor.B, ctcSesnor.C, ctcSesnor.D,
                        ctcSesnor.ParamType == 0 ? ctcSesnor.TMin : ctcSesnor.SensorParameter.Values.Min(),
                        ctcSesnor.ParamType == 0 ? ctcSesnor.TMax : ctcSesnor.SensorParameter.Values.Max());
                    sensor.BindingSensorInfo = ctcSesnor;
                    break;
                // Standard SPRT and CVD types, and any unlisted type, produce no sensor, so null
                // is returned.
                case SensorType.SPRTStandard:
                case SensorType.ClassicalRTDStandard:
                default:
                    break;
            }
            return sensor;
        }

        /// <summary>
        /// 根据RTD SN显示规则决定是否显示SN
        /// </summary>
        public static string GetSensorShowStr(TemperatureSensor sensor)
        {
            // A null sensor yields an empty string.
            if (sensor != null)
            {
                // A matching table record decides the text through GetSensorInfoShowStr; new Guid
                // throws FormatException when Id is not valid Guid text.
                if (!string.IsNullOrEmpty(sensor.Id))
                {
                    TemperatureSensorInfo sensorInfo = TableUUTSensor.GetSensor(new Guid(sensor.Id));
                    if (sensorInfo != null)
                    {
                        return GetSensorInfoShowStr(sensorInfo);
                    }
                }
                // Without a record the runtime type picks the setting; checks run in this order
                // and the first match wins.
                if (sensor is SPRT)
                {
                    return SystemSettings.SPRTDisplay == SensorDisplay.Name ? sensor.Name : sensor.Sn;
                }
                if (sensor is CVDEquation)
                {
                    return SystemSettings.CVDDisplay == SensorDisplay.Name ? sensor.Name : sensor.Sn;
                }
                if (sensor is NTC || sensor is NTC_Steinhart_Hart2)
                {
                    return SystemSettings.ThermistroDisplay == SensorDisplay.Name ? sensor.Name : sensor.Sn;
                }
                // Built-in RTD types always show their name whatever RTDDisplay says; this must
                // stay ahead of the final RTD fallback.
                if (RTD.UserRTDs.Contains(sensor))
                {
                    return sensor.Name;
                }
                if (sensor is TC || sensor is StandardTC)
                {
                    return SystemSettings.TCDisplay == SensorDisplay.Name ? sensor.Name : sensor.Sn;
                }
                // Any sensor matching none of the checks above is shown by the RTD setting.
                return SystemSettings.RTDDisplay == SensorDisplay.Name ? sensor.Name : sensor.Sn;
            }
            return string.Empty;
        }

        public static string GetSensorInfoShowStr(TemperatureSensorInfo sensorInfo)
        {
            // Starting from the name means types without a case, such as standard SPRT and every
            // thermocouple type, always show the name.
            string showStr = string.Empty;
            if (sensorInfo != null)
            {
                showStr = sensorInfo.Name;
                switch (sensorInfo.Type)
                {
                    // Smart records follow the RTD setting.
                    case SensorType.Smart: //RTD
                        if (SystemSettings.RTDDisplay == SensorDisplay.SN) showStr = sensorInfo.SN;
                        break;
                    case SensorType.SPRT: //SPRT
                        // Read-only SPRT and CVD records follow SmartDisplay instead of their own
                        // setting: a read-only SPRT with SmartDisplay SN and SPRTDisplay Name
                        // shows its SN.
                        if (sensorInfo.IsReadOnly)
                        {
                            if (SystemSettings.SmartDisplay == SensorDisplay.SN) showStr = sensorInfo.SN;
                        }
                        else
                        {
                            if (SystemSettings.SPRTDisplay == SensorDisplay.SN) showStr = sensorInfo.SN;
                        }
                        break;
                    case SensorType.ClassicalRTD:  //CVD
                        if (sensorInfo.IsReadOnly)
                        {
                            if (SystemSettings.SmartDisplay == SensorDisplay.SN) showStr = sensorInfo.SN;
                        }
                        else
                        {
                            if (SystemSettings.CVDDisplay == SensorDisplay.SN) showStr = sensorInfo.SN;
                        }
                        break;
                    case SensorType.SPRTStandard:  //SPRT
                        break;
                    case SensorType.NTC:  //NTC
                    // Both thermistor types share ThermistroDisplay.
                    case SensorType.NTC_SH2:
                        if (SystemSettings.ThermistroDisplay == SensorDisplay.SN) showStr = sensorInfo.SN;
                        break;
                }
            }
            return showStr;
        }
        #endregion
    }
}
