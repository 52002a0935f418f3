// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TCS.CustomTC: a thermocouple
// of a base type with the user's correction polynomial (A to D) over its own range.
namespace XmasCE.Formulae.Temperature.TCS
{
    public class CustomTC : TC
    {
        public CustomTC(string id, string name, string sn, TC baseTC, int paramType, double a, double b, double c, double d, double tMin, double tMax)
            : base(id, sn, name, baseTC.OfficalName, tMin, tMax)
        {
            BaseTC = baseTC;
            ParamType = paramType;
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public TC BaseTC { get; private set; }
        public int ParamType { get; private set; }
        public double A { get; private set; }
        public double B { get; private set; }
        public double C { get; private set; }
        public double D { get; private set; }
    }
}
