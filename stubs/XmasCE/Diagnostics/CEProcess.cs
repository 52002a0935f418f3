// Stand-in for the outside framework's XmasCE.Diagnostics.CEProcess: finds and ends the running
// program started from a file. A program under Mono runs as "mono file.exe", so the command line
// of each process is read from /proc where there is one.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace XmasCE.Diagnostics
{
    public static class CEProcess
    {
        /// <summary>True where a process runs the file; handle is its process id, else 0.</summary>
        public static bool IsRunning(string path, out IntPtr handle)
        {
            handle = IntPtr.Zero;
            string name = Path.GetFileName(path ?? string.Empty);
            if (name.Length == 0)
                return false;
            foreach (Process process in Process.GetProcesses())
            {
                if (Runs(process, name))
                {
                    handle = new IntPtr(process.Id);
                    return true;
                }
            }
            return false;
        }

        public static bool IsRunning(string path)
        {
            IntPtr handle;
            return IsRunning(path, out handle);
        }

        public static bool Kill(IntPtr handle)
        {
            try
            {
                Process.GetProcessById(handle.ToInt32()).Kill();
                return true;
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is Win32Exception)
            {
                return false;
            }
        }

        public static bool Kill(string path)
        {
            IntPtr handle;
            return IsRunning(path, out handle) && Kill(handle);
        }

        private static bool Runs(Process process, string fileName)
        {
            string cmdline = "/proc/" + process.Id + "/cmdline";
            try
            {
                if (File.Exists(cmdline))
                {
                    foreach (string arg in File.ReadAllText(cmdline).Split('\0'))
                        if (string.Equals(Path.GetFileName(arg), fileName, StringComparison.OrdinalIgnoreCase))
                            return true;
                    return false;
                }
                return string.Equals(process.ProcessName, Path.GetFileNameWithoutExtension(fileName), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
