/*
 * Gives static access to one shared string resource manager rooted at a "lang" folder beside the
 * executing assembly; every call forwards to that instance, so a language set here governs later
 * lookups.
 */
using System;
using System.IO;
using System.Reflection;

namespace SOLVIZA.Resources
{
    public partial class StringsManager
    {
        /// <summary>
        /// CodeBase is a URI, so LocalPath turns it into a file path before its directory is taken.
        /// </summary>
        public static readonly string LangRootPath = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath), "lang");

        /// <summary>
        /// Static initializers run in textual order, so LangRootPath must stay declared above this
        /// field.
        /// </summary>
        private static readonly XmasCE.Resources.Strings.StringResourceManager StrResMgr =
            new XmasCE.Resources.Strings.StringResourceManager(LangRootPath);

        public static string GetString(string name)
        {
            return StrResMgr.GetString(name);
        }

        public static void SetCurrentLanguage(string langName)
        {
            StrResMgr.SetCurrentLanguage(langName);
        }

        public static XmasCE.Resources.Strings.StringResource GetCurrentStringResource()
        {
            return StrResMgr.CurrentStringResource;
        }

        public static XmasCE.Resources.Strings.StringResource LoadStringResourceInfo(string langName)
        {
            return StrResMgr.LoadStringResourceInfo(langName);
        }

        /// <summary>
        /// False when no resource is loaded; the comparison ignores case, so "ZH-cn" also matches.
        /// </summary>
        public static bool IsSimplifiedChinese => StrResMgr.CurrentStringResource != null
                                                  && string.Equals("zh-CN", StrResMgr.CurrentStringResource.LangName,
                                                      StringComparison.OrdinalIgnoreCase);
    }
}
