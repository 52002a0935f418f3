/*
 * Defines pressure units as FactorialUnit values tagged UnitType.Pressure. The shorter
 * constructors fill in defaults and pass everything to the last one: kPa as the reference unit
 * when none is given, enabled unless stated otherwise, and not customized.
 */
using XmasCE.Application.Core;

namespace SOLVIZA.UI.HART.Components
{
    public class HartPressureUnit : FactorialUnit
    {
        public HartPressureUnit(short id, string name, string alias, string official, double factor) :
            this(id, name, alias, official, PressureUnit.kPa, factor, true, false)
        {

        }
        public HartPressureUnit(short id, string name, string alias, string official, double factor, bool enabled) :
            this(id, name, alias, official, PressureUnit.kPa, factor, enabled, false)
        {

        }
        public HartPressureUnit(short id, string name, string alias, string official, FactorialUnit refUnit, double factor)
            : this(id, name, alias, official, refUnit, factor, true, false)
        {

        }
        /// <summary>
        /// Only this constructor reaches the base, so every HartPressureUnit is created with
        /// UnitType.Pressure.
        /// </summary>
        public HartPressureUnit(short id, string name, string alias, string official, FactorialUnit refUnit, double factor, bool enabled, bool isCustomized)
            : base(id, name, alias, official, UnitType.Pressure, refUnit, factor, enabled, isCustomized)
        {
        }
    }
}
