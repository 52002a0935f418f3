// Stand-in for the outside framework's XmasCE.Application.Core.PressureUnit (the constructor that
// the calibration tasks rebuild a user-defined unit with, beside PressureUnit.cs).
namespace XmasCE.Application.Core
{
    public partial class PressureUnit
    {
        public PressureUnit(int id, string name, string alias, string official, FactorialUnit refUnit, double factor, bool enabled, bool isCustomized)
            : base(id, name, alias, official, UnitType.Pressure, refUnit, factor, enabled, isCustomized)
        {
        }
    }
}
