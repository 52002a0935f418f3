// Stand-in for the outside framework's XmasCE.Formulae.Temperature.NTCS.NTC_Steinhart_Hart2.
using System;
using XmasCE.Application.Core;

namespace XmasCE.Formulae.Temperature.NTCS
{
    /// <summary>A thermistor by the Steinhart-Hart equation 1/T = a + b·ln R + c·(ln R)³ (T in kelvin).</summary>
    public class NTC_Steinhart_Hart2 : TemperatureSensor
    {
        public NTC_Steinhart_Hart2(string id, string sn, string name, string officalName, int temperatureUnitId, double tMin, double tMax, double a, double b, double c)
            : base(id, sn, name, officalName, temperatureUnitId, tMin, tMax)
        {
            A = a;
            B = b;
            C = c;
        }

        public double A { get; private set; }
        public double B { get; private set; }
        public double C { get; private set; }

        public override int ElectricalUnitId
        {
            get { return ElectricUnit.ohm.Id; }
        }

        /// <summary>R from the cubic in ln R (Cardano's real root).</summary>
        public override double ConvertToElectrical(double celsius)
        {
            double x = (A - 1 / (celsius + 273.15)) / C;
            double y = Math.Sqrt(Math.Pow(B / (3 * C), 3) + x * x / 4);
            return Math.Exp(Math.Pow(y - x / 2, 1.0 / 3) - Math.Pow(y + x / 2, 1.0 / 3));
        }
    }
}
