// Stand-in for the device's registry initializer App.InitialRegistry.exe: there is no device
// registry to set up nor a device to restart, so it only writes down what it was asked
// ("InitialRegistry=True;Reboot=True;") in App.InitialRegistry.log beside itself.
using System;
using System.IO;

static class InitialRegistry
{
    static void Main(string[] args)
    {
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App.InitialRegistry.log");
        File.AppendAllText(log, string.Join(" ", args) + Environment.NewLine);
    }
}
