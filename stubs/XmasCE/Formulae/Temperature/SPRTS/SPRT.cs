// Stand-in for the outside framework's XmasCE.Formulae.Temperature.SPRTS.SPRT: a standard
// platinum resistance thermometer with its ITS-90 calibration (Rtp, W(660.323 °C) and the
// deviation-function coefficients of its low and high subranges).
using XmasCE.Application.Core;

namespace XmasCE.Formulae.Temperature.SPRTS
{
    public class SPRT : TemperatureSensor
    {
        public SPRT(string id, string sn, string name, string officalName, int temperatureUnitId, double tMin, double tMax, double rtp,
            double w660_323, double a, double b, double c, double d, double a4, double b4, SPRT_LR_Type lrType, SRPT_HR_Type hrType)
            : base(id, sn, name, officalName, temperatureUnitId, tMin, tMax)
        {
            Rtp = rtp;
            W660_323 = w660_323;
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            this.a4 = a4;
            this.b4 = b4;
            LRType = lrType;
            HRType = hrType;
        }

        public double Rtp { get; private set; }
        public double W660_323 { get; private set; }
        public double a { get; private set; }
        public double b { get; private set; }
        public double c { get; private set; }
        public double d { get; private set; }
        public double a4 { get; private set; }
        public double b4 { get; private set; }
        public SPRT_LR_Type LRType { get; private set; }
        public SRPT_HR_Type HRType { get; private set; }

        public override int ElectricalUnitId
        {
            get { return ElectricUnit.ohm.Id; }
        }
    }
}
