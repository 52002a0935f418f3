/*
 * Builds colon-separated text command lines for one addressed pressure module, sends each through
 * a dispatcher and parses the colon-separated answer into numbers, units and flags. Every public
 * method goes through Query, which returns null for a missing dispatcher, a missing answer or a
 * refusal, so each method reports failure as false rather than throwing, except the SELMETRA-700
 * step parsers. Write counts any normal answer as success and ignores its fields. A second
 * dispatcher, built from the optional serial client, carries the query-style commands ("VER?",
 * "S6?", "#1PV?"). The only state is the address and the two dispatchers, fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using XmasCE.Application.Core;
using XmasCE.Comm.Core;
using XmasCE.Comm.Dispatcher;
using XmasCE.Protocols.Ascii;
using SOLVIZA.Module.Base;

namespace SOLVIZA.Module.Pressure
{
    /// <summary>
    /// The commands of an external pressure module. The module speaks text lines: "R:&lt;CMD&gt;:..."
    /// reads and "W:&lt;CMD&gt;:..." writes, answered "&lt;address&gt;:F:&lt;CMD&gt;:&lt;fields&gt;" or refused with
    /// "&lt;address&gt;:E:&lt;CMD&gt;:&lt;code&gt;" (the same form that the SCPI pass-through answers for the
    /// barometer). Values are in the module's own unit ("60KPA"). The Selmetra and Ametek models
    /// answer on the second client (9600 baud, one stop bit) with their own queries.
    /// </summary>
    public class PModuleCommands
    {
        /// <summary>
        /// Passed to AsciiPolicy for every exchange; only GetFirmwareVersion(int, out string) lets
        /// the caller choose another.
        /// </summary>
        private const int DefaultTimeout = 500;
        /// <summary>
        /// Null when no second client was given, and then every QueryOther call returns null and
        /// its method returns false.
        /// </summary>
        private readonly IDispatcher otherDispatcher;

        public PModuleCommands(byte address, IDispatcher dispatcher, iSerialCommClient client, bool isProxied)
        {
            Address = address;
            Dispatcher = dispatcher;
            IsProxied = isProxied;
            // Wraps the second client in its own AsciiDispatcher, so the second-client commands
            // never travel on Dispatcher.
            otherDispatcher = client == null ? null : new AsciiDispatcher(client);
        }

        public byte Address { get; private set; }
        public IDispatcher Dispatcher { get; private set; }
        /// <summary>The module sits behind another device that passes the lines on.</summary>
        public bool IsProxied { get; private set; }

        #region Lines
        /// <summary>The answer's fields after the command name; null where the module refused or did not answer.</summary>
        private string[] Query(IDispatcher dispatcher, string command, int timeout)
        {
            // A module built without a dispatcher answers every query as a failure instead of
            // throwing.
            if (dispatcher == null)
                return null;
            AsciiResponse response = dispatcher.Execute(new AsciiCommand(Address, command, false), new AsciiPolicy(timeout)) as AsciiResponse;
            // A refusal ("E") and a missing answer are treated alike; callers cannot tell them
            // apart.
            if (AsciiResponse.IsNullOrNotNormalResponse(response))
                return null;
            // Split always yields at least one element, so callers that read only f[0] cannot
            // index out of range; an empty Data gives a single empty field.
            return response.Data.Split(':');
        }

        private string[] Query(string command)
        {
            return Query(Dispatcher, command, DefaultTimeout);
        }

        private bool Write(string command)
        {
            // Success means only that a normal answer came back; its fields are not checked.
            return Query(command) != null;
        }

        private string[] QueryOther(string command)
        {
            return Query(otherDispatcher, command, DefaultTimeout);
        }

        private static bool TryFloat(string text, out float value)
        {
            // Invariant culture keeps '.' as the decimal point on any locale, and
            // NumberStyles.Float accepts a sign and exponent such as "-1.5e2". On failure
            // float.TryParse leaves the value at 0, not NaN.
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private static string Text(double value)
        {
            // "R" gives a text that parses back to the same double, and the invariant culture
            // keeps a comma out of the line, e.g. 101.325 becomes "101.325".
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>A value with its unit, as "60KPA" or "-1.5psi".</summary>
        private static bool TryValueAndUnit(string text, out float value, out PressureUnit unit)
        {
            unit = null;
            value = float.NaN;
            // Group 1 takes the leading run of number characters, group 2 the rest with spaces
            // trimmed, e.g. "60KPA" gives "60" and "KPA", and " -1.5 psi " gives "-1.5" and "psi".
            Match m = Regex.Match(text ?? string.Empty, @"^\s*([-+0-9.eE]+)\s*(.+?)\s*$");
            if (!m.Success || !TryFloat(m.Groups[1].Value, out value))
                return false;
            // A name that is unknown or not a pressure unit gives null, and the method returns
            // false.
            unit = Units.GetUnitByName(m.Groups[2].Value) as PressureUnit;
            return unit != null;
        }

        /// <summary>"lower:upper:A|G:accuracy", the range of the module or of one of its ranges.</summary>
        private static bool TryRange(string[] fields, out float lower, out float upper, out PressureUnit unit, out PressureType type, out string accuracy)
        {
            lower = upper = float.NaN;
            unit = null;
            type = PressureType.Gauge;
            accuracy = string.Empty;
            PressureUnit upperUnit;
            // Needs four fields; the lower and upper ends each carry their own unit.
            if (fields == null || fields.Length < 4 || !TryValueAndUnit(fields[0], out lower, out unit) || !TryValueAndUnit(fields[1], out upper, out upperUnit))
                return false;
            // Converts the upper end into the lower end's unit, so both bounds are returned in the
            // one unit.
            upper = (float)Units.Convert(upper, upperUnit, unit);
            // Only "A" (trimmed, any case) means absolute; every other text, empty included, is
            // taken as gauge.
            type = fields[2].Trim().ToUpperInvariant() == "A" ? PressureType.Absolute : PressureType.Gauge;
            accuracy = fields[3].Trim();
            return true;
        }

        private static string Role(CalibrationRole role)
        {
            // The role goes on the line as its numeric enum value.
            return ((int)role).ToString(CultureInfo.InvariantCulture);
        }
        #endregion

        #region Identity
        public bool GetFirmwareVersion(out string value)
        {
            return GetFirmwareVersion(DefaultTimeout, out value);
        }

        public bool GetFirmwareVersion(int timeout, out string value)
        {
            // The fields are joined back with ':' so a version text that itself contains colons is
            // returned whole.
            string[] f = Query(Dispatcher, "R:OVER::", timeout);
            value = f == null ? string.Empty : string.Join(":", f);
            return f != null;
        }

        public bool GetSerialNumber(PressureModelCategory model, out string sn)
        {
            string[] f = Query("R:OTYPE::");
            // Only the first answer field is taken as the serial number.
            sn = f == null ? string.Empty : f[0];
            return f != null;
        }

        public bool GetMFRDate(PressureModule pm, out string date)
        {
            string[] f = Query("R:OMFR::");
            date = f == null ? string.Empty : string.Join(":", f);
            return f != null;
        }

        public bool GetModuleTemperature(out float temperature)
        {
            string[] f = Query("R:OTEMP::");
            temperature = float.NaN;
            // False when there is no answer or the first field is not a number.
            return f != null && TryFloat(f[0], out temperature);
        }

        public bool SetRTC(DateTime time)
        {
            // Fourteen digits from year to second with 24-hour hours and no separators, so no ':'
            // enters the line.
            return Write("W:ORTC:" + time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ":");
        }

        /// <summary>Passes a line of the SCPI pass-through to the module and hands its answer back.</summary>
        public bool ForwardCommand(string command, ref string commandType, ref string commandResponse)
        {
            // Unlike Query, this hands back the raw answer, so the pass-through can relay a
            // refusal text as well.
            if (Dispatcher == null)
                return false;
            AsciiResponse response = Dispatcher.Execute(new AsciiCommand(Address, command, false), new AsciiPolicy(DefaultTimeout)) as AsciiResponse;
            // Command and text are filled from any answer, refused or not; only a missing answer
            // leaves them empty.
            commandType = response == null ? string.Empty : response.Command;
            commandResponse = response == null ? string.Empty : response.Text;
            // The return value still tells the caller whether the answer was normal.
            return !AsciiResponse.IsNullOrNotNormalResponse(response);
        }
        #endregion

        #region Range and reading
        public bool GetRange(out float lower, out float upper, out int pressureUnitId, out PressureType type, out string accuracy)
        {
            // The range is read as in TryRange, with the unit reduced to its Id.
            return RangeOf(Query("R:ORAN::"), out lower, out upper, out pressureUnitId, out type, out accuracy);
        }

        /// <summary>The present reading and the name of its unit.</summary>
        public bool ReadPV(out float pv, out string unitText)
        {
            return ReadingOf(Query("R:MRMD::"), out pv, out unitText);
        }

        /// <summary>"value:unit", a reading.</summary>
        private static bool ReadingOf(string[] fields, out float pv, out string unitText)
        {
            pv = float.NaN;
            unitText = string.Empty;
            // Needs a numeric first field and a second field for the unit name; the unit is passed
            // on as text, not resolved.
            if (fields == null || fields.Length < 2 || !TryFloat(fields[0], out pv))
                return false;
            unitText = fields[1].Trim();
            return true;
        }

        public bool SetBurstStart()
        {
            // "1" starts burst output and "0", in SetBurstStop, stops it.
            return Write("W:OBURST:1:");
        }

        public bool SetBurstStop()
        {
            return Write("W:OBURST:0:");
        }

        public bool GetMeasurementSpeed(out int rate)
        {
            string[] f = Query("R:ORATE::");
            rate = 0;
            // False leaves rate at 0.
            return f != null && int.TryParse(f[0], out rate);
        }

        public bool SetMeasurementSpeed(int rate, PressureModelCategory model, iVersion version)
        {
            return Write("W:ORATE:" + rate + ":");
        }

        public bool SetBaudRate(int baudRate)
        {
            return Write("W:OBAUD:" + baudRate + ":");
        }

        /// <summary>The command of the earlier firmware.</summary>
        public bool SetBaudRateOld(int baudRate)
        {
            // Same as SetBaudRate but with the command name "BAUD" in place of "OBAUD".
            return Write("W:BAUD:" + baudRate + ":");
        }

        public bool GetQuartzSensorWorkMode(out PressureType workMode)
        {
            string[] f = Query("R:OMODE::");
            // Invaild stays only when there is no answer; any answered text other than "A" means
            // gauge.
            workMode = PressureType.Invaild;
            if (f == null)
                return false;
            workMode = f[0].Trim().ToUpperInvariant() == "A" ? PressureType.Absolute : PressureType.Gauge;
            return true;
        }

        public bool SetQuartzSensorWorkMode(PressureType workMode)
        {
            return Write("W:OMODE:" + (workMode == PressureType.Absolute ? "A" : "G") + ":");
        }
        #endregion

        #region Zero
        /// <summary>Makes the module's present reading zero.</summary>
        public bool Zero(PressureModule pm)
        {
            // Delegates to Zero(double) with a standard of 0, so the line sent is "W:OZERO:0:".
            return Zero(0);
        }

        /// <summary>Makes the module's present reading the given standard value (kPa).</summary>
        public bool Zero(double standardkPa)
        {
            // E.g. a standard of 101.325 sends "W:OZERO:101.325:".
            return Write("W:OZERO:" + Text(standardkPa) + ":");
        }

        public bool CancelZero()
        {
            // The literal "CANCEL" takes the place of the value in the zero command.
            return Write("W:OZERO:CANCEL:");
        }
        #endregion

        #region Multi-range modules
        public bool GetMultiRangesCount(out int count)
        {
            string[] f = Query("R:ORCNT::");
            count = 0;
            return f != null && int.TryParse(f[0], out count);
        }

        public bool GetMultiRangeInfo(int index, out double lower, out double upper, out PressureUnit unit, out PressureType type, out string accuracy)
        {
            float l, u;
            // The index becomes the parameter of the range read, e.g. "R:ORAN:2:"; the float
            // bounds are widened to double.
            bool ok = TryRange(Query("R:ORAN:" + index + ":"), out l, out u, out unit, out type, out accuracy);
            lower = l;
            upper = u;
            return ok;
        }

        /// <summary>True where the module is a dual-range module that switches its range itself.</summary>
        public bool GetMultiRangesEnable()
        {
            string[] f = Query("R:OAUTO::");
            // Only an answer of exactly "1" after trimming counts; no answer also gives false.
            return f != null && f[0].Trim() == "1";
        }

        public bool SetDualRangeModuleAutoRangeEnable(bool enable)
        {
            return Write("W:OAUTO:" + (enable ? "1" : "0") + ":");
        }

        public bool GetCurrentRangeIndex(out int index)
        {
            string[] f = Query("R:ORIDX::");
            index = 0;
            return f != null && int.TryParse(f[0], out index);
        }

        public bool SetTargetIndexRange(int index)
        {
            return Write("W:ORIDX:" + index + ":");
        }
        #endregion

        #region Over-pressure records
        /// <summary>Records "value_kPa@yyyyMMddHHmmss" separated by ';'.</summary>
        public bool GetOverPItems(ref List<OverPItem> items)
        {
            // The answer carries the records that the summary describes.
            string[] f = Query("R:OOVERP::");
            if (f == null)
                return false;
            // The caller's list is replaced only when an answer came; on failure it is left
            // untouched.
            items = new List<OverPItem>();
            // Query split the answer on ':', so the fields are joined back before the records are
            // split on ';'.
            foreach (string record in string.Join(":", f).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = record.Split('@');
                float value;
                DateTime time;
                // A record is kept only with exactly one '@', a numeric value and a 14-digit
                // timestamp; any other record is skipped without error.
                if (parts.Length == 2 && TryFloat(parts[0], out value)
                    && DateTime.TryParseExact(parts[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                    items.Add(new OverPItem(value, time));
            }
            // True even when no record parsed, which yields an empty list.
            return true;
        }

        public bool ClearOverPItems()
        {
            return Write("W:OOVERP:CLEAR:");
        }
        #endregion

        #region Calibration
        public bool CalStart(PressureModelCategory category, CalibrationRole role)
        {
            return Write("W:OCAL:START:" + Role(role));
        }

        public bool CalAbort(PressureModelCategory category, CalibrationRole role)
        {
            return Write("W:OCAL:ABORT:" + Role(role));
        }

        public bool CalSubmit(PressureModelCategory category, CalibrationRole role)
        {
            return Write("W:OCAL:SUBMIT:" + Role(role));
        }

        public bool CalLowpointRetries(PressureModule pm, PressureModelCategory model, CalibrationRole role, PressureUnit unit, float ref_kPa, float cal_kPa)
        {
            // The point letter "L", "M" or "H" selects low, mid or high in the shared point
            // command.
            return CalPointRetries("L", role, ref_kPa, cal_kPa);
        }

        public bool CalMidpointRetries(PressureModule pm, PressureModelCategory model, CalibrationRole role, PressureUnit unit, float ref_kPa, float cal_kPa)
        {
            return CalPointRetries("M", role, ref_kPa, cal_kPa);
        }

        public bool CalHighpointRetries(PressureModule pm, PressureModelCategory model, CalibrationRole role, PressureUnit unit, float ref_kPa, float cal_kPa)
        {
            return CalPointRetries("H", role, ref_kPa, cal_kPa);
        }

        /// <summary>A calibration point is sent up to three times.</summary>
        private bool CalPointRetries(string point, CalibrationRole role, float ref_kPa, float cal_kPa)
        {
            // Each attempt waits its own DefaultTimeout, so a silent module costs three timeouts
            // before false.
            for (int i = 0; i < 3; i++)
                if (Write("W:OCALP:" + point + ":" + Role(role) + ":" + Text(ref_kPa) + ":" + Text(cal_kPa)))
                    return true;
            return false;
        }

        public bool CDPM_GetCalLowpoint(CalibrationRole role, out float ref_kPa, out float cal_kPa)
        {
            // Reads back the reference and calibrated values of the low point, answered as two
            // numeric fields.
            return GetCalPoint("R:OCALP:L:" + Role(role), out ref_kPa, out cal_kPa);
        }

        public bool CDPM_GetCalMidpoint(CalibrationRole role, out float ref_kPa, out float cal_kPa)
        {
            return GetCalPoint("R:OCALP:M:" + Role(role), out ref_kPa, out cal_kPa);
        }

        public bool CDPM_GetCalHighpoint(CalibrationRole role, out float ref_kPa, out float cal_kPa)
        {
            return GetCalPoint("R:OCALP:H:" + Role(role), out ref_kPa, out cal_kPa);
        }

        private bool GetCalPoint(string command, out float ref_kPa, out float cal_kPa)
        {
            string[] f = Query(command);
            ref_kPa = cal_kPa = float.NaN;
            // Parsing stops at the first bad field, so a bad reference leaves cal_kPa at NaN.
            return f != null && f.Length >= 2 && TryFloat(f[0], out ref_kPa) && TryFloat(f[1], out cal_kPa);
        }

        /// <summary>Whether factory and user calibrations are stored, and the count of points.</summary>
        public bool GetCalState(out bool manufacturer, out bool user, out int pointCount)
        {
            return GetCalState("R:OCALS::", out manufacturer, out user, out pointCount);
        }

        private bool GetCalState(string command, out bool manufacturer, out bool user, out int pointCount)
        {
            string[] f = Query(command);
            manufacturer = user = false;
            pointCount = 0;
            // The third field, the point count, must be an integer or the whole state fails.
            if (f == null || f.Length < 3 || !int.TryParse(f[2], out pointCount))
                return false;
            // A flag is set only by an untrimmed "1"; any other text means not stored.
            manufacturer = f[0] == "1";
            user = f[1] == "1";
            return true;
        }

        public bool GetCalDate(PressureModelCategory model, iVersion version, CalibrationRole role, out string date)
        {
            string[] f = Query("R:OCALD:" + Role(role) + ":");
            date = f == null ? string.Empty : string.Join(":", f);
            return f != null;
        }

        public bool SetCalDate(CalibrationRole role, string date)
        {
            // The date text is appended as given.
            return Write("W:OCALD:" + Role(role) + ":" + date);
        }

        public bool SetQuartzModuleCalDate(CalibrationRole role, string date)
        {
            return Write("W:OQCALD:" + Role(role) + ":" + date);
        }

        /// <summary>Puts the calibration of the role back to the one stored by the maker.</summary>
        public bool Restore(PressureModelCategory model, iVersion version, CalibrationRole role)
        {
            return Write("W:ORESTORE:" + Role(role) + ":");
        }

        public bool MultiRangeModelCalStart(PressureModelCategory category, CalibrationRole role)
        {
            return Write("W:OMCAL:START:" + Role(role));
        }

        public bool SetMultiRangeModelCalCount(PressureModelCategory category, CalibrationRole role, int count)
        {
            // Sends the number of points that the multi-range calibration will take.
            return Write("W:OMCAL:COUNT:" + Role(role) + ":" + count);
        }

        public bool SetMultiRangeModelCalPoint(PressureModelCategory model, CalibrationRole role, int number, float ref_kPa, float cal_kPa)
        {
            // Here the point number comes before the role, unlike OCALP, where the point letter
            // comes first.
            return Write("W:OMCALP:" + number + ":" + Role(role) + ":" + Text(ref_kPa) + ":" + Text(cal_kPa));
        }

        public bool ReadMultiRangeModuleCalPointData(CalibrationRole role, int number, out float ref_kPa, out float cal_kPa)
        {
            // Reads a multi-range point back in the same two-field form as GetCalPoint.
            return GetCalPoint("R:OMCALP:" + number + ":" + Role(role), out ref_kPa, out cal_kPa);
        }

        public bool GetMultiRangeModelCalState(out bool manufacturer, out bool user, out int pointCount)
        {
            return GetCalState("R:OMCALS::", out manufacturer, out user, out pointCount);
        }

        /// <summary>Leaves a multi-range calibration, keeping its points (submit) or dropping them.</summary>
        public bool ExitMutilRangeModelCal(PressureModelCategory category, CalibrationRole role, bool submit)
        {
            // submit chooses "SUBMIT:", otherwise "ABORT:", before the role.
            return Write("W:OMCAL:" + (submit ? "SUBMIT:" : "ABORT:") + Role(role));
        }

        public bool RestoreMultiRangeModel(PressureModelCategory model, CalibrationRole role)
        {
            return Write("W:OMRESTORE:" + Role(role) + ":");
        }
        #endregion

        #region Selmetra and Ametek models (second client)
        public bool GetSelmetra750FirmwareVersion(out string version)
        {
            string[] f = QueryOther("VER?");
            version = f == null ? string.Empty : string.Join(":", f);
            // The version text is filled from any answer, but success also needs it to contain
            // "SELMETRA750", so a device of another kind returns false.
            return f != null && version.IndexOf("SELMETRA750") != -1;
        }

        public bool ReadSelmetra750PV(out float pv, out string unitText)
        {
            return ReadingOf(QueryOther("PV?"), out pv, out unitText);
        }

        public bool GetSelmetra750Range(out float lower, out float upper, out int pressureUnitId, out PressureType type, out string accuracy)
        {
            return RangeOf(QueryOther("RANGE?"), out lower, out upper, out pressureUnitId, out type, out accuracy);
        }

        public bool GetSelmetra750SN(out string sn)
        {
            string[] f = QueryOther("SN?");
            sn = f == null ? string.Empty : f[0];
            return f != null;
        }

        public bool GetSelmetra750Temperature(out float temperature)
        {
            string[] f = QueryOther("TEMP?");
            temperature = float.NaN;
            return f != null && TryFloat(f[0], out temperature);
        }

        /// <summary>The handshake steps of the SELMETRA-700: each answers its numbers, separated by ':'.</summary>
        private string[] Step(int number, int count)
        {
            // Sends "S<n>?", e.g. "S6?", and rejects an answer with fewer than count fields; a
            // count of 0 accepts any answer.
            string[] f = QueryOther("S" + number + "?");
            return f != null && f.Length >= count ? f : null;
        }

        private static int Int(string text)
        {
            // Unlike TryFloat this throws a FormatException on a non-numeric field, and the step
            // parsers pass it to their caller.
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        private static float Float(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The odd steps only need an answer; its fields are not read.
        /// </summary>
        public bool Step1() { return Step(1, 0) != null; }
        public bool Step3() { return Step(3, 0) != null; }
        public bool Step5() { return Step(5, 0) != null; }
        public bool Step7() { return Step(7, 0) != null; }
        public bool Step9() { return Step(9, 0) != null; }

        public bool Step2(out int tk_PCB, out int pK_ASIC, out int pk_PCB, out int pk_ASIC, out int reserved)
        {
            string[] f = Step(2, 5);
            tk_PCB = pK_ASIC = pk_PCB = pk_ASIC = reserved = 0;
            if (f == null)
                return false;
            // Five integer fields, taken in the order of the out parameters.
            tk_PCB = Int(f[0]); pK_ASIC = Int(f[1]); pk_PCB = Int(f[2]); pk_ASIC = Int(f[3]); reserved = Int(f[4]);
            return true;
        }

        public bool Step4(out string sn, out iVersion version)
        {
            string[] f = Step(4, 2);
            sn = f == null ? string.Empty : f[0];
            // An iVersion is built even on failure, then from an empty string.
            version = new iVersion(f == null ? string.Empty : f[1]);
            return f != null;
        }

        public bool Step6(out float lower, out float upper, out int unit, out PressureType type, out string accuracy)
        {
            // Step 6 answers the same four-field range form as "R:ORAN::".
            return RangeOf(Step(6, 4), out lower, out upper, out unit, out type, out accuracy);
        }

        private static bool RangeOf(string[] fields, out float lower, out float upper, out int unitId, out PressureType type, out string accuracy)
        {
            PressureUnit unit;
            bool ok = TryRange(fields, out lower, out upper, out unit, out type, out accuracy);
            // The unit Id is 0 when parsing failed.
            unitId = ok ? unit.Id : 0;
            return ok;
        }

        public bool Step8(out float k, out float b, out float divpa, out float divpt, out float subpa, out float subpt)
        {
            string[] f = Step(8, 6);
            k = b = divpa = divpt = subpa = subpt = float.NaN;
            if (f == null)
                return false;
            // Six numeric fields, taken in the order of the out parameters.
            k = Float(f[0]); b = Float(f[1]); divpa = Float(f[2]); divpt = Float(f[3]); subpa = Float(f[4]); subpt = Float(f[5]);
            return true;
        }

        public bool Step10(out int matrixRows, out int matrixColumns, out string coeffText, out int flag)
        {
            string[] f = Step(10, 4);
            matrixRows = matrixColumns = flag = 0;
            coeffText = string.Empty;
            if (f == null)
                return false;
            // The third field is kept as raw text; only the two matrix sizes and the flag are
            // parsed.
            matrixRows = Int(f[0]); matrixColumns = Int(f[1]); coeffText = f[2]; flag = Int(f[3]);
            return true;
        }

        /// <summary>Four coefficients from the given command and first parameter.</summary>
        public bool StepGetCoeff(int command, int firstParam, out double coeff0, out double coeff1, out double coeff2, out double coeff3)
        {
            // E.g. command 3 and first parameter 1 send "C3:1?"; each float is widened to double.
            string[] f = QueryOther("C" + command + ":" + firstParam + "?");
            coeff0 = coeff1 = coeff2 = coeff3 = 0;
            if (f == null || f.Length < 4)
                return false;
            coeff0 = Float(f[0]); coeff1 = Float(f[1]); coeff2 = Float(f[2]); coeff3 = Float(f[3]);
            return true;
        }

        public bool ReadSelmetra700P(out ushort rawPS, out ushort rawPSCAL, out ushort rawPSSS, out ushort rawPSDEV, out ushort rawTS, out ushort rawTL, out ushort tl)
        {
            string[] f = QueryOther("P?");
            rawPS = rawPSCAL = rawPSSS = rawPSDEV = rawTS = rawTL = tl = 0;
            // Needs seven integer fields, cast in the order of the out parameters.
            if (f == null || f.Length < 7)
                return false;
            rawPS = (ushort)Int(f[0]); rawPSCAL = (ushort)Int(f[1]); rawPSSS = (ushort)Int(f[2]); rawPSDEV = (ushort)Int(f[3]);
            rawTS = (ushort)Int(f[4]); rawTL = (ushort)Int(f[5]); tl = (ushort)Int(f[6]);
            return true;
        }

        /// <summary>The reading of an Ametek APM module, in psi.</summary>
        public bool ReadAmetekAPMPV(out double pressure)
        {
            // False when there is no answer or the first field is not numeric.
            string[] f = QueryOther("#1PV?");
            float pv = float.NaN;
            bool ok = f != null && TryFloat(f[0], out pv);
            pressure = pv;
            return ok;
        }

        public bool GetAmetekAPMSN(int retries, out string sn)
        {
            sn = string.Empty;
            // A retries value of zero or less sends nothing and returns false.
            for (int i = 0; i < retries; i++)
            {
                // The first answer ends the loop; only its first field is kept.
                string[] f = QueryOther("#1SN?");
                if (f != null)
                {
                    sn = f[0];
                    return true;
                }
            }
            return false;
        }

        public bool GetAmetekAPMRange(out float lower, out float upper, out int pressureUnitId, out PressureType type, out string accuracy)
        {
            // Parsed like GetRange, but through the second client.
            return RangeOf(QueryOther("#1RANGE?"), out lower, out upper, out pressureUnitId, out type, out accuracy);
        }
        #endregion
    }
}
