// Stand-in for the outside framework's XmasCE.Application.Core.Units: every unit the framework
// knows, found by id or name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace XmasCE.Application.Core
{
    public static class Units
    {
        private static List<Unit> all;

        private static List<Unit> All
        {
            get
            {
                if (all == null)
                {
                    List<Unit> list = new List<Unit>();
                    foreach (Type type in new[] { typeof(PressureUnit), typeof(TemperatureUnit), typeof(ElectricUnit) })
                        foreach (FieldInfo info in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                            if (info.FieldType == type)
                                list.Add((Unit)info.GetValue(null));
                    list.AddRange(PressureUnit.CustomUnits);
                    all = list;
                }
                return all;
            }
        }

        /// <summary>The unit with the id; for 0 a new TextualUnit (a scale's own unit, which its
        /// caller names); null where none has it.</summary>
        public static Unit GetUnitById(int id)
        {
            if (id == 0)
                return new TextualUnit(string.Empty);
            return All.Find(u => u.Id == id);
        }

        /// <summary>The unit with the name (case matters first); null where none has it.</summary>
        public static Unit GetUnitByName(string name)
        {
            return All.Find(u => u.Name == name) ?? All.Find(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static Unit[] GetUnits(UnitType unitType)
        {
            return All.FindAll(u => u.UnitType == unitType).ToArray();
        }

        public static double Convert(double value, Unit from, Unit to)
        {
            return Unit.Convert(value, from, to);
        }

        public static float Convert(float value, Unit from, Unit to)
        {
            return Unit.Convert(value, from, to);
        }
    }
}
