// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.TCStandardSensor: a standard thermocouple record with its calibration points.
using System.Collections.Generic;
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class TCStandardSensor : TemperatureSensorInfo
    {
        public TCStandardSensor()
            : base(SensorType.StandardTC_B)
        {
        }

        protected TCStandardSensor(SensorType type)
            : base(type)
        {
        }

        public Dictionary<double, double> SensorParameter { get; set; } = new Dictionary<double, double>();
    }
}
