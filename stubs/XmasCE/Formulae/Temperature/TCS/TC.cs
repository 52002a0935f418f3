// Stand-in for the outside framework's XmasCE.Formulae.Temperature.TCS.TC: the thermocouple types
// (letter designations of IEC 60584 and DIN 43710) with their ranges. Their EMF tables are not
// written here (the program converts no temperature to a thermocouple voltage).
using System;
using XmasCE.Application.Core;

namespace XmasCE.Formulae.Temperature.TCS
{
    public class TC : TemperatureSensor
    {
        protected TC(string id, string sn, string name, string officalName, double tMin, double tMax)
            : base(id, sn, name, officalName, TemperatureUnit.C.Id, tMin, tMax)
        {
        }

        public override int ElectricalUnitId
        {
            get { return ElectricUnit.mV.Id; }
        }

        private static TC Type(string letter, double tMin, double tMax)
        {
            return new TC(string.Empty, string.Empty, letter, "Type " + letter, tMin, tMax);
        }

        public static readonly TC K = Type("K", -270, 1372);
        public static readonly TC J = Type("J", -210, 1200);
        public static readonly TC T = Type("T", -270, 400);
        public static readonly TC E = Type("E", -270, 1000);
        public static readonly TC N = Type("N", -270, 1300);
        public static readonly TC R = Type("R", -50, 1768);
        public static readonly TC S = Type("S", -50, 1768);
        public static readonly TC B = Type("B", 0, 1820);
        public static readonly TC L = Type("L", -200, 900);
        public static readonly TC U = Type("U", -200, 600);
        public static readonly TC LR = Type("LR", -200, 800);

        public static readonly TC[] TCs = { K, J, T, E, N, R, S, B, L, U, LR };

        /// <summary>The type with the name (any case); null where none has it.</summary>
        public static TC GetTCByName(string name)
        {
            return Array.Find(TCs, t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
