// Stand-in for the outside framework's XmasCE.SensorLib.DataAccess.TableUUTSensor: the table of
// the user's sensors, one section per record (its id) in a settings file, the record's type and
// properties as keys.
using System;
using System.Collections.Generic;
using System.Reflection;
using XmasCE.IO.Profile;
using XmasCE.SensorLib.Enums;
using XmasCE.SensorLib.Sensors;

namespace XmasCE.SensorLib.DataAccess
{
    public static class TableUUTSensor
    {
        private static iProfile table;

        private static readonly Dictionary<SensorType, Type> RecordTypes = new Dictionary<SensorType, Type>
        {
            { SensorType.Smart, typeof(RTDSensor) },
            { SensorType.ClassicalRTD, typeof(RTDCVDSensor) },
            { SensorType.ClassicalRTDStandard, typeof(RTDCVDSensor) },
            { SensorType.SPRT, typeof(SPRTSensor) },
            { SensorType.SPRTStandard, typeof(SPRTSensor) },
            { SensorType.NTC, typeof(NTCSensor) },
            { SensorType.NTC_SH2, typeof(NTC_SH2Sensor) },
            { SensorType.StandardTC_B, typeof(TCBStandardSensor) },
            { SensorType.StandardTC_S, typeof(TCSStandardSensor) },
            { SensorType.CustomTC, typeof(CustomTCSensor) }
        };

        /// <summary>Opens the table kept in the file.</summary>
        public static void InitializeTableUUTSensor(string path)
        {
            table = new iProfile(path);
        }

        public static int GetTotalCount()
        {
            return table.GetSections().Length;
        }

        public static bool AddSensor(TemperatureSensorInfo info)
        {
            string section = info.Id.ToString();
            bool ok = table.SetValue(section, "Type", info.Type);
            foreach (PropertyInfo p in info.Values())
                ok &= table.SetValue(section, p.Name, TemperatureSensorInfo.Format(p.GetValue(info, null)));
            return ok;
        }

        /// <summary>The record with the id; null where there is none.</summary>
        public static TemperatureSensorInfo GetSensor(Guid id)
        {
            string section = id.ToString();
            string type = table.GetValue(section, "Type", null);
            if (type == null)
                return null;
            TemperatureSensorInfo info = (TemperatureSensorInfo)Activator.CreateInstance(RecordTypes[(SensorType)Enum.Parse(typeof(SensorType), type)]);
            info.Id = id;
            foreach (PropertyInfo p in info.Values())
            {
                string text = table.GetValue(section, p.Name, null);
                if (text != null)
                    p.SetValue(info, TemperatureSensorInfo.Parse(p.PropertyType, text), null);
            }
            return info;
        }

        public static List<TemperatureSensorInfo> GetSensorInfo(SearchCondition condition)
        {
            List<TemperatureSensorInfo> found = new List<TemperatureSensorInfo>();
            foreach (string section in table.GetSections())
            {
                TemperatureSensorInfo info = GetSensor(new Guid(section));
                if (condition.SearchAll
                    || (!condition.IsReadOnlyEnable || info.IsReadOnly == condition.IsReadOnly)
                    && (string.IsNullOrEmpty(condition.SensorString)
                        || info.Name.IndexOf(condition.SensorString, StringComparison.OrdinalIgnoreCase) >= 0
                        || info.SN.IndexOf(condition.SensorString, StringComparison.OrdinalIgnoreCase) >= 0))
                    found.Add(info);
            }
            return found;
        }
    }
}
