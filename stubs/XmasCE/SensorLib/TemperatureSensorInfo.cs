// Stand-in for the outside framework's XmasCE.SensorLib.TemperatureSensorInfo: a sensor record of
// the sensor table (identity, type, range and the coefficients of its kind, as public properties).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib
{
    public abstract class TemperatureSensorInfo
    {
        protected TemperatureSensorInfo(SensorType type)
        {
            Type = type;
            Id = Guid.NewGuid();
            Name = string.Empty;
            SN = string.Empty;
            DueDate = DateTime.MaxValue;
        }

        public SensorType Type { get; private set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string SN { get; set; }
        public DateTime DueDate { get; set; }
        public bool IsReadOnly { get; set; }
        public int TemperatureUnitId { get; set; }
        public double TMin { get; set; }
        public double TMax { get; set; }

        /// <summary>The writable properties that the record keeps besides its identity, by name.</summary>
        internal IEnumerable<PropertyInfo> Values()
        {
            foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanWrite && p.GetSetMethod() != null && p.Name != "Id")
                    yield return p;
        }

        internal static string Format(object value)
        {
            Dictionary<double, double> points = value as Dictionary<double, double>;
            if (points != null)
            {
                List<string> pairs = new List<string>();
                foreach (KeyValuePair<double, double> point in points)
                    pairs.Add(point.Key.ToString("R", CultureInfo.InvariantCulture) + ":" + point.Value.ToString("R", CultureInfo.InvariantCulture));
                return string.Join(",", pairs.ToArray());
            }
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is DateTime)
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object Parse(Type type, string text)
        {
            if (type == typeof(Dictionary<double, double>))
            {
                Dictionary<double, double> points = new Dictionary<double, double>();
                foreach (string pair in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split(':');
                    points[double.Parse(kv[0], CultureInfo.InvariantCulture)] = double.Parse(kv[1], CultureInfo.InvariantCulture);
                }
                return points;
            }
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The record's coefficients as "name=value;..." text, that text's bytes (UTF-8) and the count of values.</summary>
        public static byte[] SerializeTemperatureSensorInfo(TemperatureSensorInfo info, out string calibrationInfo, out ushort sectionCount)
        {
            List<string> values = new List<string>();
            foreach (PropertyInfo p in info.Values())
                if (p.DeclaringType != typeof(TemperatureSensorInfo))
                    values.Add(p.Name + "=" + Format(p.GetValue(info, null)));
            calibrationInfo = string.Join(";", values.ToArray());
            sectionCount = (ushort)values.Count;
            return Encoding.UTF8.GetBytes(calibrationInfo);
        }
    }
}
