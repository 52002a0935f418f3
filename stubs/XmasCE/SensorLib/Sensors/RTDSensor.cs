// Stand-in for the outside framework's XmasCE.SensorLib.Sensors.RTDSensor: a smart RTD record,
// a built-in RTD type (BaseSensorName) with its own R0.
using System;
using XmasCE.Formulae.Temperature.RTDS;
using XmasCE.SensorLib.Enums;

namespace XmasCE.SensorLib.Sensors
{
    public class RTDSensor : TemperatureSensorInfo
    {
        public RTDSensor()
            : base(SensorType.Smart)
        {
        }

        public RTDSensor(Guid id, string name, DateTime dueDate, int temperatureUnitId, string baseSensorName, string sn, double r0, RTD sensor, bool isReadOnly)
            : this()
        {
            Id = id;
            Name = name;
            DueDate = dueDate;
            TemperatureUnitId = temperatureUnitId;
            BaseSensorName = baseSensorName;
            SN = sn;
            R0 = r0;
            TMin = sensor.TMin;
            TMax = sensor.TMax;
            IsReadOnly = isReadOnly;
        }

        public string BaseSensorName { get; set; }
        public double R0 { get; set; }
    }
}
