// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.NTCSensor: a thermistor record by its β model.
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class NTCSensor : TemperatureSensorInfo
    {
        public NTCSensor()
            : base(SensorType.NTC)
        {
        }

        protected NTCSensor(SensorType type)
            : base(type)
        {
        }

        public double Rn { get; set; }
        public double Tn { get; set; }
        public double B { get; set; }
    }
}
