using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// The calls of the fieldbus comm server that the screens and commands use: the module, the
    /// segment (search, address and tag), the connected devices, their menus and parameters, and
    /// the firmware download. Results: 0 success, negative an IPC failure, else the server's
    /// HCI_ERR_CODE. Parameter values read live are kept, per device, for buffered reads.
    /// </summary>
    public static class FieldbusIpcApi
    {
        private class BufferedValue
        {
            public ParamStatus Status;
            public string Value;
        }

        private static readonly Dictionary<string, BufferedValue> paramBuffer = new Dictionary<string, BufferedValue>();

        #region Module

        /// <summary>True when the server answers the test with its code.</summary>
        public static bool IpcCommTest(IPC_TEST_CODE code)
        {
            string[] answer;
            return FieldbusIpcComm.Call("Test", out answer, code) == 0 && answer.Length > 0 && answer[0] == ((int)code).ToString();
        }

        /// <summary>Non-negative while the server and the module are in step.</summary>
        public static int CommModuleSync()
        {
            return FieldbusIpcComm.Call("Sync");
        }

        public static short CommModuleReset()
        {
            lock (paramBuffer)
                paramBuffer.Clear();
            return FieldbusIpcComm.Call("Reset");
        }

        /// <summary>
        /// The version part of a version description: the text from its first word that starts
        /// with a digit, at least 12 characters long. "FF H1 Stack 1.02.003 (2020)" gives "1.02.003 (2020)".
        /// </summary>
        public static string FetchVersionInformation(string description)
        {
            string text = description ?? string.Empty;
            int start = 0;
            while (start < text.Length && !(char.IsDigit(text[start]) && (start == 0 || text[start - 1] == ' ')))
                start++;
            return text.Substring(start).Trim().PadRight(12);
        }

        /// <summary>The version description and version of the module's stack for the current bus.</summary>
        public static short GetFieldbusVersionInfo(ref string description, ref string versionString)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("Version", out answer, FieldbusService.fieldbusType == FieldbusType.None ? FieldbusType.FF : FieldbusService.fieldbusType);
            if (rc == 0)
            {
                description = answer[0];
                versionString = FetchVersionInformation(answer[0]).Trim();
            }
            return rc;
        }

        #endregion

        #region Segment

        /// <summary>Searches the segment; addresses gets the devices that answer (at most its length), count their number.</summary>
        public static short SearchDevice(FieldbusType type, ref byte[] addresses, ref byte count)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("Search", out answer, type, 0);
            count = 0;
            if (rc != 0)
                return rc;
            foreach (string address in answer)
            {
                if (count >= addresses.Length)
                    break;
                addresses[count++] = byte.Parse(address, CultureInfo.InvariantCulture);
            }
            return rc;
        }

        /// <summary>Searches one address of the segment.</summary>
        public static short SearchDevice(FieldbusType type, byte address)
        {
            return FieldbusIpcComm.Call("Search", type, address);
        }

        /// <summary>The identity (manufacturer id, device type, serial: 32 characters) and PD tag of an FF device.</summary>
        public static short GetFFDeviceIdTag(byte address, ref string deviceId, ref string pdTag)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("IdTag", out answer, FieldbusType.FF, address);
            if (rc == 0)
            {
                deviceId = answer[0];
                pdTag = answer[1];
            }
            return rc;
        }

        /// <summary>The tag, manufacturer id and ident number of a PA device.</summary>
        public static short GetPADeviceIdTag(byte address, ref string tag, ref ushort manufacturerId, ref ushort identNumber)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("IdTag", out answer, FieldbusType.PA, address);
            if (rc == 0)
            {
                tag = answer[1];
                manufacturerId = ushort.Parse(answer[2], NumberStyles.HexNumber);
                identNumber = ushort.Parse(answer[3], NumberStyles.HexNumber);
            }
            return rc;
        }

        /// <summary>Gives an FF device a new address and PD tag; tag: length byte then the text, space-padded.</summary>
        public static short SetFFDeviceAddrTag(byte address, byte newAddress, byte[] tag)
        {
            string text = Encoding.UTF8.GetString(tag, 1, Math.Min(tag[0], tag.Length - 1));
            return SetDeviceAddrTag(FieldbusType.FF, address, newAddress, text);
        }

        /// <summary>Gives a PA device a new address and tag; tag: the text, space-padded.</summary>
        public static short SetPADeviceAddrTag(byte address, byte newAddress, byte[] tag)
        {
            return SetDeviceAddrTag(FieldbusType.PA, address, newAddress, Encoding.UTF8.GetString(tag).TrimEnd(' ', '\0'));
        }

        /// <summary>Clears the address of an FF device: it moves to a default (temporary) address.</summary>
        public static short ClearFFDeviceAddr(byte address)
        {
            ClearDevice(address);
            return FieldbusIpcComm.Call("ClearAddr", FieldbusType.FF, address);
        }

        /// <summary>Releases a device in the server (255: every device) and drops its buffered values.</summary>
        public static void ClearDevice(byte address)
        {
            lock (paramBuffer)
            {
                if (address == 255)
                    paramBuffer.Clear();
                else
                    foreach (string key in new List<string>(paramBuffer.Keys))
                        if (key.StartsWith(address + ":"))
                            paramBuffer.Remove(key);
            }
            FieldbusIpcComm.Call("Clear", address);
        }

        private static short SetDeviceAddrTag(FieldbusType type, byte address, byte newAddress, string tag)
        {
            short rc = FieldbusIpcComm.Call("SetAddrTag", type, address, newAddress, tag);
            if (rc == 0)
                ClearDevice(address);
            return rc;
        }

        #endregion

        #region Device

        public static bool CheckDeviceOnline(FieldbusType type, byte address)
        {
            return FieldbusIpcComm.Call("Online", type, address) == 0;
        }

        /// <summary>Connects a device: 0, or PROC_RESULTS.HCIDLIB_DDL_PARTIAL_DATA when only a generic DD is found.</summary>
        public static short ConnectToDevice(FieldbusType type, byte address)
        {
            return FieldbusIpcComm.Call("Connect", type, address);
        }

        /// <summary>
        /// Fills the process menu (the process values) and the setup menu (the blocks, each with
        /// its parameters) of a connected device. The server answers one field per menu entry:
        /// "P:name" for a process value, "B:block" for a block, "S:name" for a parameter of the
        /// block before it.
        /// </summary>
        public static bool GetDeviceMenu(byte address, ref FieldbusDevice device)
        {
            string[] answer;
            if (device == null || FieldbusIpcComm.Call("Menu", out answer, address) != 0)
                return false;
            device.processMenu = new FieldbusMenu("Process", MenuCode.NONE);
            device.setupMenu = new FieldbusMenu("Setup", MenuCode.NONE);
            FieldbusMenu block = null;
            foreach (string entry in answer)
            {
                string name = entry.Substring(2);
                switch (entry[0])
                {
                    case 'P':
                        device.processMenu.subMenu.Add(new FieldbusMenu(name, MenuCode.NONE));
                        break;
                    case 'B':
                        block = new FieldbusMenu(name, MenuCode.Block);
                        device.setupMenu.subMenu.Add(block);
                        break;
                    case 'S':
                        if (block != null)
                            block.subMenu.Add(new FieldbusMenu(name, MenuCode.NONE));
                        break;
                }
            }
            return true;
        }

        /// <summary>True when the device's function blocks need a schedule before they run.</summary>
        public static bool IsDisplaySchedule(byte address)
        {
            string[] answer;
            return FieldbusIpcComm.Call("Scheduled", out answer, address) == 0 && answer[0] == "0";
        }

        /// <summary>Schedules the device's blocks: the macro cycle and the execution period, in ms.</summary>
        public static short SetSchedule(byte address, string macroCycle, string period)
        {
            return FieldbusIpcComm.Call("Schedule", address, macroCycle, period);
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Reads a parameter from the device. A process value answers "value,status" on FF and
        /// "status,value" on PA.
        /// </summary>
        public static short GetParamValue(FieldbusType type, byte address, string name, ref string value)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("Get", out answer, type, address, name);
            if (rc == 0)
            {
                value = answer[0];
                lock (paramBuffer)
                    Buffered(address, name).Value = value;
            }
            return rc;
        }

        /// <summary>The value last read from the device.</summary>
        public static short ParamGetValue(byte address, string name, ref string value)
        {
            lock (paramBuffer)
            {
                BufferedValue buffered = Buffered(address, name);
                if (buffered.Value == null)
                    return (short)HCI_ERR_CODE.HCI_ERR_PARAM_NOT_FOUND;
                value = buffered.Value;
                return 0;
            }
        }

        public static short GetParamUnit(FieldbusType type, byte address, string name, ref string unit)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("Unit", out answer, type, address, name);
            if (rc == 0)
                unit = answer[0];
            return rc;
        }

        /// <summary>The unit code of a parameter.</summary>
        public static short GetParamUnitID(FieldbusType type, byte address, string name, ref int unitId)
        {
            string[] answer;
            short rc = FieldbusIpcComm.Call("Unit", out answer, type, address, name);
            if (rc == 0)
                unitId = int.Parse(answer[1], CultureInfo.InvariantCulture);
            return rc;
        }

        public static short SetParamValue(FieldbusType type, byte address, string name, string value)
        {
            short rc = FieldbusIpcComm.Call("Set", type, address, name, value);
            if (rc == 0)
                SetParamStatus(address, name, ParamStatus.READING);
            return rc;
        }

        /// <summary>Writes one member (its index) of a record parameter (its index).</summary>
        public static short SetParamValue(byte address, ushort recordIndex, byte memberIndex, string value)
        {
            return FieldbusIpcComm.Call("SetMember", address, recordIndex, memberIndex, value);
        }

        /// <summary>
        /// The description of a parameter; null where the device has none. The server answers
        /// name, label, type, access, storage, size, index and unit.
        /// </summary>
        public static Param GetParam(byte address, string name)
        {
            string[] answer;
            if (FieldbusIpcComm.Call("Param", out answer, address, name) != 0)
                return null;
            return ToParam(answer, 0);
        }

        /// <summary>Fills the members of a record parameter and the labels of an enumerated one.</summary>
        public static Param GetSubParam(byte address, Param param)
        {
            string[] answer;
            if (param == null || FieldbusIpcComm.Call("SubParam", out answer, address, param.strName) != 0)
                return param;
            param.subParam.Clear();
            param.enumItem.Clear();
            // Each field: "E:value=label" for a label, else the 8 fields of a member start with "M".
            for (int i = 0; i < answer.Length; i++)
            {
                if (answer[i].StartsWith("E:"))
                {
                    string[] label = answer[i].Substring(2).Split(new char[] { '=' }, 2);
                    param.enumItem.Add(new EnumParam(uint.Parse(label[0], CultureInfo.InvariantCulture), label[1]));
                }
                else if (answer[i] == "M")
                {
                    param.subParam.Add(ToParam(answer, i + 1));
                    i += 8;
                }
            }
            return param;
        }

        /// <summary>
        /// Fills param.Relations with the parameters that change when it is written ("ALL" alone:
        /// every parameter); relations, where given, names them instead, separated by '|'.
        /// </summary>
        public static void GetParamRelations(byte address, Param param, string relations)
        {
            string[] answer;
            if (relations == null && FieldbusIpcComm.Call("Relations", out answer, address, param.strName) == 0)
                param.Relations.AddRange(answer);
            else if (relations != null)
                param.Relations.AddRange(relations.Split('|'));
        }

        public static ParamStatus GetParamStatus(byte address, string name)
        {
            lock (paramBuffer)
                return Buffered(address, name).Status;
        }

        /// <summary>INIT marks the buffered value as current; READING as to be read again.</summary>
        public static void SetParamStatus(byte address, string name, ParamStatus status)
        {
            lock (paramBuffer)
                Buffered(address, name).Status = status;
        }

        /// <summary>Marks the parameters named (separated by '|') as to be read again.</summary>
        public static void SetParamStatusForRelations(byte address, string relations)
        {
            foreach (string name in relations.Split('|'))
                SetParamStatus(address, name, ParamStatus.READING);
        }

        private static BufferedValue Buffered(byte address, string name)
        {
            string key = address + ":" + name;
            BufferedValue buffered;
            if (!paramBuffer.TryGetValue(key, out buffered))
                paramBuffer[key] = buffered = new BufferedValue { Status = ParamStatus.READING };
            return buffered;
        }

        private static Param ToParam(string[] fields, int at)
        {
            Param param = new Param();
            param.strName = fields[at];
            param.strLabel = fields[at + 1];
            param.emParmCode = (FFParmCode)int.Parse(fields[at + 2], CultureInfo.InvariantCulture);
            param.emAccess = (FFAccessCode)int.Parse(fields[at + 3], CultureInfo.InvariantCulture);
            param.emStoreType = (FFStoreCode)int.Parse(fields[at + 4], CultureInfo.InvariantCulture);
            param.size = uint.Parse(fields[at + 5], CultureInfo.InvariantCulture);
            param.index = ushort.Parse(fields[at + 6], CultureInfo.InvariantCulture);
            param.strUnit = fields[at + 7];
            return param;
        }

        #endregion

        #region Firmware

        /// <summary>Starts a firmware download to the module with the image's 144-byte header.</summary>
        public static short CommModuleFirmwareInitDownload(FieldbusType type, byte[] header)
        {
            return FieldbusIpcComm.Call("FwInit", type, header);
        }

        /// <summary>Sends the next block of the image (at most 136 bytes) with its number (or offset).</summary>
        public static short CommModuleFirmwareDownload(uint number, byte[] data, int length)
        {
            byte[] block = new byte[length];
            Array.Copy(data, block, length);
            return FieldbusIpcComm.Call("FwBlock", number, block);
        }

        /// <summary>Ends the download after the block with this number (or offset).</summary>
        public static short CommModuleFirmwareTermDownload(uint number)
        {
            return FieldbusIpcComm.Call("FwTerm", number);
        }

        #endregion
    }
}
