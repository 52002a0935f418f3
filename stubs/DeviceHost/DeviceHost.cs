// Stand-in of the device's start: the device's hardware is up before its program starts. This
// brings up the device stand-ins (Devices), then runs the program (SOLVIZA.exe beside it, or the
// program the first argument names) in this process, where the HART modem's pins and interrupt
// are shared with it, and stops the stand-ins when the program ends.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DeviceHost
{
    static class Program
    {
        [MTAThread]
        static int Main(string[] args)
        {
            // The program's folders (FlashDisk/SOLVIZA, SD Card) are under the working folder.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Directory.SetCurrentDirectory(folder);
            using (Devices devices = new Devices(Path.Combine(folder, "readings.ini"), Path.Combine(folder, "usb"), Path.Combine(folder, "ble")))
            {
                Console.WriteLine("readings: {0}; USB port: {1}; BLE: {2}", Path.Combine(folder, "readings.ini"), Path.Combine(folder, "usb"), Path.Combine(folder, "ble"));
                Assembly program = Assembly.LoadFrom(Path.Combine(folder, args.Length > 0 ? args[0] : "SOLVIZA.exe"));
                MethodInfo main = program.EntryPoint;
                object result = main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args.Skip(1).ToArray() });
                return result is int ? (int)result : 0;
            }
        }
    }
}
