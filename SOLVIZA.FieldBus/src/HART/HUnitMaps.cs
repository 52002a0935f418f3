using System;
using SOLVIZA.FieldBus.HART.Common;
using XmasCE.Application.Core;

namespace SOLVIZA.FieldBus.HART
{
    /// <summary>
    /// Maps HART unit codes to the calibrator's units by name; a pressure unit's reference
    /// condition ("inH2O @ 68°F") is left out of the match.
    /// </summary>
    public static class HUnitMaps
    {
        /// <summary>
        /// The calibrator's unit of a HART unit code; a code it has not gets a textual unit of the
        /// HART name, or of the code itself where the code is unknown.
        /// </summary>
        public static Unit GetSystemUnitId(ushort hartUnitId)
        {
            HUnit hUnit = hartUnitId > byte.MaxValue ? null : HUnit.GetUnitByCode((byte)hartUnitId);
            if (hUnit == null)
                return new TextualUnit(hartUnitId.ToString());
            return Units.GetUnitByName(BaseName(hUnit.Name)) ?? new TextualUnit(hUnit.Name);
        }

        /// <summary>The HART unit code of the calibrator's unit; false where HART has none.</summary>
        public static bool GetHartUnitId(int systemUnitId, out ushort hartUnitId)
        {
            hartUnitId = 0;
            Unit unit = Units.GetUnitById(systemUnitId);
            if (unit == null)
                return false;
            HUnit hUnit = HUnit.GetUnitByName(unit.Name);
            if (hUnit == null)
            {
                for (byte code = 1; code != 0 && hUnit == null; code++)
                {
                    HUnit candidate = HUnit.GetUnitByCode(code);
                    if (candidate != null && BaseName(candidate.Name) == unit.Name)
                        hUnit = candidate;
                }
            }
            if (hUnit == null)
                return false;
            hartUnitId = hUnit.Code;
            return true;
        }

        private static string BaseName(string name)
        {
            int at = name.IndexOf(" @ ", StringComparison.Ordinal);
            return at < 0 ? name : name.Substring(0, at);
        }
    }
}
