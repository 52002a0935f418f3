// Stand-in for the outside framework's XmasCE.Application.Core.Unit (members that the channels
// call, beside Unit.cs).
namespace XmasCE.Application.Core
{
    public partial class Unit
    {
        /// <summary>The value given in this unit, in the other; false where they measure different things.</summary>
        public bool Convert(double value, Unit to, out double result)
        {
            result = value;
            if (to == null || to.BaseUnit != BaseUnit)
                return false;
            result = Convert(value, this, to);
            return true;
        }

        public static float Convert(float value, Unit from, Unit to)
        {
            return (float)Convert((double)value, from, to);
        }
    }
}
