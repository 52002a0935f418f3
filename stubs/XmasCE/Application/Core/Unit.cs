// Stand-in for the outside framework's XmasCE.Application.Core.Unit: a named unit with an id that
// converts values to and from the base unit of its kind (kPa, °C, V, A, Ω, Hz).
namespace XmasCE.Application.Core
{
    public partial class Unit
    {
        public static readonly Unit Empty = new Unit(65535, string.Empty, UnitType.None);

        public Unit(int id, string name, UnitType unitType)
        {
            Id = id;
            Name = name;
            UnitType = unitType;
        }

        public int Id { get; protected set; }
        public string Name { get; set; }
        public UnitType UnitType { get; protected set; }

        /// <summary>The base unit of this unit's kind; units convert into each other only where it is the same.</summary>
        public virtual Unit BaseUnit
        {
            get { return this; }
        }

        public virtual double ToBase(double value)
        {
            return value;
        }

        public virtual double FromBase(double value)
        {
            return value;
        }

        /// <summary>The value given in one unit, in the other; unchanged where either is missing or they measure different things.</summary>
        public static double Convert(double value, Unit from, Unit to)
        {
            if (from == null || to == null || from == to || from.BaseUnit != to.BaseUnit)
                return value;
            return to.FromBase(from.ToBase(value));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
