// Stand-in for the outside framework's XmasCE.Protocols.SCPI.UnitInfo: a unit suffix that numeric
// parameters may carry, and its factor to the base unit.
using XmasCE.Application.Core;

namespace XmasCE.Protocols.SCPI
{
    public class UnitInfo
    {
        public UnitType Type { get; private set; }
        public string Name { get; private set; }
        public string BaseUnit { get; private set; }
        public double Factor { get; private set; }

        public UnitInfo(UnitType type, string name, string baseUnit, double factor)
        {
            Type = type;
            Name = name;
            BaseUnit = baseUnit;
            Factor = factor;
        }
    }
}
