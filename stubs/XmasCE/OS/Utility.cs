// Stand-in for the outside framework's XmasCE.OS.Utility.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace XmasCE.OS
{
    public static class Utility
    {
        /// <summary>The folder of the program that runs.</summary>
        public static string StartupPath
        {
            get
            {
                Assembly entry = Assembly.GetEntryAssembly() ?? typeof(Utility).Assembly;
                return Path.GetDirectoryName(new Uri(entry.GetName().CodeBase).LocalPath);
            }
        }

        /// <summary>True inside a forms designer, where no program runs.</summary>
        public static bool IsDesignTime
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
