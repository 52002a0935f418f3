// Stand-in for the outside framework's Unit: the float conversion that the fieldbus trim screens call and Enabled, which the HART unit picker reads (joined by the lead).
namespace XmasCE.Application.Core
{
    public partial class Unit
    {
        /// <summary>Whether the unit can be chosen; every unit the stand-in knows can.</summary>
        public bool Enabled
        {
            get { return true; }
        }

        public bool Convert(float value, Unit to, out float result)
        {
            double converted;
            bool ok = Convert(value, to, out converted);
            result = (float)converted;
            return ok;
        }
    }
}
