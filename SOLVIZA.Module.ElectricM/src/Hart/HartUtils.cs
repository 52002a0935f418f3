using System;
using System.Collections.Generic;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Resources;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Hart
{
    /// <summary>
    /// Texts of a device description for the HART screens: labels, the meaning of a command's
    /// result, and the PV unit list.
    /// </summary>
    public static class HartUtils
    {
        /// <summary>
        /// The label in the current language. A description's text may hold one text per language
        /// ("|en|Pressure|de|Druck"): the current language's, else English, else the first is
        /// taken; a plain text is the label itself.
        /// </summary>
        public static string GetDDLabel(string label)
        {
            if (string.IsNullOrEmpty(label) || !label.StartsWith("|"))
                return label;

            string[] parts = label.Split('|');
            Dictionary<string, string> texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string first = null;
            for (int i = 1; i + 1 < parts.Length; i += 2)
            {
                if (!texts.ContainsKey(parts[i])) texts[parts[i]] = parts[i + 1];
                if (first == null) first = parts[i + 1];
            }
            if (first == null)
                return label;

            string text;
            XmasCE.Resources.Strings.StringResource current = StringsManager.GetCurrentStringResource();
            string lang = current == null || string.IsNullOrEmpty(current.LangName) ? "en" : current.LangName.Split('-')[0];
            if (texts.TryGetValue(lang, out text) || texts.TryGetValue("en", out text))
                return text;
            return first;
        }

        /// <summary>
        /// What the device answered to a command: the description of its response code (or of the
        /// link's error).
        /// </summary>
        public static string GetErrorMessage(HartDDDevice device, HartError error, HARTCommand command)
        {
            ResponseCode code = device == null ? new ResponseCode(error) : device.GetResponseCode(error, command);
            return code.Description;
        }

        /// <summary>The error's own text: the link's error, or the response code's description.</summary>
        public static string GetErrorMessage(HartError error)
        {
            return GetErrorMessage(null, error, null);
        }

        /// <summary>
        /// The rows of the PV unit list: the units of the table that measure what the current PV
        /// unit measures (all of them when the current unit is not known), labelled, each row's
        /// unit code, and the row of the current unit (-1 when none).
        /// </summary>
        public static void GetHartPVUnitDisplayTables(HartDDDevice device, EnumParam pvUnit, ref List<string> strList, ref Dictionary<int, uint> intList, ref int selectIndex)
        {
            UnitType current = HUnitMaps.GetSystemUnitId((ushort)pvUnit.Value).UnitType;
            foreach (KeyValuePair<uint, string> entry in pvUnit.Tables)
            {
                if (current != UnitType.None && HUnitMaps.GetSystemUnitId((ushort)entry.Key).UnitType != current)
                    continue;
                if (entry.Key == pvUnit.Value)
                    selectIndex = strList.Count;
                intList[strList.Count] = entry.Key;
                strList.Add(GetDDLabel(entry.Value));
            }
        }
    }
}
