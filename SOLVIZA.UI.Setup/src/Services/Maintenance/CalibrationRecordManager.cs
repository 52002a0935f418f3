/*
 * Writes each saved calibration's standard and measured points as a UTF-8 text file. The public
 * Save methods pick the folder for the calibration kind and a name prefix: a module's serial
 * number with the item id, the item id alone, or Multi or Single for BMP. They pass everything to
 * Write, through Save when a CalibrationData is given. Write creates the folder and names the file
 * from the prefix and the calibration time to the second.
 */
using System;
using System.IO;
using System.Text;
using SOLVIZA.Core;
using SOLVIZA.Core.Platform.BMP;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.CurrentClamp;
using SOLVIZA.Module.CurrentOutput;
using XmasCE.Application.Core;

namespace SOLVIZA.UI.Setup
{
    /// <summary>
    /// Keeps a text record of every calibration that was saved: one file per calibration in the
    /// folder of its kind, one line per point, the fields split by single spaces as
    /// RecordDisplayForm reads them (field 0 the date, field 5 the measured value).
    /// </summary>
    public static class CalibrationRecordManager
    {
        /// <summary>
        /// The kind folders below are built from RecordFolder, and static initializers run in
        /// textual order, so it has to stay declared before them.
        /// </summary>
        public static readonly string RecordFolder = string.Format(@"{0}/CalibrationRecord", FilePath.UserData);
        public static readonly string ElectricMCaliRecordFolder = string.Format(@"{0}/ElectricM", RecordFolder);
        public static readonly string ElectricSCaliRecordFolder = string.Format(@"{0}/ElectricS", RecordFolder);
        public static readonly string TempetureMCaliRecordFolder = string.Format(@"{0}/TemperatureM", RecordFolder);
        public static readonly string TempetureSCaliRecordFolder = string.Format(@"{0}/TemperatureS", RecordFolder);
        public static readonly string ACMCaliRecordFolder = string.Format(@"{0}/CurrentClamp", RecordFolder);
        public static readonly string BMPCaliRecordFolder = string.Format(@"{0}/BMP", RecordFolder);
        public static readonly string PMCaliRecordFolder = string.Format(@"{0}/Pressure", RecordFolder);
        public static readonly string COCaliRecordFolder = string.Format(@"{0}/CurrentOutput", RecordFolder);

        public static void SaveElectricMCaliRecord(CalibrationRole role, CalibrationItemInfo item, CalibrationData data)
        {
            // No serial number here, so the file name starts with the item id alone.
            Save(ElectricMCaliRecordFolder, string.Empty, role, item, data);
        }

        public static void SaveElectricSCaliRecord(CalibrationRole role, CalibrationItemInfo item, CalibrationData data)
        {
            Save(ElectricSCaliRecordFolder, string.Empty, role, item, data);
        }

        public static void SaveExtCurrentClampCaliRecord(CalibrationRole role, CurrentClampModule module, CalibrationItemInfo item, CalibrationData data)
        {
            // The clamp's serial number prefix keeps the records of different clamps apart inside
            // the one folder.
            Save(ACMCaliRecordFolder, module.SN, role, item, data);
        }

        public static void SaveCurrentOutputCaliRecord(CalibrationRole role, CurrentOutputModule module, CalibrationItemInfo item, CalibrationData data)
        {
            Save(COCaliRecordFolder, module.SN, role, item, data);
        }

        public static void SaveBMPCaliRecord(CalibrationRole role, bool isMulti, BMPCalibrationPointData data, DateTime time)
        {
            // BMP records are named Multi or Single and always carry kPa as their unit.
            Write(BMPCaliRecordFolder, isMulti ? "Multi" : "Single", role, time, "kPa", data.RefValues, data.MeaValues);
        }

        /// <summary>An external pressure module's multi-point calibration, in the module's pressure unit.</summary>
        public static void SaveExtPMCaliRecord(CalibrationRole role, SOLVIZA.Module.Pressure.PressureModule module, float[] standards, float[] measures, DateTime time)
        {
            Write(PMCaliRecordFolder, module.SN, role, time, module.PUnit.Name.Replace(' ', '_'), standards, measures);
        }

        static void Save(string folder, string sn, CalibrationRole role, CalibrationItemInfo item, CalibrationData data)
        {
            // Serial number and item id are joined with no separator: SN "A12" and item 3 give
            // "A123".
            string name = string.Format("{0}{1}", sn, item.ItemId);
            // A "-" stands in for a missing unit so every line keeps its unit field; spaces become
            // underscores because a space would split the unit into two fields.
            string unit = item.CaliItemUnit == null ? "-" : item.CaliItemUnit.Name.Replace(' ', '_');
            Write(folder, name, role, data.CalibrationDate, unit, data.CalibrationPoints, data.ActualsPoints);
        }

        static void Write(string folder, string name, CalibrationRole role, DateTime time, string unit, float[] standards, float[] measures)
        {
            Directory.CreateDirectory(folder);
            StringBuilder sb = new StringBuilder();
            // Only pairs present in both arrays are written: 5 standards and 4 measures give 4
            // lines, and empty arrays still leave an empty file.
            int count = Math.Min(standards.Length, measures.Length);
            for (int i = 0; i < count; i++)
                sb.AppendFormat("{0:yyyy-MM-dd} {0:HH:mm:ss} {1} {2} {3} {4} {5}\r\n", time, role, i + 1, standards[i], measures[i], unit);
            // WriteAllText replaces an existing file, so a second save with the same name in the
            // same second overwrites the first.
            File.WriteAllText(Path.Combine(folder, string.Format("{0}_{1:yyyyMMddHHmmss}.txt", name, time)), sb.ToString(), Encoding.UTF8);
        }
    }
}
