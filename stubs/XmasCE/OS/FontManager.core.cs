// Stand-in for the outside framework's XmasCE.OS.FontManager, the members SOLVIZA.Core calls
// (written by the Core helper for the Forms helper's class): fonts come from the system's font
// configuration, which already falls back between fonts, so no font links are written; the
// font files of a folder are added for the program.
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;

namespace XmasCE.OS
{
    public static partial class FontManager
    {
        private static readonly PrivateFontCollection Fonts = new PrivateFontCollection();

        /// <summary>True: the system links fonts itself.</summary>
        public static bool FontLinkMethodsEnabled
        {
            get { return true; }
        }

        public static void SetRegFontLink(Dictionary<string, string> fontLinks)
        {
        }

        /// <summary>Adds the .ttf/.ttc files of the folder; the count added.</summary>
        public static int AddFontResources(string folder)
        {
            int count = 0;
            if (!Directory.Exists(folder))
                return count;
            foreach (string file in Directory.GetFiles(folder))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".ttf" || ext == ".ttc")
                {
                    Fonts.AddFontFile(file);
                    count++;
                }
            }
            return count;
        }
    }
}
