// Stand-in for the outside framework's XmasCE.Application.Core.TimeUnit: time units; s is the second
// (the source board's clock channel counts in it). Written by the boards helper; the Core helper
// owns Application.Core.
namespace XmasCE.Application.Core
{
    public partial class TimeUnit : FactorialUnit
    {
        public TimeUnit(int id, string name, TimeUnit refUnit, double factor)
            : base(id, name, name, name, UnitType.None, refUnit, factor, true, false)
        {
        }

        public static readonly TimeUnit s = new TimeUnit(1060, "s", null, 1);
    }
}
