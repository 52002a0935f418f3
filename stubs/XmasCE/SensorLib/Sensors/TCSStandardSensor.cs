// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.TCSStandardSensor: a standard type S thermocouple record.
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class TCSStandardSensor : TCStandardSensor
    {
        public TCSStandardSensor()
            : base(SensorType.StandardTC_S)
        {
        }

        protected TCSStandardSensor(SensorType type)
            : base(type)
        {
        }

        public int ParamType { get; set; }
    }
}
