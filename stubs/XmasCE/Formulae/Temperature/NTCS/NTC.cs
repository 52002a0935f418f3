// Stand-in for the outside framework's XmasCE.Formulae.Temperature.NTCS.NTC: a thermistor by its
// β model, R = Rn·exp(β(1/T − 1/Tn)), T and Tn in kelvin (Tn given in °C).
using System;
using XmasCE.Application.Core;

namespace XmasCE.Formulae.Temperature.NTCS
{
    public class NTC : TemperatureSensor
    {
        public NTC(string id, string sn, string name, string officalName, int temperatureUnitId, double tMin, double tMax, double rn, double tn, double b)
            : base(id, sn, name, officalName, temperatureUnitId, tMin, tMax)
        {
            Rn = rn;
            Tn = tn;
            B = b;
        }

        public double Rn { get; private set; }
        public double Tn { get; private set; }
        public double B { get; private set; }

        public override int ElectricalUnitId
        {
            get { return ElectricUnit.ohm.Id; }
        }

        public override double ConvertToElectrical(double celsius)
        {
            return Rn * Math.Exp(B * (1 / (celsius + 273.15) - 1 / (Tn + 273.15)));
        }
    }
}
