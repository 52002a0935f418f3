using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using SOLVIZA.FieldBus.HART.Common;

namespace SOLVIZA.FieldBus.HART.Device
{
    /// <summary>
    /// A field device on the HART link, addressed by its unique (long frame) address. Sends
    /// commands through the link of its Hart master; each reply is handed back by the link to
    /// DispatchCommandData, which checks the response code and gives the data to the parser
    /// registered for the command. The universal commands 1, 2, 3, 13 and 15 are parsed here.
    /// </summary>
    public class HartUniversalDevice
    {
        private Hart _Hart;
        private UniqueIdentifier _IdentifierInfo;
        private XmlDocument _DeviceDescription;

        /// <summary>
        /// Reply parsers by command number; device classes add their own.
        /// </summary>
        protected Dictionary<byte, CommandParserHandler> CommandParsers = new Dictionary<byte, CommandParserHandler>();

        public HValueStatus<byte> iBurst_Mode_Code = new HValueStatus<byte>(0);
        public HValueStatus<byte> iBurst_Command = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iPV_Unit_Code = new HValueStatus<byte>(0);
        protected HValueStatus<float> _iPV = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iLoop_Current = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iPercent_Of_Range = new HValueStatus<float>(float.NaN);
        protected HValueStatus<string> _iTag = new HValueStatus<string>(string.Empty);
        protected HValueStatus<string> _iDescriptor = new HValueStatus<string>(string.Empty);
        protected HValueStatus<byte> _iRange_Unit_Code = new HValueStatus<byte>(0);
        protected HValueStatus<float> _iURV = new HValueStatus<float>(float.NaN);
        protected HValueStatus<float> _iLRV = new HValueStatus<float>(float.NaN);

        public HartUniversalDevice(Hart hart, UniqueIdentifier uniqIdentifier)
        {
            _Hart = hart;
            _IdentifierInfo = uniqIdentifier;
            CommandParsers[1] = Command1_Parser;
            CommandParsers[2] = Command2_Parser;
            CommandParsers[3] = Command3_Parser;
            CommandParsers[13] = Command13_Parser;
            CommandParsers[15] = Command15_Parser;
        }

        public Hart Hart
        {
            get { return _Hart; }
        }

        public UniqueIdentifier IdentifierInfo
        {
            get { return _IdentifierInfo; }
        }

        public byte PollingAddress
        {
            get { return _IdentifierInfo.Polling_Address; }
        }

        public XmlDocument DeviceDescription
        {
            get { return _DeviceDescription; }
            set { _DeviceDescription = value; }
        }

        public virtual HDeviceCategory DeviceCategory
        {
            get { return Hart.DEFAULT_DEVICE_CATEGORY; }
        }

        /// <summary>
        /// Device type named by the description's root attribute "deviceType", else its number.
        /// </summary>
        public string DeviceType
        {
            get { return DescriptionAttribute("deviceType") ?? string.Format("{0:X4}", _IdentifierInfo.Device_Type); }
        }

        public string DeviceTypeName
        {
            get { return DeviceType; }
        }

        /// <summary>
        /// Manufacturer named by the description's root attribute "manufacturer", else its number.
        /// </summary>
        public string Manufacturer
        {
            get { return DescriptionAttribute("manufacturer") ?? string.Format("{0:X6}", _IdentifierInfo.Manufacture_ID); }
        }

        private string DescriptionAttribute(string name)
        {
            if (_DeviceDescription == null || _DeviceDescription.DocumentElement == null) return null;
            string value = _DeviceDescription.DocumentElement.GetAttribute(name);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public HValueStatus<byte> iPV_Unit_Code { get { return _iPV_Unit_Code; } }
        public HValueStatus<float> iPV { get { return _iPV; } }
        public HValueStatus<float> iLoop_Current { get { return _iLoop_Current; } }
        public HValueStatus<float> iPercent_Of_Range { get { return _iPercent_Of_Range; } }
        public HValueStatus<string> iTag { get { return _iTag; } }

        /// <summary>
        /// Sends a command to this device and waits for its reply, once more when no reply came.
        /// Numbers above 255 go out as extended commands (command 31).
        /// </summary>
        public HartError SendCommand(ushort command, byte[] data)
        {
            if (_Hart == null || _Hart.DataLink == null) return HartError.DatalinkNotReadyError;
            HartFrame frame = new HartFrame(_IdentifierInfo.UniqueAddress, command, data, Math.Max((int)_IdentifierInfo.Preambles, 5));
            int attempts = Math.Max(1, _Hart.DataLink.RuntimeVariables.Retries) + 1;
            HartError error = null;
            for (int i = 0; i < attempts; i++)
            {
                error = _Hart.DataLink.SendFrame(frame);
                if (error == null || (error.ErrorCode != HartErrorCode.NoResponse && error.ErrorCode != HartErrorCode.FrameParseError))
                    break;
            }
            return error;
        }

        public HartError SendCommand(byte command, byte[] data)
        {
            return SendCommand((ushort)command, data);
        }

        /// <summary>
        /// Takes a reply of this device: a communication error (bit 7 of the first status byte)
        /// or a response code other than a warning fails the command; otherwise the parser of the
        /// command reads the data.
        /// </summary>
        public virtual HartError DispatchCommandData(HartFrame frame)
        {
            ushort command = frame.Command == HartFrame.EXTENDED_COMMAND && frame.ExCommand > 0 ? frame.ExCommand : frame.Command;
            byte code = frame.ResponseCode;
            if ((code & 0x80) != 0)
                return HartError.CommunicationError(command, code);
            if (code != 0)
            {
                HartError error = HartError.ResponseCodeError(command, code);
                if (!error.IsWarning)
                    return error;
            }

            CommandParserHandler parser;
            if (CommandParsers.TryGetValue(frame.Command, out parser) && parser != null)
                return parser(frame);
            return HartError.NoError;
        }

        /// <summary>
        /// Takes over the fields of the device found by polling (identity, description and the
        /// values read so far), for the device class that replaces it.
        /// </summary>
        public void MemberwiseCopy(HartUniversalDevice device)
        {
            if (device == null) return;
            foreach (FieldInfo field in typeof(HartUniversalDevice).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.Name == "CommandParsers") continue;
                field.SetValue(this, field.GetValue(device));
            }
        }

        public override bool Equals(object obj)
        {
            HartUniversalDevice other = obj as HartUniversalDevice;
            if (other == null) return false;
            if (_IdentifierInfo == null) return other._IdentifierInfo == null;
            return _IdentifierInfo.IsEqual(other._IdentifierInfo);
        }

        public override int GetHashCode()
        {
            return _IdentifierInfo == null ? 0 : (int)_IdentifierInfo.Device_ID;
        }

        #region Universal commands
        private HartError Command1_Parser(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount < 5) return HartError.FrameLengthError(rcvFrame.Command);
            _iPV_Unit_Code = new HValueStatus<byte>(rcvFrame.Data[0], HValueStatus.Good);
            _iPV = new HValueStatus<float>(Hart.BytesToFloat(rcvFrame.Data, 1), HValueStatus.Good);
            return HartError.NoError;
        }

        private HartError Command2_Parser(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount < 8) return HartError.FrameLengthError(rcvFrame.Command);
            _iLoop_Current = new HValueStatus<float>(Hart.BytesToFloat(rcvFrame.Data, 0), HValueStatus.Good);
            _iPercent_Of_Range = new HValueStatus<float>(Hart.BytesToFloat(rcvFrame.Data, 4), HValueStatus.Good);
            return HartError.NoError;
        }

        private HartError Command3_Parser(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount < 9) return HartError.FrameLengthError(rcvFrame.Command);
            _iLoop_Current = new HValueStatus<float>(Hart.BytesToFloat(rcvFrame.Data, 0), HValueStatus.Good);
            _iPV_Unit_Code = new HValueStatus<byte>(rcvFrame.Data[4], HValueStatus.Good);
            _iPV = new HValueStatus<float>(Hart.BytesToFloat(rcvFrame.Data, 5), HValueStatus.Good);
            return HartError.NoError;
        }

        private HartError Command13_Parser(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount < 18) return HartError.FrameLengthError(rcvFrame.Command);
            _iTag = new HValueStatus<string>(System.Text.Encoding.ASCII.GetString(HARTDD.Parser.Common.PackedASCII.Decode(rcvFrame.Data, 0, 6)).TrimEnd(), HValueStatus.Good);
            _iDescriptor = new HValueStatus<string>(System.Text.Encoding.ASCII.GetString(HARTDD.Parser.Common.PackedASCII.Decode(rcvFrame.Data, 6, 12)).TrimEnd(), HValueStatus.Good);
            return HartError.NoError;
        }

        private HartError Command15_Parser(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount < 11) return HartError.FrameLengthError(rcvFrame.Command);
            _iRange_Unit_Code = new HValueStatus<byte>(rcvFrame.Data[2], HValueStatus.Good);
            _iURV = new HValueStatus<float>(Hart.BytesToFloat(rcvFrame.Data, 3), HValueStatus.Good);
            _iLRV = new HValueStatus<float>(Hart.BytesToFloat(rcvFrame.Data, 7), HValueStatus.Good);
            return HartError.NoError;
        }
        #endregion
    }
}
