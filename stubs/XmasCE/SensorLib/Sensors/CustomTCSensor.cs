// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.CustomTCSensor: a thermocouple record of a base type with the user's correction.
using System.Collections.Generic;
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class CustomTCSensor : TemperatureSensorInfo
    {
        public CustomTCSensor()
            : base(SensorType.CustomTC)
        {
        }

        protected CustomTCSensor(SensorType type)
            : base(type)
        {
        }

        public string BaseTCName { get; set; }
        public int ParamType { get; set; }
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }
        public Dictionary<double, double> SensorParameter { get; set; } = new Dictionary<double, double>();
    }
}
