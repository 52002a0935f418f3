using System;
using System.Collections.Generic;
using System.Xml;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Common;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.FieldBus.HARTDD.Parser.Xml;

namespace SOLVIZA.FieldBus.HARTDD
{
    public delegate void OnParamChangedEventHandler(HartDDDevice device, Param param);

    /// <summary>
    /// A device driven by its description: the root element's attributes name its category
    /// ("category"), and its children declare the parameters
    /// (&lt;param name= type= size= read= write= .../&gt;) and the commands that carry them
    /// (&lt;command number= request="a,b" response="c,d"/&gt;). Without a description file the
    /// description of the common device, built into this assembly, is used.
    /// </summary>
    public class HartDDDevice : HartCommonDevice
    {
        private List<Param> _ParamList = new List<Param>();
        private Dictionary<ushort, HARTCommand> _Commands = new Dictionary<ushort, HARTCommand>();
        private HARTCommand _PendingCommand = null;
        private HartMenu _Menu = null;
        private Dictionary<string, HARTCommand> _NamedCommands = new Dictionary<string, HARTCommand>(StringComparer.OrdinalIgnoreCase);
        private bool _IsCommonDescription = false;

        public event OnParamChangedEventHandler OnParamChanged;

        public HartDDDevice(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
        }

        /// <summary>
        /// The description file of a device: Devices/HART/&lt;manufacturer&gt;/&lt;device type&gt;/&lt;revision&gt;??.xml, or null.
        /// </summary>
        public static XmlDocument LoadDeviceDescription(UniqueIdentifier identifier)
        {
            return Hart.GetXMLDeviceDescription(identifier.Manufacture_ID, identifier.Device_Type, identifier.Device_Revision);
        }

        /// <summary>
        /// Takes the description to parse; null takes the common device's.
        /// </summary>
        public void LoadDeviceDescription(XmlDocument dd)
        {
            _IsCommonDescription = dd == null;
            if (dd == null)
            {
                dd = new XmlDocument();
                using (System.IO.Stream stream = typeof(Hart).Assembly.GetManifestResourceStream(
                    typeof(Hart).Assembly.GetName().Name + ".Device.HartCommonDevcie.xml"))
                    dd.Load(stream);
            }
            DeviceDescription = dd;
        }

        /// <summary>
        /// Builds the parameters and commands of the description.
        /// </summary>
        public void ParseDeviceDescription()
        {
            _ParamList.Clear();
            _Commands.Clear();
            _NamedCommands.Clear();
            XmlElement root = DeviceDescription == null ? null : DeviceDescription.DocumentElement;
            if (root == null) return;

            foreach (XmlNode node in root.SelectNodes("param"))
            {
                XmlParam xmlParam = XmlParam.GetXmlParam(node);
                Param param = xmlParam == null ? null : xmlParam.Parse();
                if (param != null) _ParamList.Add(param);
            }

            foreach (XmlNode node in root.SelectNodes("command"))
            {
                ushort number = ushort.Parse(node.Attributes["number"].Value);
                _Commands[number] = new HARTCommand(number, DataItems(node, "request"), DataItems(node, "response"));
                // <command number= name=>: a command that the screens send by its name.
                if (node.Attributes["name"] != null)
                    _NamedCommands[node.Attributes["name"].Value] = _Commands[number];
            }

            foreach (XmlNode node in root.SelectNodes("param"))
            {
                Param param = Param.Find(_ParamList, new XmlParam(node).Name);
                if (param == null) continue;
                param.ReadCommand = FindCommand(node, "read");
                param.WriteCommand = FindCommand(node, "write");
            }

            // <refresh params="a:b,c"/>: b and c are read again after a is written; <unit .../>:
            // b and c are in the unit a.
            foreach (XmlNode node in root.SelectNodes("refresh|unit"))
            {
                XmlRefreshRelation relation = new XmlRefreshRelation(node);
                List<Param> related = relation.ParseRelatedParams(_ParamList);
                List<Param> relations = relation.ParserRelationParams(_ParamList);
                if (related == null || relations == null) continue;
                foreach (Param param in relations)
                {
                    if (node.Name == "unit")
                        param.UnitRelatedParams.AddRange(related);
                    else
                        param.RefreshRelatedParams.AddRange(related);
                }
            }

            _Menu = ParseMenu(root);
        }

        private HartMenu ParseMenu(XmlNode node)
        {
            XmlAttribute name = node.Attributes["name"];
            XmlAttribute label = node.Attributes["label"];
            XmlAttribute type = node.Attributes["type"];
            HartMenu menu = new HartMenu(name == null ? node.Name : name.Value, label == null ? null : label.Value);
            bool leaf = node.SelectNodes("menu").Count == 0;
            if (type != null && type.Value == "method")
                menu.MenuType = MenuType.MethodMenu;
            else if (leaf)
                menu.MenuType = MenuType.ParamMenu;
            // A leaf is the parameter of its name, if any: a process item's method reads it.
            if (leaf)
                menu.Tag = FindParam(menu.Name);
            foreach (XmlNode child in node.SelectNodes("menu"))
                menu.ChildMenuList.Add(ParseMenu(child));
            return menu;
        }

        /// <summary>The description's menus, below a root that stands for the description.</summary>
        public HartMenu Menu
        {
            get { return _Menu; }
        }

        public HartMenu FindMenu(string name)
        {
            return HartMenu.FindChildMenu(name, _Menu);
        }

        /// <summary>
        /// Whether the device has a description of its own (not the common one); ddName names the
        /// description in use.
        /// </summary>
        public bool IsExitDD(out string ddName)
        {
            ddName = DeviceType;
            return !_IsCommonDescription && DeviceDescription != null;
        }

        /// <summary>
        /// The device variables assigned to PV, SV, TV and QV (universal command 50), or null when
        /// the device does not give them.
        /// </summary>
        public byte[] GetDynamicVariableAssignments
        {
            get
            {
                byte[] assignments = null;
                CommandParserHandler parser = frame =>
                {
                    if (frame.DataCount >= 4)
                        assignments = new byte[] { frame.Data[0], frame.Data[1], frame.Data[2], frame.Data[3] };
                    return HartError.NoError;
                };
                CommandParserHandler previous;
                CommandParsers.TryGetValue(50, out previous);
                CommandParsers[50] = parser;
                try
                {
                    return HartError.IsNullOrNoError(SendCommand(50, null)) ? assignments : null;
                }
                finally
                {
                    if (previous != null) CommandParsers[50] = previous; else CommandParsers.Remove(50);
                }
            }
        }

        public ResponseCode GetResponseCode(HartError error, HARTCommand command)
        {
            return new ResponseCode(error);
        }

        /// <summary>
        /// Sends a command for the DD engine and hands back the reply's data and its two status
        /// bytes through its buffers. 0 when the reply came, else the error code.
        /// </summary>
        public int SendCommandForSDC(byte commandNo, IntPtr sendData, byte sendDataCount, IntPtr receivedData, ref byte receivedDataCount, IntPtr commStatus)
        {
            byte[] data = new byte[sendDataCount];
            if (sendDataCount > 0 && sendData != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.Copy(sendData, data, 0, sendDataCount);
            HartFrame frame = new HartFrame(IdentifierInfo.UniqueAddress, commandNo, data, Math.Max((int)IdentifierInfo.Preambles, 5));
            byte[] reply;
            byte count;
            byte[] status;
            HartError error = Hart.DataLink.SendFrameForSDC(frame, out reply, out count, out status);
            receivedDataCount = 0;
            if (!HartError.IsNullOrNoError(error))
                return (int)error.ErrorCode;
            if (reply != null && receivedData != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.Copy(reply, 0, receivedData, count);
            if (status != null && commStatus != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.Copy(status, 0, commStatus, status.Length);
            receivedDataCount = count;
            return 0;
        }

        /// <summary>The command that the description names so (ignoring case), or null.</summary>
        public HARTCommand FindCommand(string name)
        {
            HARTCommand command;
            return name != null && _NamedCommands.TryGetValue(name, out command) ? command : null;
        }

        /// <summary>The path of this device's description file, or null where there is none.</summary>
        public string FindDDfilePath()
        {
            string path = Hart.GetXMLDeviceDescriptionPath(IdentifierInfo.Manufacture_ID, IdentifierInfo.Device_Type, IdentifierInfo.Device_Revision);
            return path != null && System.IO.File.Exists(path) ? path : null;
        }

        private List<DataItem> DataItems(XmlNode node, string attribute)
        {
            List<DataItem> items = new List<DataItem>();
            XmlAttribute names = node.Attributes[attribute];
            if (names == null) return items;
            foreach (string name in names.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Param param = Param.Find(_ParamList, name);
                if (param != null) items.Add(new DataItem(param));
            }
            return items;
        }

        private HARTCommand FindCommand(XmlNode node, string attribute)
        {
            XmlAttribute number = node.Attributes[attribute];
            HARTCommand command;
            if (number != null && _Commands.TryGetValue(ushort.Parse(number.Value), out command))
                return command;
            return null;
        }

        public List<Param> ParamList
        {
            get { return _ParamList; }
        }

        public Param FindParam(string name)
        {
            return Param.Find(_ParamList, name);
        }

        public override HDeviceCategory DeviceCategory
        {
            get
            {
                string category = DeviceDescription == null ? null : DeviceDescription.DocumentElement.GetAttribute("category");
                if (!string.IsNullOrEmpty(category))
                    return (HDeviceCategory)Enum.Parse(typeof(HDeviceCategory), category, true);
                return base.DeviceCategory;
            }
        }

        public virtual bool IsSecondSensorEnable
        {
            get { return false; }
        }

        /// <summary>
        /// Marks every parameter as not read.
        /// </summary>
        public void ClearParamStatus()
        {
            foreach (Param param in _ParamList)
                param.Status = ParamStatus.Bad;
        }

        /// <summary>
        /// Sets the parameters that command 0 reads from an identifier's command 0 data, without
        /// asking the device again.
        /// </summary>
        public void SetDeviceBaseInfoParam(UniqueIdentifier identifier)
        {
            HARTCommand command;
            if (identifier == null || !_Commands.TryGetValue(0, out command))
                return;
            foreach (Param param in command.ParseResponse(identifier.Data))
            {
                if (OnParamChanged != null)
                    OnParamChanged(this, param);
            }
        }

        /// <summary>
        /// Sends a command of the description; its reply sets the command's reply parameters.
        /// </summary>
        public HartError SendCommand(HARTCommand command, byte[] data)
        {
            if (command == null) return HartError.NoError;
            lock (this)
            {
                _PendingCommand = command;
                try
                {
                    return SendCommand(command.Number, data);
                }
                finally
                {
                    _PendingCommand = null;
                }
            }
        }

        public HartError SendCommand(HARTCommand command)
        {
            return command == null ? HartError.NoError : SendCommand(command, command.GetRequestData());
        }

        public override HartError DispatchCommandData(HartFrame frame)
        {
            HartError error = base.DispatchCommandData(frame);
            HARTCommand command = _PendingCommand;
            ushort number = frame.Command == HartFrame.EXTENDED_COMMAND && frame.ExCommand > 0 ? frame.ExCommand : frame.Command;
            if (HartError.IsNullOrNoError(error) && command != null && command.Number == number)
            {
                foreach (Param param in command.ParseResponse(frame.Data))
                {
                    if (OnParamChanged != null)
                        OnParamChanged(this, param);
                }
            }
            return error;
        }
    }
}
