// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.NTC_SH2Sensor: a thermistor record by its Steinhart-Hart coefficients.
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class NTC_SH2Sensor : TemperatureSensorInfo
    {
        public NTC_SH2Sensor()
            : base(SensorType.NTC_SH2)
        {
        }

        protected NTC_SH2Sensor(SensorType type)
            : base(type)
        {
        }

        public double a { get; set; }
        public double b { get; set; }
        public double c { get; set; }
    }
}
