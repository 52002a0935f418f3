// Stand-in of the device's start: the device's hardware is up before its program starts. This
// brings up the device stand-ins (Devices), then runs the program (SOLVIZA.exe beside it) in this
// process, where the HART modem's pins and interrupt are shared with it, and stops the stand-ins
// when the program ends. Its screens are activated as the device's window manager does it. The
// process runs with the device's real-time clock (clock.c, preloaded): this machine's clock plus
// the clock set on the device, kept in the file rtc.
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
            // The device has no X input method (its keyboard is the program's own). Mono's input
            // contexts, made on focus outside its X lock, freed libX11's event filters while another
            // UI thread (the popup manager's, the start-up screen's) filtered events: a SIGSEGV.
            Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
            // The device's system libraries (the Toradex library, ...) are found by every program it
            // runs, as Windows CE's \Windows: also by the updater that starts from its package's folder.
            Environment.SetEnvironmentVariable("LD_LIBRARY_PATH", (folder + ":" + Environment.GetEnvironmentVariable("LD_LIBRARY_PATH")).TrimEnd(':'));
            RunOnTheDevicesClock(Path.Combine(folder, "rtc"));
            Directory.SetCurrentDirectory(folder);
            // The memory card is in.
            Directory.CreateDirectory(Path.Combine(folder, "SD Card"));
            WindowManager.Start();
            using (Devices devices = new Devices(Path.Combine(folder, "readings.ini"), Path.Combine(folder, "usb"), Path.Combine(folder, "ble")))
            {
                DDLibrary(Path.Combine(folder, "SD Card"), devices.Hart);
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

        /// <summary>
        /// The card's HART DD library, where it has none: the field device's entry for the one
        /// description that the DD engine stand-in (stubs/SDCDll) serves, as the library screens and
        /// HartService read it: HCF/DDL/Library/manufacturer/device type (its low byte before universal
        /// revision 7)/device revision and DD revision.fm8, named in DDList/DDList.csv.
        /// </summary>
        static void DDLibrary(string card, HartModem.HartFieldDevice hart)
        {
            string library = Path.Combine(card, "HCF/DDL/Library");
            string list = Path.Combine(library, "DDList/DDList.csv");
            if (File.Exists(list))
                return;
            int type = hart.UniversalRevision < 7 ? hart.DeviceType & 0xFF : hart.DeviceType;
            string model = Path.Combine(library, string.Format("{0:X6}/{1:X4}", hart.Manufacturer, type));
            Directory.CreateDirectory(model);
            Directory.CreateDirectory(Path.GetDirectoryName(list));
            File.WriteAllText(Path.Combine(model, string.Format("{0:X2}01.fm8", hart.DeviceRevision)), "The DD engine stand-in's built-in description (stubs/SDCDll/sdcdll.c).\n");
            File.WriteAllLines(list, new[] { "Manufacturer,_Code,_Device,_DeviceCode,_Revision,_DD",
                string.Format("Stand-in,_0x{0:X6},_Stand-in PT,_0x{1:X4},_{2},_{2:X2}01", hart.Manufacturer, type, hart.DeviceRevision) });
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
