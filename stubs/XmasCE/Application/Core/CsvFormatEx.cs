// Stand-in for the outside framework's XmasCE.Application.Core.CsvFormatEx: the decimal point,
// field separator and line break of the CSV files, kept in the settings profile.
using System;
using XmasCE.IO.Profile;

namespace XmasCE.Application.Core
{
    public static class CsvFormatEx
    {
        private const string Section = "CSV";
        private static iProfile profile;

        public static iSymbolInfo DecimalSymbol { get; private set; } = iSymbolInfo.SIDot;
        public static iSymbolInfo Separator { get; private set; } = iSymbolInfo.SIComma;
        public static iSymbolInfo LineBreak { get; private set; } = iSymbolInfo.SILineBreakWin;

        /// <summary>Reads the symbols from the profile; with saveDefaults, writes the ones it lacks.</summary>
        public static void Initialize(iProfile settings, bool saveDefaults)
        {
            profile = settings;
            DecimalSymbol = Read("DecimalSymbol", DecimalSymbol);
            Separator = Read("Separator", Separator);
            LineBreak = Read("LineBreak", LineBreak);
            if (saveDefaults)
                SaveProfile(DecimalSymbol, Separator, LineBreak);
        }

        private static iSymbolInfo Read(string key, iSymbolInfo fallback)
        {
            int code;
            if (profile == null || !int.TryParse(profile.GetValue(Section, key, string.Empty), out code))
                return fallback;
            return Array.Find(iSymbolInfo.All, s => s.AsciiIndex == code) ?? fallback;
        }

        public static bool SaveProfile(iSymbolInfo decimalSymbol, iSymbolInfo separator, iSymbolInfo lineBreak)
        {
            DecimalSymbol = decimalSymbol;
            Separator = separator;
            LineBreak = lineBreak;
            return profile != null
                && profile.SetValue(Section, "DecimalSymbol", decimalSymbol.AsciiIndex)
                & profile.SetValue(Section, "Separator", separator.AsciiIndex)
                & profile.SetValue(Section, "LineBreak", lineBreak.AsciiIndex);
        }
    }
}
