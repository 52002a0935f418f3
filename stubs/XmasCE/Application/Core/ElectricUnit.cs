// Stand-in for the outside framework's XmasCE.Application.Core.ElectricUnit: voltage, current,
// resistance and frequency units, each a factor of V, A, Ω or Hz.
namespace XmasCE.Application.Core
{
    public class ElectricUnit : FactorialUnit
    {
        public ElectricUnit(int id, string name, ElectricUnit refUnit, double factor)
            : base(id, name, name, name, UnitType.Electric, refUnit, factor, true, false)
        {
        }

        public static readonly ElectricUnit V = new ElectricUnit(1071, "V", null, 1);
        public static readonly ElectricUnit mV = new ElectricUnit(1072, "mV", V, 1000);
        public static readonly ElectricUnit A = new ElectricUnit(1073, "A", null, 1);
        public static readonly ElectricUnit mA = new ElectricUnit(1074, "mA", A, 1000);
        public static readonly ElectricUnit ohm = new ElectricUnit(1076, "Ω", null, 1);
        public static readonly ElectricUnit Hz = new ElectricUnit(1077, "Hz", null, 1);
        public static readonly ElectricUnit kHz = new ElectricUnit(1078, "kHz", Hz, 0.001);
    }
}
