// Stand-in for the fieldbus segment behind the fieldbus communication module: the devices, with
// their addresses, tags, blocks, parameters and calibration methods, as a test or a run sets them
// (Segment.Load reads them from FieldbusSegment.ini).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FieldbusCommServer
{
    /// <summary>A parameter of a simulated device. Value is the text the device answers.</summary>
    public class SimParam
    {
        public string Name, Label, Value, Unit = string.Empty;
        public int UnitCode, Code = 8, Access, Store, Size = 4, Index;
        /// <summary>"value=label" entries of an enumerated parameter.</summary>
        public List<string> Labels = new List<string>();
        /// <summary>The parameters that change when this one is written; empty: all.</summary>
        public List<string> Relations = new List<string>();
    }

    /// <summary>A calibration method of a simulated device.</summary>
    public class SimMethod
    {
        public int Number, Type;
        public string Name;
        /// <summary>The process value it trims, the lower and upper range values, and the control (reference) parameter.</summary>
        public string Pv, Lrv, Urv, Control;
    }

    /// <summary>A device on the simulated segment.</summary>
    public class SimDevice
    {
        public int Bus;
        public byte Address;
        /// <summary>FF: manufacturer id, device type and serial (32 characters); PA: the device's tag.</summary>
        public string Id = string.Empty;
        public string Tag = string.Empty;
        public ushort ManufacturerId, IdentNumber;
        /// <summary>HART: the host on the device's loop (address, manufacturer, device type, device id).</summary>
        public List<string> Host = new List<string>();
        public bool Online = true;
        /// <summary>"", "generic" (only a generic DD is found) or "none" (no DD).</summary>
        public string DD = string.Empty;
        public bool Scheduled;
        public List<string> Process = new List<string>();
        public List<string> Blocks = new List<string>();
        public List<SimParam> Params = new List<SimParam>();
        public List<SimMethod> Methods = new List<SimMethod>();

        public SimParam Param(string name)
        {
            return Params.FirstOrDefault(p => p.Name == name);
        }
    }

    /// <summary>The simulated segment and module.</summary>
    public class Segment
    {
        public string FFVersion = "FF H1 Stack 1.00.000", PAVersion = "PA Stack 1.00.000", SerialNumber = "0", HardwareVersion = "1.0";
        public List<SimDevice> Devices = new List<SimDevice>();
        /// <summary>The firmware image (header and blocks) last loaded into the module; null until one is.</summary>
        public byte[] Firmware;

        /// <summary>
        /// Reads a segment file: [Module] with FFVersion, PAVersion, SN, HW; one section a device,
        /// "[FF 20]", "[PA 5]" or "[HART 0]", with Id, Tag, Manufacturer, Ident (hex), Host (HART:
        /// address,manufacturer,device type,device id of the host on its loop), Online, DD, Process and
        /// Blocks (names separated by ','), Method.N=type,name,pv,lrv,urv,control, and for each
        /// parameter P.NAME=value|unit|unit code|type|access|store|size|index|label, its labels
        /// E.NAME=value=label;... and relations R.NAME=NAME|NAME.
        /// </summary>
        public static Segment Load(string path)
        {
            Segment segment = new Segment();
            SimDevice device = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("["))
                {
                    string[] head = line.Trim('[', ']').Split(' ');
                    device = null;
                    if (head.Length == 2)
                    {
                        device = new SimDevice { Bus = head[0] == "PA" ? 2 : head[0] == "HART" ? 3 : 1, Address = byte.Parse(head[1]) };
                        segment.Devices.Add(device);
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                if (device == null)
                    segment.SetModule(key, value);
                else
                    device.Set(key, value);
            }
            return segment;
        }

        private void SetModule(string key, string value)
        {
            switch (key)
            {
                case "FFVersion": FFVersion = value; break;
                case "PAVersion": PAVersion = value; break;
                case "SN": SerialNumber = value; break;
                case "HW": HardwareVersion = value; break;
            }
        }
    }

    public static class SimDeviceSettings
    {
        public static void Set(this SimDevice device, string key, string value)
        {
            string[] list = value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            switch (key)
            {
                case "Id": device.Id = value; return;
                case "Tag": device.Tag = value; return;
                case "Manufacturer": device.ManufacturerId = ushort.Parse(value, NumberStyles.HexNumber); return;
                case "Ident": device.IdentNumber = ushort.Parse(value, NumberStyles.HexNumber); return;
                case "Online": device.Online = value != "0"; return;
                case "Host": device.Host = value.Split(',').Select(s => s.Trim()).ToList(); return;
                case "DD": device.DD = value; return;
                case "Process": device.Process = list.ToList(); return;
                case "Blocks": device.Blocks = list.ToList(); return;
            }
            string name = key.Substring(key.IndexOf('.') + 1);
            if (key.StartsWith("Method."))
                device.Methods.Add(new SimMethod { Number = int.Parse(name), Type = int.Parse(list[0]), Name = list[1], Pv = list[2], Lrv = list[3], Urv = list[4], Control = list[5] });
            else if (key.StartsWith("P."))
            {
                string[] f = value.Split('|');
                device.Params.Add(new SimParam
                {
                    Name = name, Value = f[0], Unit = f[1], UnitCode = f[2].Length > 0 ? int.Parse(f[2]) : 0, Code = int.Parse(f[3]), Access = int.Parse(f[4]),
                    Store = int.Parse(f[5]), Size = int.Parse(f[6]), Index = int.Parse(f[7]), Label = f.Length > 8 ? f[8] : name,
                });
            }
            else if (key.StartsWith("E."))
                device.Param(name).Labels = value.Split(';').ToList();
            else if (key.StartsWith("R."))
                device.Param(name).Relations = value.Split('|').ToList();
        }
    }
}
