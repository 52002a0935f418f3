// Stand-in for the outside framework's XmasCE.Application.Core.FactorialUnit: a unit whose value is
// Factor times the value in its Reference unit ("2 USER = 1 kPa" has Factor 2).
namespace XmasCE.Application.Core
{
    public class FactorialUnit : Unit
    {
        public FactorialUnit(int id, string name, string alias, string official, UnitType unitType, FactorialUnit refUnit, double factor, bool enabled, bool isCustomized)
            : base(id, name, unitType)
        {
            Alias = alias;
            Official = official;
            Reference = refUnit;
            Factor = factor;
            Enabled = enabled;
            IsCustomized = isCustomized;
        }

        public string Alias { get; set; }
        public string Official { get; set; }
        public FactorialUnit Reference { get; set; }
        public double Factor { get; set; }
        public bool Enabled { get; set; }
        public bool IsCustomized { get; set; }

        public override Unit BaseUnit
        {
            get { return Reference == null ? this : Reference.BaseUnit; }
        }

        public override double ToBase(double value)
        {
            return Reference == null ? value : Reference.ToBase(value / Factor);
        }

        public override double FromBase(double value)
        {
            return Reference == null ? value : Reference.FromBase(value) * Factor;
        }
    }
}
