// Stand-in for the outside framework's XmasCE.Resources.Strings.StringResource: one language
// file of lang/ (its names and its strings).
using System.Collections.Generic;

namespace XmasCE.Resources.Strings
{
    public class StringResource
    {
        public static readonly StringResource Empty = new StringResource();

        public string LangName { get; set; }
        public string EnglishName { get; set; }
        public string NativeName { get; set; }

        /// <summary>True for a language shipped with the program, false for one the user added.</summary>
        public bool IsSystematic { get; set; }

        internal Dictionary<string, string> Strings { get; } = new Dictionary<string, string>();

        public static bool IsNullOrEmpty(StringResource resource)
        {
            return resource == null || string.IsNullOrEmpty(resource.LangName);
        }
    }
}
