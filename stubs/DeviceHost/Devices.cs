// Stand-in of the calibrator's hardware as the device has it at power-on: the device stand-ins on
// their ports (measure board COM1, HART modem with a field device COM2, source board COM3, a
// pressure module on port A COM5, a current clamp or what readings.ini plugs on port B COM6, the BLE module COM7, the USB
// function port COM0), each port named to the program by SOLVIZA_COMn, and a user's ends of the
// USB port and of the BLE link. Their readings, and the module plugged into each external port,
// come from a settings file that a user edits (readings.ini), taken again whenever it changes; so do
// the power key, the adapter and the battery's charge (the Toradex library stand-in's pins and
// battery gauge). The kill pin set high cuts the power (PoweredOff).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CommDevices;
using ElectricBoards;
using ExternalModuleSim;
using HartModem;
using Module = ExternalModuleSim.ExternalModuleSim;

namespace DeviceHost
{
    public class Devices : IDisposable
    {
        public readonly MeasureBoardSim Measure;
        public readonly SourceBoardSim Source;
        public readonly HartFieldDevice Hart;
        public readonly Module PortA, PortB;
        public readonly Bgm111Module Ble;
        /// <summary>The PC's end of the USB cable and a phone on the BLE link, for a user.</summary>
        public readonly Cable Usb;
        public readonly BleClient Phone;

        /// <summary>Called once the program sets the kill pin (GPIO 5): the device's power is cut.</summary>
        public event Action PoweredOff;

        private const uint AdapterPin = 1, PowerKeyPin = 2, PowerKeyHeldPin = 3, KillPin = 5;
        private const uint Battery = 0x0B, BatteryCharge = 0x0F, BatteryStatus = 0x16;

        [DllImport("TdxAllLibrariesDll.dll")]
        private static extern void Sim_SetGpio(uint pin, int level);

        [DllImport("TdxAllLibrariesDll.dll")]
        private static extern int Sim_GetGpio(uint pin);

        [DllImport("TdxAllLibrariesDll.dll")]
        private static extern void Sim_SetI2c(uint slave, uint reg, byte[] data, uint count);

        private readonly string readingsPath;
        private Dictionary<string, string> readings = new Dictionary<string, string>();
        private DateTime readAt;
        private volatile bool stopped;

        /// <summary>Brings the devices up, the PC's end of the USB port at usbLink, a phone's at bleLink.</summary>
        public Devices(string readingsPath, string usbLink, string bleLink)
        {
            this.readingsPath = readingsPath;
            Measure = new MeasureBoardSim();
            Source = new SourceBoardSim();
            Hart = new HartFieldDevice();
            PortA = new Module("COM5", ModuleKind.Pressure);
            PortB = new Module("COM6", ModuleKind.CurrentClamp);
            Ble = new Bgm111Module();
            Usb = new Cable("COM0", usbLink);
            Phone = new BleClient(Ble, bleLink);
            Follow();
            new Thread(delegate() { while (!stopped) { Thread.Sleep(500); Follow(); } }) { IsBackground = true, Name = "readings" }.Start();
            new Thread(delegate()
            {
                while (!stopped && Sim_GetGpio(KillPin) == 0)
                    Thread.Sleep(100);
                Action off = PoweredOff;
                if (!stopped && off != null)
                    off();
            }) { IsBackground = true, Name = "kill pin" }.Start();
        }

        /// <summary>Reads the file again when it changed, and gives each device its reading.</summary>
        private void Follow()
        {
            DateTime changed = File.GetLastWriteTimeUtc(readingsPath);
            if (changed == readAt)
                return;
            readAt = changed;
            readings = Read(readingsPath);
            Measure.Voltage = (float)Value("MeasureBoard", "Voltage", Measure.Voltage);
            Measure.MilliVoltage = (float)Value("MeasureBoard", "MilliVoltage", Measure.MilliVoltage);
            Measure.Current = (float)Value("MeasureBoard", "Current", Measure.Current);
            Measure.Frequency = (float)Value("MeasureBoard", "Frequency", Measure.Frequency);
            Measure.Switch = (float)Value("MeasureBoard", "Switch", Measure.Switch);
            Measure.Pulse = (float)Value("MeasureBoard", "Pulse", Measure.Pulse);
            Measure.DutyCycle = (float)Value("MeasureBoard", "DutyCycle", Measure.DutyCycle);
            Plug(PortA, "PortA");
            Plug(PortB, "PortB");
            PortA.Pressure = Value("PressureModule", "Pressure", PortA.Pressure);
            string unit;
            if (readings.TryGetValue("PressureModule.Unit", out unit))
                PortA.PressureUnit = unit;
            PortB.Current = Value("CurrentClamp", "Current", PortB.Current);
            Hart.PV = (float)Value("HartDevice", "PV", Hart.PV);
            Measure.Loop = Value("HartDevice", "Wired", Measure.Loop != null ? 1 : 0) != 0 ? (Func<float>)(() => Hart.AnalogOutput) : null;
            Pin(AdapterPin, "Adapter");
            Pin(PowerKeyPin, "PowerKey");
            Pin(PowerKeyHeldPin, "PowerKeyHeld");
            double charge = Value("Power", "Charge", -1);
            if (charge >= 0)
                Sim_SetI2c(Battery, BatteryCharge, BitConverter.GetBytes((ushort)charge), 2);
            // The battery reports that it discharges (status bit 6) while the adapter is out.
            if (readings.ContainsKey("Power.Adapter"))
                Sim_SetI2c(Battery, BatteryStatus, BitConverter.GetBytes((ushort)(Sim_GetGpio(AdapterPin) != 0 ? 0x80 : 0xC0)), 2);
        }

        /// <summary>Sets the pin to the file's 0 or 1 under [Power], where the file gives one.</summary>
        private void Pin(uint pin, string key)
        {
            double level = Value("Power", key, -1);
            if (level >= 0)
                Sim_SetGpio(pin, level != 0 ? 1 : 0);
        }

        /// <summary>Plugs the module that the file names for the port, where it is another one.</summary>
        private void Plug(Module module, string port)
        {
            string text;
            ModuleKind kind;
            if (readings.TryGetValue("Ports." + port, out text) && Enum.TryParse(text, true, out kind) && kind != module.Kind)
                module.Kind = kind;
        }

        private double Value(string section, string key, double unchanged)
        {
            string text;
            double value;
            return readings.TryGetValue(section + "." + key, out text)
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : unchanged;
        }

        /// <summary>"[Section]" lines and "Key = value" lines under them; ";" starts a comment.</summary>
        private static Dictionary<string, string> Read(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path))
                return values;
            string section = string.Empty;
            foreach (string raw in File.ReadAllLines(path))
            {
                int comment = raw.IndexOf(';');
                string line = (comment >= 0 ? raw.Substring(0, comment) : raw).Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (equals > 0)
                    values[section + "." + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            return values;
        }

        public void Dispose()
        {
            stopped = true;
            Usb.Dispose();
            Phone.Dispose();
            Ble.Dispose();
            PortB.Dispose();
            PortA.Dispose();
            Hart.Dispose();
            Source.Dispose();
            Measure.Dispose();
        }
    }
}
