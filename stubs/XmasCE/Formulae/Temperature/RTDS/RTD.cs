// Stand-in for the outside framework's XmasCE.Formulae.Temperature.RTDS.RTD: the resistance
// thermometer types, R(t) from the standards: platinum by Callendar-Van Dusen (IEC 60751 for
// α 0.00385), nickel by DIN 43760, copper by GOST 6651 (α 0.00428) or linear in α.
using System;
using XmasCE.Application.Core;

namespace XmasCE.Formulae.Temperature.RTDS
{
    /// <remarks>A built-in type's official name is its name.</remarks>
    public class RTD : TemperatureSensor
    {
        private enum Kind { Resistance, Platinum, Nickel, CopperGost, CopperLinear, Unknown }

        private readonly Kind kind;
        private readonly double a, b, c;

        private RTD(string name, string officalName, Kind kind, double r0, double a, double b, double c, double tMin, double tMax)
            : base(string.Empty, string.Empty, name, officalName, TemperatureUnit.C.Id, tMin, tMax)
        {
            this.kind = kind;
            R0 = r0;
            this.a = a;
            this.b = b;
            this.c = c;
        }

        /// <summary>A sensor of the base type with its own R0 (a smart RTD, or a user's record).</summary>
        public RTD(RTD baseRtd, double r0, string name, string id, string sn, bool isSmart)
            : base(id, sn, name, baseRtd.OfficalName, baseRtd.TemperatureUnitId, baseRtd.TMin, baseRtd.TMax)
        {
            kind = baseRtd.kind;
            a = baseRtd.a;
            b = baseRtd.b;
            c = baseRtd.c;
            R0 = r0;
            IsSmart = isSmart;
        }

        public double R0 { get; private set; }
        public bool IsSmart { get; private set; }

        public override bool IsTemperatureConvertible
        {
            get { return kind != Kind.Resistance; }
        }

        public override int ElectricalUnitId
        {
            get { return ElectricUnit.ohm.Id; }
        }

        public override double ConvertToElectrical(double t)
        {
            switch (kind)
            {
                case Kind.Platinum:
                    return R0 * (1 + a * t + b * t * t + (t < 0 ? c * (t - 100) * t * t * t : 0));
                case Kind.Nickel:
                    return R0 * (1 + 5.485e-3 * t + 6.650e-6 * t * t + 2.805e-11 * Math.Pow(t, 4) - 2.000e-17 * Math.Pow(t, 6));
                case Kind.CopperGost:
                    return R0 * (1 + a * t + (t < 0 ? b * t * (t + 6.7) + c * t * t * t : 0));
                case Kind.CopperLinear:
                    return R0 * (1 + a * t);
                default:
                    return double.NaN;
            }
        }

        private static RTD Pt(string name, double r0, double a, double b, double c) { return new RTD(name, name, Kind.Platinum, r0, a, b, c, -200, 850); }
        private static RTD Ni(string name, double r0) { return new RTD(name, name, Kind.Nickel, r0, 0, 0, 0, -60, 180); }
        private static RTD Cu(string name, double r0, double alpha, bool gost) { return new RTD(name, name, gost ? Kind.CopperGost : Kind.CopperLinear, r0, alpha, -6.2032e-7, 8.5154e-10, -50, 150); }

        public static readonly RTD Pt50_385 = Pt("Pt50_385", 50, 3.9083e-3, -5.775e-7, -4.183e-12);
        public static readonly RTD Pt100_385 = Pt("Pt100_385", 100, 3.9083e-3, -5.775e-7, -4.183e-12);
        public static readonly RTD Pt200_385 = Pt("Pt200_385", 200, 3.9083e-3, -5.775e-7, -4.183e-12);
        public static readonly RTD Pt500_385 = Pt("Pt500_385", 500, 3.9083e-3, -5.775e-7, -4.183e-12);
        public static readonly RTD Pt1000_385 = Pt("Pt1000_385", 1000, 3.9083e-3, -5.775e-7, -4.183e-12);
        public static readonly RTD Pt100_3916 = Pt("Pt100_3916", 100, 3.9739e-3, -5.870e-7, -4.4e-12);
        public static readonly RTD Ni100_618 = Ni("Ni100_618", 100);
        public static readonly RTD Ni1000 = Ni("Ni1000", 1000);
        /// <summary>Nickel curves whose formula is not known here: their resistance is NaN.</summary>
        public static readonly RTD Ni100_617 = new RTD("Ni100_617", "Ni100_617", Kind.Unknown, 100, 0, 0, 0, -60, 180);
        public static readonly RTD Ni120_672 = new RTD("Ni120_672", "Ni120_672", Kind.Unknown, 120, 0, 0, 0, -80, 260);
        public static readonly RTD Cu10_427 = Cu("Cu10_427", 10, 4.27e-3, false);
        public static readonly RTD Cu50_426 = Cu("Cu50_426", 50, 4.26e-3, false);
        public static readonly RTD Cu100_426 = Cu("Cu100_426", 100, 4.26e-3, false);
        public static readonly RTD Cu50_428 = Cu("Cu50_428", 50, 4.28e-3, true);
        public static readonly RTD Cu100_428 = Cu("Cu100_428", 100, 4.28e-3, true);
        public static readonly RTD Cu100_100M = Cu("Cu100_100M", 100, 4.28e-3, true);
        /// <summary>A plain resistance input up to 4 kΩ (no temperature).</summary>
        public static readonly RTD RTD_R4k = new RTD("R4k", "R4k", Kind.Resistance, 0, 0, 0, 0, 0, 4000);

        /// <summary>The built-in types a user can pick, seeded into the sensor table.</summary>
        public static readonly RTD[] UserRTDs =
        {
            Pt100_385, Pt200_385, Pt500_385, Pt1000_385, Pt50_385, Pt100_3916, Ni100_618, Ni1000,
            Ni100_617, Ni120_672, Cu10_427, Cu50_426, Cu100_426, Cu50_428, Cu100_428, Cu100_100M, RTD_R4k
        };

        public static RTD GetRTDByName(string name, bool caseSensitive)
        {
            return Array.Find(UserRTDs, r => string.Equals(r.Name, name, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
        }

        public static RTD GetRTDByOfficalName(string officalName, bool caseSensitive)
        {
            return Array.Find(UserRTDs, r => string.Equals(r.OfficalName, officalName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
        }
    }
}
