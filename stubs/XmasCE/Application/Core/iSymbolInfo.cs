// Stand-in for the outside framework's XmasCE.Application.Core.iSymbolInfo: a character the CSV
// files use as decimal point, field separator or line break.
namespace XmasCE.Application.Core
{
    public class iSymbolInfo
    {
        private iSymbolInfo(int asciiIndex, string text)
        {
            AsciiIndex = asciiIndex;
            Text = text;
        }

        /// <summary>The character's code (the first one's, for a line break).</summary>
        public int AsciiIndex { get; private set; }
        public string Text { get; private set; }

        public static readonly iSymbolInfo SIDot = new iSymbolInfo('.', ".");
        public static readonly iSymbolInfo SIComma = new iSymbolInfo(',', ",");
        public static readonly iSymbolInfo SITab = new iSymbolInfo('\t', "\t");
        public static readonly iSymbolInfo SILineBreakWin = new iSymbolInfo('\r', "\r\n");

        internal static readonly iSymbolInfo[] All = { SIDot, SIComma, SITab, SILineBreakWin };

        public override string ToString()
        {
            return Text;
        }
    }
}
