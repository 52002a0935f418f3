// Stand-in for the outside framework's XmasCE.Application.Core.Unit (members that the calibration
// tasks read on any unit, beside Unit.cs): the names and flag that FactorialUnit keeps.
namespace XmasCE.Application.Core
{
    public partial class Unit
    {
        public string Alias
        {
            get { FactorialUnit unit = this as FactorialUnit; return unit != null ? unit.Alias : Name; }
        }

        public string Official
        {
            get { FactorialUnit unit = this as FactorialUnit; return unit != null ? unit.Official : Name; }
        }

        public bool IsCustomized
        {
            get { FactorialUnit unit = this as FactorialUnit; return unit != null && unit.IsCustomized; }
        }
    }
}
