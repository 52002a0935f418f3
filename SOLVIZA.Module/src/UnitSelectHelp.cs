/*
 * Builds a dictionary from every pressure unit to a flag. The two properties mark every unit true,
 * while the two methods ask Fits for each unit. The WithoutCustom variants first drop factorial
 * units that are flagged as customized. Each call rebuilds its dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XmasCE.Application.Core;

namespace SOLVIZA.Core
{
    /// <summary>
    /// The pressure units a range can be shown in: a unit is offered (true) where the larger bound of
    /// the range, converted into it, keeps its integer digits within the digits limit.
    /// </summary>
    public static class UnitSelectHelp
    {
        public static Dictionary<Unit, bool> PressureUnits
        {
            get { return Units.GetUnits(UnitType.Pressure).ToDictionary(u => u, u => true); }
        }

        public static Dictionary<Unit, bool> PressureUnitsWithoutCustom
        {
            get { return Units.GetUnits(UnitType.Pressure).Where(u => !IsCustom(u)).ToDictionary(u => u, u => true); }
        }

        public static Dictionary<Unit, bool> GetAValidPressureUnits(PressureUnit unit, double lrv, double urv, int digitsLimit)
        {
            return Units.GetUnits(UnitType.Pressure).ToDictionary(u => u, u => Fits(u, unit, lrv, urv, digitsLimit));
        }

        public static Dictionary<Unit, bool> GetAValidWithoutCustomPressureUnits(PressureUnit unit, double lrv, double urv, int digitsLimit)
        {
            return Units.GetUnits(UnitType.Pressure).Where(u => !IsCustom(u)).ToDictionary(u => u, u => Fits(u, unit, lrv, urv, digitsLimit));
        }

        private static bool IsCustom(Unit unit)
        {
            FactorialUnit f = unit as FactorialUnit;
            return f != null && f.IsCustomized;
        }

        private static bool Fits(Unit target, PressureUnit unit, double lrv, double urv, int digitsLimit)
        {
            // Both bounds are converted, because a negative lower bound can have the larger
            // magnitude.
            double max = Math.Max(Math.Abs(Unit.Convert(lrv, unit, target)), Math.Abs(Unit.Convert(urv, unit, target)));
            // Example: if the bounds convert to -50 and 1200, floor(log10 1200) + 1 gives 4
            // digits, so a limit of 3 rejects the unit. Any magnitude below 1, zero included,
            // counts as one digit.
            int integerDigits = max < 1 ? 1 : (int)Math.Floor(Math.Log10(max)) + 1;
            return integerDigits <= digitsLimit;
        }
    }
}
