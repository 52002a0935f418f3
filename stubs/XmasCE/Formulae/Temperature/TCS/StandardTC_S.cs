// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TCS.StandardTC_S.
using System.Collections.Generic;

namespace XmasCE.Formulae.Temperature.TCS
{
    public class StandardTC_S : StandardTC
    {
        public StandardTC_S(string id, string sn, string name, TC baseTC, Dictionary<double, double> sensorParameter, int paramType)
            : base(id, sn, name, baseTC, sensorParameter)
        {
            ParamType = paramType;
        }

        public int ParamType { get; private set; }
    }
}
