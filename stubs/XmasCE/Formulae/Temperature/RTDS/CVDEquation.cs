// Stand-in for the outside framework's XmasCE.Formulae.Temperature.RTDS.CVDEquation: a platinum
// sensor with its own Callendar-Van Dusen coefficients.
using XmasCE.Application.Core;

namespace XmasCE.Formulae.Temperature.RTDS
{
    public class CVDEquation : TemperatureSensor
    {
        public CVDEquation(string id, string sn, string name, string officalName, int temperatureUnitId, double r0, double a, double b, double c,
            double eMin, double eMax, double tMin, double tMax)
            : base(id, sn, name, officalName, temperatureUnitId, tMin, tMax)
        {
            R0 = r0;
            A = a;
            B = b;
            C = c;
            EMin = eMin;
            EMax = eMax;
        }

        public double R0 { get; private set; }
        public double A { get; private set; }
        public double B { get; private set; }
        public double C { get; private set; }
        public double EMin { get; private set; }
        public double EMax { get; private set; }

        public override int ElectricalUnitId
        {
            get { return ElectricUnit.ohm.Id; }
        }

        public override double ConvertToElectrical(double t)
        {
            return R0 * (1 + A * t + B * t * t + (t < 0 ? C * (t - 100) * t * t * t : 0));
        }
    }
}
