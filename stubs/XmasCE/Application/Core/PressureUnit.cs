// Stand-in for the outside framework's XmasCE.Application.Core.PressureUnit: the pressure units,
// each a factor of kPa, and the five user-defined units kept in CustomUnit.config.
using System.Globalization;
using XmasCE.IO.Profile;

namespace XmasCE.Application.Core
{
    public partial class PressureUnit : FactorialUnit
    {
        public PressureUnit(int id, string name, FactorialUnit refUnit, double factor, bool isCustomized = false)
            : base(id, name, name, name, UnitType.Pressure, refUnit, factor, true, isCustomized)
        {
        }

        public static readonly PressureUnit kPa = new PressureUnit(1133, "kPa", null, 1);
        public static readonly PressureUnit Pa = new PressureUnit(1130, "Pa", kPa, 1000);
        public static readonly PressureUnit hPa = new PressureUnit(1131, "hPa", kPa, 10);
        public static readonly PressureUnit MPa = new PressureUnit(1132, "MPa", kPa, 0.001);
        public static readonly PressureUnit bar = new PressureUnit(1134, "bar", kPa, 0.01);
        public static readonly PressureUnit mbar = new PressureUnit(1135, "mbar", kPa, 10);
        public static readonly PressureUnit psi = new PressureUnit(1136, "psi", kPa, 0.145037738);
        public static readonly PressureUnit kgfcm2 = new PressureUnit(1137, "kgf/cm2", kPa, 0.0101971621);
        public static readonly PressureUnit mmHg = new PressureUnit(1138, "mmHg", kPa, 7.50061683);
        public static readonly PressureUnit inHg = new PressureUnit(1139, "inHg", kPa, 0.295299831);
        public static readonly PressureUnit mmH2O = new PressureUnit(1140, "mmH2O", kPa, 101.971621);
        public static readonly PressureUnit inH2O = new PressureUnit(1141, "inH2O", kPa, 4.01463078);
        public static readonly PressureUnit cmH2O = new PressureUnit(1142, "cmH2O", kPa, 10.1971621);
        public static readonly PressureUnit mH2O = new PressureUnit(1143, "mH2O", kPa, 0.101971621);
        public static readonly PressureUnit ftH2O = new PressureUnit(1144, "ftH2O", kPa, 0.334552565);
        public static readonly PressureUnit atm = new PressureUnit(1145, "atm", kPa, 0.00986923267);
        public static readonly PressureUnit torr = new PressureUnit(1146, "torr", kPa, 7.50061683);

        /// <summary>The user-defined units, ids 1150 to 1154, "USER" = 1 kPa until set.</summary>
        public static readonly PressureUnit[] CustomUnits =
        {
            new PressureUnit(1150, "USER", kPa, 1, true), new PressureUnit(1151, "USER", kPa, 1, true),
            new PressureUnit(1152, "USER", kPa, 1, true), new PressureUnit(1153, "USER", kPa, 1, true),
            new PressureUnit(1154, "USER", kPa, 1, true)
        };

        public static double ConverttoKPa(double value, PressureUnit unit)
        {
            return Convert(value, unit, kPa);
        }

        public static double ConvertFromKPa(double value, PressureUnit unit)
        {
            return Convert(value, kPa, unit);
        }

        /// <summary>Reads the user-defined units from the profile (a section per unit id: Name, Factor, ReferenceGuid).</summary>
        public static PressureUnit[] LoadCustomUnits(iProfile profile)
        {
            foreach (PressureUnit unit in CustomUnits)
            {
                string section = unit.Id.ToString();
                double factor;
                unit.Name = profile.GetValue(section, "Name", "USER");
                if (double.TryParse(profile.GetValue(section, "Factor", "1"), NumberStyles.Float, CultureInfo.InvariantCulture, out factor) && factor != 0)
                    unit.Factor = factor;
                int referenceId;
                PressureUnit reference = int.TryParse(profile.GetValue(section, "ReferenceGuid", "1133"), out referenceId) ? Units.GetUnitById(referenceId) as PressureUnit : null;
                unit.Reference = reference == null || reference.IsCustomized ? kPa : reference;
            }
            return CustomUnits;
        }

        public static bool UpdateCustomUnit(iProfile profile, PressureUnit unit)
        {
            string section = unit.Id.ToString();
            return profile.SetValue(section, "Name", unit.Name)
                & profile.SetValue(section, "Factor", unit.Factor)
                & profile.SetValue(section, "ReferenceGuid", (unit.Reference ?? kPa).Id);
        }
    }
}
