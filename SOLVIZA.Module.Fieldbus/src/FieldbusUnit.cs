using System.Collections.Generic;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>The units of the calibrator by their fieldbus unit codes (the trim screens, where a unit's text is not known).</summary>
    public static class FieldbusUnit
    {
        private static readonly Dictionary<int, Unit> units = new Dictionary<int, Unit>
        {
            { 1000, TemperatureUnit.K }, { 1001, TemperatureUnit.C }, { 1002, TemperatureUnit.F }, { 1003, TemperatureUnit.R },
            { 1130, PressureUnit.Pa }, { 1132, PressureUnit.MPa }, { 1133, PressureUnit.kPa }, { 1136, PressureUnit.hPa },
            { 1137, PressureUnit.bar }, { 1138, PressureUnit.mbar }, { 1139, PressureUnit.torr }, { 1140, PressureUnit.atm },
            { 1141, PressureUnit.psi }, { 1145, PressureUnit.kgfcm2 },
            { 1209, ElectricUnit.A }, { 1211, ElectricUnit.mA }, { 1240, ElectricUnit.V }, { 1243, ElectricUnit.mV },
            { 1281, ElectricUnit.ohm }, { 1077, ElectricUnit.Hz },
        };

        /// <summary>The unit of a code; null where the calibrator has none.</summary>
        public static Unit GetUnitById(int id)
        {
            Unit unit;
            return units.TryGetValue(id, out unit) ? unit : null;
        }
    }
}
