// Stand-in for the outside framework's XmasCE.Application.Core.PressureUnit (members that the
// pressure modules call, beside PressureUnit.cs).
namespace XmasCE.Application.Core
{
    public partial class PressureUnit
    {
        public static float ConverttoKPa(float value, PressureUnit unit)
        {
            return (float)ConverttoKPa((double)value, unit);
        }
    }
}
