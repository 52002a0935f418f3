// Stand-in for the outside framework's XmasCE.Application.Core.GeneralUnit: units of no quantity.
namespace XmasCE.Application.Core
{
    public static partial class GeneralUnit
    {
        public static readonly Unit Percent = new Unit(1342, "%", UnitType.None);
    }
}
