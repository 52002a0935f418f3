// Stand-in for the outside framework's XmasCE.Application.Core.TValue (members that the modules
// call, beside TValue.cs).
namespace XmasCE.Application.Core
{
    public partial class TValue
    {
        /// <summary>No number to output (not set, or not finite).</summary>
        public bool IsIllegalValue
        {
            get { return double.IsNaN(Value) || double.IsInfinity(Value); }
        }
    }
}
