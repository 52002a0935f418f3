// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.RTDCVDSensor: a platinum sensor record with its Callendar-Van Dusen coefficients.
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class RTDCVDSensor : TemperatureSensorInfo
    {
        public RTDCVDSensor()
            : base(SensorType.ClassicalRTD)
        {
        }

        protected RTDCVDSensor(SensorType type)
            : base(type)
        {
        }

        public double R0 { get; set; }
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double eMin { get; set; }
        public double eMax { get; set; }
    }
}
