// Stand-in for the outside framework's Unit: the float conversion that the fieldbus trim screens call (joined by the lead).
namespace XmasCE.Application.Core
{
    public partial class Unit
    {
        public bool Convert(float value, Unit to, out float result)
        {
            double converted;
            bool ok = Convert(value, to, out converted);
            result = (float)converted;
            return ok;
        }
    }
}
