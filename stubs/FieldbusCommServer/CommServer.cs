// Stand-in for the fieldbus comm server and the fieldbus communication module: answers the IPC
// requests of SOLVIZA.Module.Fieldbus (one line "Method\targ..." -> "rc\tvalue...") from the
// simulated Segment. It does the module's work on that segment: the stack configuration decides
// which addresses a search reaches, address and tag changes move devices, writes change
// parameters, trims change the process value, and errors come back as the server's codes. On a
// HART loop of the module it answers the identity (0x11) of the field device at an address and
// of the host on its loop. A firmware download is checked (a 144-byte header, then blocks
// numbered from 1 in order, at most 136 bytes each, ended at the last one) and the image kept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FieldbusCommServer
{
    public class CommServer
    {
        // The server's result codes (SOLVIZA.Module.Fieldbus.HCI_ERR_CODE).
        public const short Ok = 0, InvalidParam = 1, NotInitialized = 2, NotConnected = 3, ParamNotFound = 4,
            WriteRejected = 5, OutOfRange = 6, MethodNotSupported = 7, FirmwareError = 8, NoResponse = 17,
            DeviceNotFound = 27, DDNotFound = 40, PartialDD = 41;
        private const int FF = 1, PA = 2, HART = 3;

        public Segment Segment { get; set; }
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        private readonly TcpListener listener;
        private readonly object locker = new object();
        private int serialPort;
        private int stackBus;
        private byte firstUnpolled, numUnpolled, highestAddress = 126;
        private readonly HashSet<byte> connected = new HashSet<byte>();
        private readonly HashSet<int> methodStarted = new HashSet<int>();
        private List<byte> firmware;
        private uint firmwareBlocks;

        /// <summary>A server on a port of this machine (0: any free port) for the segment.</summary>
        public CommServer(int port, Segment segment)
        {
            Segment = segment;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 47110;
            string path = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldbusSegment.ini");
            CommServer server = new CommServer(port, Segment.Load(path));
            server.Start();
            // The module goes with the program that started it: the server ends when its parent does.
            string parent = Parent();
            while (parent == null || Parent() == parent)
                Thread.Sleep(1000);
        }

        /// <summary>The parent process's id (Linux), or null where it can't be read.</summary>
        private static string Parent()
        {
            try { return File.ReadAllText("/proc/self/stat").Split(')')[1].Split(' ')[2]; }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                    StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false));
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        writer.WriteLine(Handle(line));
                        writer.Flush();
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        /// <summary>One request line to its answer line.</summary>
        public string Handle(string request)
        {
            string[] a = request.Split('\t');
            List<string> answer = new List<string>();
            short rc;
            lock (locker)
            {
                try
                {
                    rc = Run(a[0], a, answer);
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    rc = InvalidParam;
                }
            }
            return string.Join("\t", new[] { rc.ToString(CultureInfo.InvariantCulture) }.Concat(answer));
        }

        private short Run(string method, string[] a, List<string> answer)
        {
            switch (method)
            {
                case "Test": answer.Add(a[1]); return Ok;
                case "ModuleTest": return Ok;
                case "Sync": return serialPort > 0 ? Ok : NotInitialized;
                case "Init": serialPort = int.Parse(a[1]); return Ok;
                case "Reset": stackBus = 0; connected.Clear(); methodStarted.Clear(); return Ok;
                case "Version":
                    if (int.Parse(a[1]) == PA)
                        answer.AddRange(new[] { Segment.PAVersion, Segment.SerialNumber, Segment.HardwareVersion });
                    else
                        answer.Add(Segment.FFVersion);
                    return Ok;
                case "Stack": return Stack(a);
                case "Search": return Search(int.Parse(a[1]), byte.Parse(a[2]), answer);
                case "IdTag": return IdTag(int.Parse(a[1]), byte.Parse(a[2]), answer);
                case "SetAddrTag": return SetAddrTag(int.Parse(a[1]), byte.Parse(a[2]), byte.Parse(a[3]), a[4]);
                case "ClearAddr": return ClearAddr(byte.Parse(a[2]));
                case "Clear": return Clear(byte.Parse(a[1]));
                case "Online": return Reach(int.Parse(a[1]), byte.Parse(a[2])) == null ? NoResponse : Ok;
                case "Connect": return Connect(int.Parse(a[1]), byte.Parse(a[2]));
                case "HartInfo": return HartInfo(int.Parse(a[1]), byte.Parse(a[2]), byte.Parse(a[3]), answer);
                case "FwInit":
                    byte[] header = Hex(a[2]);
                    firmware = header.Length == 144 ? new List<byte>(header) : null;
                    firmwareBlocks = 0;
                    return firmware != null ? Ok : FirmwareError;
                case "FwBlock":
                    byte[] block = Hex(a[2]);
                    if (firmware == null || uint.Parse(a[1]) != firmwareBlocks + 1 || block.Length == 0 || block.Length > 136)
                    {
                        firmware = null;
                        return FirmwareError;
                    }
                    firmware.AddRange(block);
                    firmwareBlocks++;
                    return Ok;
                case "FwTerm":
                    short result = firmware != null && firmwareBlocks > 0 && uint.Parse(a[1]) == firmwareBlocks ? Ok : FirmwareError;
                    if (result == Ok)
                        Segment.Firmware = firmware.ToArray();
                    firmware = null;
                    return result;
            }
            // The rest is asked of a connected device (address in a[1], or a[2] after the bus).
            bool withBus = method == "Get" || method == "Unit" || method == "Set";
            SimDevice device;
            short rc = Connected(byte.Parse(a[withBus ? 2 : 1]), out device);
            if (rc != Ok)
                return rc;
            switch (method)
            {
                case "Menu": return Menu(device, answer);
                case "Scheduled": answer.Add(device.Scheduled ? "1" : "0"); return Ok;
                case "Schedule": device.Scheduled = true; return Ok;
                case "Get": return Get(device, a[3], p => answer.Add(Text(p)));
                case "Unit": return Get(device, a[3], p => { answer.Add(p.Unit); answer.Add(p.UnitCode.ToString()); });
                case "Set": return Set(device, device.Param(a[3]), a[4]);
                case "SetMember": return SetMember(device, int.Parse(a[2]), int.Parse(a[3]), a[4]);
                case "Param": return Get(device, a[2], p => Describe(p, answer));
                case "SubParam": return Get(device, a[2], p => SubParams(device, p, answer));
                case "Relations": return Get(device, a[2], p => answer.AddRange(p.Relations.Count > 0 ? p.Relations : new List<string> { "ALL" }));
                case "Methods":
                    foreach (SimMethod m in device.Methods)
                        answer.AddRange(new[] { m.Number.ToString(), m.Type.ToString(), m.Name });
                    return Ok;
                case "MethodItems": return Method(device, a[2], m => answer.AddRange(new[] { m.Pv, m.Lrv, m.Urv, m.Control }));
                case "MethodBegin": return Method(device, a[2], m => methodStarted.Add(device.Address));
                case "MethodEnd": return Method(device, a[2], m => methodStarted.Remove(device.Address));
                case "MethodRun": return Trim(device, a[2], answer);
            }
            return InvalidParam;
        }

        /// <summary>Configures the stack of a bus: FF takes the unpolled address range, PA the highest station address.</summary>
        private short Stack(string[] a)
        {
            if (serialPort == 0)
                return NotInitialized;
            stackBus = int.Parse(a[1]);
            connected.Clear();
            if (stackBus == FF)
            {
                firstUnpolled = byte.Parse(a[5]);
                numUnpolled = byte.Parse(a[6]);
            }
            else
                highestAddress = byte.Parse(a[3]);
            return Ok;
        }

        /// <summary>The device at an address that the stack reaches (a HART loop needs no stack), or null.</summary>
        private SimDevice Reach(int bus, byte address)
        {
            if (bus != stackBus && bus != HART)
                return null;
            bool polled = bus == FF ? address < firstUnpolled || address >= firstUnpolled + numUnpolled : bus == HART || address <= highestAddress;
            return polled ? Segment.Devices.FirstOrDefault(d => d.Bus == bus && d.Address == address && d.Online) : null;
        }

        private short Search(int bus, byte address, List<string> answer)
        {
            if (serialPort == 0 || (bus != stackBus && bus != HART))
                return NotInitialized;
            if (address != 0)
                return Reach(bus, address) == null ? DeviceNotFound : Ok;
            foreach (SimDevice device in Segment.Devices.OrderBy(d => d.Address))
                if (Reach(bus, device.Address) != null)
                    answer.Add(device.Address.ToString());
            return Ok;
        }

        private short IdTag(int bus, byte address, List<string> answer)
        {
            SimDevice device = Reach(bus, address);
            if (device == null)
                return DeviceNotFound;
            answer.AddRange(new[] { device.Id, device.Tag, device.ManufacturerId.ToString("X4"), device.IdentNumber.ToString("X4") });
            return Ok;
        }

        /// <summary>
        /// The identity (command 0x11) of the HART device at the address and of the host on its
        /// loop: address, manufacturer, device type and device id of each, host first.
        /// </summary>
        private short HartInfo(int bus, byte address, byte command, List<string> answer)
        {
            if (serialPort == 0)
                return NotInitialized;
            if (bus != HART)
                return InvalidParam;
            if (command != 0x11)
                return MethodNotSupported;
            SimDevice device = Reach(HART, address);
            if (device == null)
                return DeviceNotFound;
            for (int i = 0; i < 4; i++)
                answer.Add(i < device.Host.Count ? device.Host[i] : string.Empty);
            answer.AddRange(new[] { device.Address.ToString(), device.ManufacturerId.ToString("X4"), device.IdentNumber.ToString("X4"), device.Id });
            return Ok;
        }

        private short SetAddrTag(int bus, byte address, byte newAddress, string tag)
        {
            SimDevice device = Reach(bus, address);
            if (device == null)
                return DeviceNotFound;
            if (newAddress != address && Segment.Devices.Any(d => d.Bus == bus && d.Address == newAddress))
                return InvalidParam;
            connected.Remove(address);
            device.Address = newAddress;
            device.Tag = tag.Trim();
            return Ok;
        }

        /// <summary>An FF device without address takes the first free temporary address (248-251).</summary>
        private short ClearAddr(byte address)
        {
            SimDevice device = Reach(FF, address);
            if (device == null)
                return DeviceNotFound;
            for (byte temporary = 248; temporary <= 251; temporary++)
                if (!Segment.Devices.Any(d => d.Bus == FF && d.Address == temporary))
                {
                    connected.Remove(address);
                    device.Address = temporary;
                    return Ok;
                }
            return InvalidParam;
        }

        private short Clear(byte address)
        {
            if (address == 255)
                connected.Clear();
            else
                connected.Remove(address);
            methodStarted.Remove(address);
            return Ok;
        }

        private short Connect(int bus, byte address)
        {
            SimDevice device = Reach(bus, address);
            if (device == null)
                return NoResponse;
            if (device.DD == "none")
                return DDNotFound;
            connected.Add(address);
            return device.DD == "generic" ? PartialDD : Ok;
        }

        private short Connected(byte address, out SimDevice device)
        {
            device = Segment.Devices.FirstOrDefault(d => d.Bus == stackBus && d.Address == address);
            if (device == null || !connected.Contains(address))
                return NotConnected;
            return Reach(stackBus, address) == null ? NoResponse : Ok;
        }

        private static short Menu(SimDevice device, List<string> answer)
        {
            answer.AddRange(device.Process.Select(p => "P:" + p));
            foreach (string block in device.Blocks)
            {
                answer.Add("B:" + block);
                answer.AddRange(device.Params.Where(p => p.Name.StartsWith(block + "_") && !p.Name.Contains(".")).Select(p => "S:" + p.Name));
            }
            return Ok;
        }

        private static short Get(SimDevice device, string name, Action<SimParam> read)
        {
            SimParam param = device.Param(name);
            if (param == null)
                return ParamNotFound;
            read(param);
            return Ok;
        }

        /// <summary>What a read answers: the label of an enumerated parameter's value, else the value.</summary>
        private static string Text(SimParam param)
        {
            string label = param.Labels.FirstOrDefault(l => l.Split('=')[0] == param.Value);
            return label != null ? label.Substring(label.IndexOf('=') + 1) : param.Value;
        }

        /// <summary>
        /// Writes a parameter: read-only ones are refused; a number type takes a number; an
        /// enumerated one one of its values.
        /// </summary>
        private static short Set(SimDevice device, SimParam param, string value)
        {
            if (param == null)
                return ParamNotFound;
            if (param.Access == 1)
                return WriteRejected;
            double number;
            bool isNumber = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            if ((param.Code >= 2 && param.Code <= 8 && !isNumber)
                || (param.Labels.Count > 0 && !param.Labels.Any(l => l.Split('=')[0] == value)))
                return OutOfRange;
            param.Value = value;
            return Ok;
        }

        /// <summary>Writes one member (1-based) of the record parameter with the index given.</summary>
        private static short SetMember(SimDevice device, int recordIndex, int member, string value)
        {
            SimParam record = device.Params.FirstOrDefault(p => p.Index == recordIndex && !p.Name.Contains("."));
            if (record == null)
                return ParamNotFound;
            string[] fields = record.Value.Split(',');
            if (member < 1 || member > fields.Length)
                return InvalidParam;
            fields[member - 1] = value;
            record.Value = string.Join(",", fields);
            return Ok;
        }

        /// <summary>name, label, type, access, storage, size, index, unit.</summary>
        private static void Describe(SimParam p, List<string> answer)
        {
            answer.AddRange(new[] { p.Name, p.Label, p.Code.ToString(), p.Access.ToString(), p.Store.ToString(), p.Size.ToString(), p.Index.ToString(), p.Unit });
        }

        /// <summary>The labels ("E:value=label") and the members ("M" then 8 fields; parameters named RECORD.MEMBER).</summary>
        private static void SubParams(SimDevice device, SimParam p, List<string> answer)
        {
            answer.AddRange(p.Labels.Select(l => "E:" + l));
            foreach (SimParam member in device.Params.Where(m => m.Name.StartsWith(p.Name + ".")))
            {
                answer.Add("M");
                Describe(member, answer);
            }
        }

        private static short Method(SimDevice device, string number, Action<SimMethod> run)
        {
            SimMethod method = device.Methods.FirstOrDefault(m => m.Number == int.Parse(number));
            if (method == null)
                return MethodNotSupported;
            run(method);
            return Ok;
        }

        /// <summary>
        /// Runs a trim on a device whose method was begun: a zero trim (type 4) makes the process
        /// value read 0, a span trim (types 1-3) makes it read the control parameter's value, a
        /// reset (type 5) takes back the trims. The process value's number is its first field on
        /// FF, its second on PA.
        /// </summary>
        private short Trim(SimDevice device, string number, List<string> answer)
        {
            SimMethod method = device.Methods.FirstOrDefault(m => m.Number == int.Parse(number));
            if (method == null)
                return MethodNotSupported;
            if (!methodStarted.Contains(device.Address))
            {
                answer.Add("Fieldbus_Method_Not_Started");
                return InvalidParam;
            }
            SimParam pv = device.Param(method.Pv);
            string[] fields = pv.Value.Split(',');
            int at = device.Bus == PA && fields.Length > 1 ? 1 : 0;
            double reading = double.Parse(fields[at], CultureInfo.InvariantCulture);
            SimParam offset = device.Param("TRIM." + method.Pv) ?? AddTrim(device, method.Pv);
            double trim = double.Parse(offset.Value, CultureInfo.InvariantCulture);
            double target = method.Type == 4 ? 0
                : method.Type == 5 ? reading - trim
                : double.Parse(device.Param(method.Control).Value.Split(',')[0], CultureInfo.InvariantCulture);
            offset.Value = (method.Type == 5 ? 0 : trim + target - reading).ToString(CultureInfo.InvariantCulture);
            fields[at] = target.ToString(CultureInfo.InvariantCulture);
            pv.Value = string.Join(",", fields);
            return Ok;
        }

        /// <summary>The trims' offset of a process value, under a name that no block or record lists (not a member of it).</summary>
        private static SimParam AddTrim(SimDevice device, string pv)
        {
            SimParam trim = new SimParam { Name = "TRIM." + pv, Label = "Trim", Value = "0", Access = 1 };
            device.Params.Add(trim);
            return trim;
        }

        private static byte[] Hex(string text)
        {
            byte[] bytes = new byte[text.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber);
            return bytes;
        }
    }
}
