// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.TCBStandardSensor: a standard type B thermocouple record.
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class TCBStandardSensor : TCStandardSensor
    {
        public TCBStandardSensor()
            : base(SensorType.StandardTC_B)
        {
        }

        protected TCBStandardSensor(SensorType type)
            : base(type)
        {
        }
    }
}
