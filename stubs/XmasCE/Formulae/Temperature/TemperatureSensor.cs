// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TemperatureSensor: a
// temperature sensor (type, identity and range) and the electrical value it gives at a temperature.
using XmasCE.Application.Core;

namespace XmasCE.Formulae.Temperature
{
    public abstract class TemperatureSensor
    {
        protected TemperatureSensor(string id, string sn, string name, string officalName, int temperatureUnitId, double tMin, double tMax)
        {
            Id = id;
            Sn = sn;
            Name = name;
            OfficalName = officalName;
            TemperatureUnitId = temperatureUnitId;
            TMin = tMin;
            TMax = tMax;
        }

        /// <summary>The record id (Guid text) of a user sensor; empty for a built-in type.</summary>
        public string Id { get; protected set; }
        public string Sn { get; protected set; }
        public string Name { get; protected set; }
        public string OfficalName { get; protected set; }
        public int TemperatureUnitId { get; protected set; }
        public double TMin { get; protected set; }
        public double TMax { get; protected set; }

        /// <summary>The sensor record this sensor was built from, if any.</summary>
        public object BindingSensorInfo { get; set; }

        /// <summary>False for a plain resistance or voltage input, which gives no temperature.</summary>
        public virtual bool IsTemperatureConvertible
        {
            get { return true; }
        }

        /// <summary>The unit of the sensor's electrical value (Ω or mV).</summary>
        public abstract int ElectricalUnitId { get; }

        /// <summary>The electrical value at the temperature in °C; NaN where this sensor type has no formula here.</summary>
        public virtual double ConvertToElectrical(double celsius)
        {
            return double.NaN;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
