// Stand-in of the device's start: the device's hardware is up before its program starts. This
// brings up the device stand-ins (Devices), then runs the program (SOLVIZA.exe beside it) in this
// process, where the HART modem's pins and interrupt are shared with it, and stops the stand-ins
// when the program ends. The process runs with the device's real-time clock (clock.c, preloaded):
// this machine's clock plus the clock set on the device, kept in the file rtc.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DeviceHost
{
    static class Program
    {
        [MTAThread]
        static void Main(string[] args)
        {
            // The program's folders (FlashDisk/SOLVIZA, SD Card) are under the working folder.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            RunOnTheDevicesClock(Path.Combine(folder, "rtc"));
            Directory.SetCurrentDirectory(folder);
            // The memory card is in.
            Directory.CreateDirectory(Path.Combine(folder, "SD Card"));
            using (Devices devices = new Devices(Path.Combine(folder, "readings.ini"), Path.Combine(folder, "usb"), Path.Combine(folder, "ble")))
            {
                Console.WriteLine("readings: {0}; USB port: {1}; BLE: {2}", Path.Combine(folder, "readings.ini"), Path.Combine(folder, "usb"), Path.Combine(folder, "ble"));
                // The kill pin cuts the power: the program ends where it is.
                devices.PoweredOff += delegate
                {
                    Console.WriteLine("the kill pin is set: the device is off");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                };
                MethodInfo main = Assembly.LoadFrom(Path.Combine(folder, "SOLVIZA.exe")).EntryPoint;
                main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args });
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int execv(string path, string[] argv);

        /// <summary>Starts this process again with the device's clock preloaded, the clock set kept in clockFile.</summary>
        private static void RunOnTheDevicesClock(string clockFile)
        {
            string library = Path.Combine(Path.GetDirectoryName(clockFile), "libdeviceclock.so");
            string preload = Environment.GetEnvironmentVariable("LD_PRELOAD") ?? string.Empty;
            if (!File.Exists(library) || preload.Contains(library))
                return;
            Environment.SetEnvironmentVariable("LD_PRELOAD", (library + " " + preload).Trim());
            Environment.SetEnvironmentVariable("SOLVIZA_CLOCK", clockFile);
            string[] argv = File.ReadAllText("/proc/self/cmdline").TrimEnd('\0').Split('\0');
            execv("/proc/self/exe", argv.Concat(new string[] { null }).ToArray());
        }
    }
}
