// Stand-in for the outside framework's XmasCE.IO.Log.LogHelper: appends a line "time level
// type: message" to log.txt in the program's log folder (FlashDisk/SOLVIZA/userdata/Log in the working
// folder, as the program's FilePath.Log names it) while it runs; its three fields are split by U+00A0,
// as the log viewer (012 ViewLogForm) reads them, and a message's line breaks become spaces.
using System;
using System.IO;
using XmasCE.OS;

namespace XmasCE.IO.Log
{
    public static class LogHelper
    {
        private static readonly object FileLock = new object();

        public static string LogFile
        {
            get { return "FlashDisk/SOLVIZA/userdata/Log/log.txt"; }
        }

        public static bool Run { get; private set; }

        public static void Start()
        {
            Run = true;
        }

        public static void Stop()
        {
            Run = false;
        }

        public static void WriteDebug(Type type, string message) { Write("DEBUG", type, message); }
        public static void WriteInfo(Type type, string message) { Write("INFO", type, message); }
        public static void WriteWarn(Type type, string message) { Write("WARN", type, message); }
        public static void WriteError(Type type, string message) { Write("ERROR", type, message); }
        public static void WriteFatal(Type type, string message) { Write("FATAL", type, message); }

        private static void Write(string level, Type type, string message)
        {
            if (!Run)
                return;
            lock (FileLock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss}\u00A0{1}\u00A0{2}: {3}{4}",
                        DateTime.Now, level, type == null ? string.Empty : type.FullName,
                        (message ?? string.Empty).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '), Environment.NewLine));
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
