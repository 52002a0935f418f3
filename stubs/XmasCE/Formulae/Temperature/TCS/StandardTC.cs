// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TCS.StandardTC: a standard
// (reference) thermocouple of a base type with its own calibration points.
using System.Collections.Generic;

namespace XmasCE.Formulae.Temperature.TCS
{
    public class StandardTC : TC
    {
        public StandardTC(string id, string sn, string name, TC baseTC, Dictionary<double, double> sensorParameter)
            : base(id, sn, name, baseTC.OfficalName, baseTC.TMin, baseTC.TMax)
        {
            BaseTC = baseTC;
            SensorParameter = sensorParameter ?? new Dictionary<double, double>();
        }

        public TC BaseTC { get; private set; }

        /// <summary>The calibration points of the sensor.</summary>
        public Dictionary<double, double> SensorParameter { get; private set; }
    }

}
