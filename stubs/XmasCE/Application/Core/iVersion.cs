// Stand-in for the outside framework's XmasCE.Application.Core.iVersion: a version read from text
// such as "ES V1.02.3" (category "ES", parts 1, 2, 3, 0); versions of one category compare part by part.
using System;
using System.Text.RegularExpressions;

namespace XmasCE.Application.Core
{
    public partial class iVersion
    {
        public static iVersion Default = new iVersion("XXX V00.00");

        private string text = string.Empty;

        public iVersion()
        {
        }

        public iVersion(string text)
        {
            Text = text;
        }

        public string Category { get; private set; } = string.Empty;
        public int[] Token { get; private set; } = new int[0];

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                Category = string.Empty;
                Token = new int[0];
                Match m = Regex.Match(text, @"^(\S*?)\s*V(\d+)\.(\d+)(?:\.(\d+))?(?:\.(\d+))?", RegexOptions.IgnoreCase);
                if (!m.Success)
                    return;
                Category = m.Groups[1].Value;
                Token = new int[4];
                for (int i = 0; i < 4; i++)
                    if (m.Groups[i + 2].Success)
                        Token[i] = int.Parse(m.Groups[i + 2].Value);
            }
        }

        public int Major { get { return Part(0); } }
        public int Minor { get { return Part(1); } }
        public int Build { get { return Part(2); } }
        public int Revision { get { return Part(3); } }

        private int Part(int index)
        {
            return index < Token.Length ? Token[index] : -1;
        }

        /// <summary>Sign of the first differing part; null where the categories or part counts differ.</summary>
        private static int? Compare(iVersion a, iVersion b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null) || a.Category != b.Category || a.Token.Length != b.Token.Length)
                return null;
            for (int i = 0; i < a.Token.Length; i++)
                if (a.Token[i] != b.Token[i])
                    return a.Token[i] > b.Token[i] ? 1 : -1;
            return 0;
        }

        public static bool operator ==(iVersion a, iVersion b)
        {
            return ReferenceEquals(a, null) || ReferenceEquals(b, null) ? ReferenceEquals(a, b) : Compare(a, b) == 0;
        }

        public static bool operator !=(iVersion a, iVersion b) { return !(a == b); }
        public static bool operator >(iVersion a, iVersion b) { return Compare(a, b) > 0; }
        public static bool operator <(iVersion a, iVersion b) { return Compare(a, b) < 0; }
        public static bool operator >=(iVersion a, iVersion b) { return Compare(a, b) >= 0; }
        public static bool operator <=(iVersion a, iVersion b) { return Compare(a, b) <= 0; }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(text) ? "N/A" : text;
        }
    }
}
