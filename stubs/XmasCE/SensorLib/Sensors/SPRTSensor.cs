// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.SPRTSensor: an SPRT record with its ITS-90 calibration.
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class SPRTSensor : TemperatureSensorInfo
    {
        public SPRTSensor()
            : base(SensorType.SPRT)
        {
        }

        protected SPRTSensor(SensorType type)
            : base(type)
        {
        }

        public double Rtp { get; set; }
        public double W660_323 { get; set; }
        public double a { get; set; }
        public double b { get; set; }
        public double c { get; set; }
        public double d { get; set; }
        public double a4 { get; set; }
        public double b4 { get; set; }
        public int LRType { get; set; }
        public int HRType { get; set; }
    }
}
