// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TCS.StandardTC_B.
using System.Collections.Generic;

namespace XmasCE.Formulae.Temperature.TCS
{
    public class StandardTC_B : StandardTC
    {
        public StandardTC_B(string id, string sn, string name, TC baseTC, Dictionary<double, double> sensorParameter)
            : base(id, sn, name, baseTC, sensorParameter)
        {
        }
    }
}
