// Stand-in of the device's start: the device's hardware is up before its program starts. This
// brings up the device stand-ins (Devices), then runs the program (SOLVIZA.exe beside it) in this
// process, where the HART modem's pins and interrupt are shared with it, and stops the stand-ins
// when the program ends. Its screens are activated as the device's window manager does it.
using System;
using System.IO;
using System.Reflection;

namespace DeviceHost
{
    static class Program
    {
        [MTAThread]
        static void Main(string[] args)
        {
            // The program's folders (FlashDisk/SOLVIZA, SD Card) are under the working folder.
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            Directory.SetCurrentDirectory(folder);
            // The memory card is in.
            Directory.CreateDirectory(Path.Combine(folder, "SD Card"));
            WindowManager.Start();
            using (Devices devices = new Devices(Path.Combine(folder, "readings.ini"), Path.Combine(folder, "usb"), Path.Combine(folder, "ble")))
            {
                Console.WriteLine("readings: {0}; USB port: {1}; BLE: {2}", Path.Combine(folder, "readings.ini"), Path.Combine(folder, "usb"), Path.Combine(folder, "ble"));
                MethodInfo main = Assembly.LoadFrom(Path.Combine(folder, "SOLVIZA.exe")).EntryPoint;
                main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args });
            }
        }
    }
}
