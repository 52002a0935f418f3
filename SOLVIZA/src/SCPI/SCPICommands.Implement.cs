/*
 * Handles a set of SCPI commands inside a partial command class: file checksums, USB disk listing,
 * an INI section/key lookup and a recursive directory-size helper, and HART channel control
 * (supply mode, poll-address search, device list, connect, connection state, device and sensor
 * info). Each handler takes a CommandInfo and returns true on success; on failure it pushes an
 * error onto the SCPI error queue and returns false, and replies go out through
 * ScpiListener.Entity.WriteToOutBuffer. HART handlers first pass a gate (IsInHartChannel or
 * HartOperationEnabled) and then share state through the HartService.Entity singleton. Search and
 * connect clear the async worker's queue before they change polling or reading. The info queries
 * read DD parameters from the online device and chain switch cases so that "all" returns every
 * field in a fixed order, separated by "|".
 */
using System;
using XmasCE.CRC;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Text;
using System.IO;
using System.Threading;
using System.Security.Cryptography;

using XmasCE.Protocols.SCPI;
using XmasCE.OS;


using SOLVIZA.Core;
using SOLVIZA.Module;
using SOLVIZA.Module.ChannelConfigs;

using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Module.ElectricM.Hart;

using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using Param = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param;
using SOLVIZA.FieldBus.HARTDD.Parser;
using SOLVIZA.SDCControls;



namespace SOLVIZA.SCPI
{
    public partial class SCPICommand
    {
        /// <summary>
        /// Parameter 0 is a quoted file name and parameter 1 selects the algorithm. "MD5" in any
        /// letter case returns the raw hash bytes; any other value returns a CRC16 as decimal text.
        /// </summary>
        private static bool QueryFileMD5(CommandInfo commandInfo)
        {
            string filename = String.Empty;
            // The first and last characters are treated as quotes and removed, so the value needs
            // at least three characters. For example, "\"a\"" of length 3 yields a, while a bare
            // pair of quotes of length 2 is rejected.
            if (commandInfo.ParamInfo[0].Value.Length <= 2)
            {
                AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                return false;
            }

            // Substring(1, Length - 2) drops only the outer characters. For example, "\"/x.bin\""
            // of length 8 becomes /x.bin of length 6.
            filename = commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2);

            if (File.Exists(filename))
            {
                // The whole file is loaded into one buffer sized from the stream length before
                // hashing, so memory use grows with the file size.
                FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                byte[] buf = new byte[fs.Length];
                fs.Read(buf, 0, buf.Length);
                fs.Close();

                // The value is upper-cased before the comparison, so md5, Md5 and MD5 all pick the
                // hash branch.
                if (commandInfo.ParamInfo[1].Value.ToUpper() == "MD5")
                {
                    MD5 md5 = MD5.Create();
                    byte[] hashData = md5.ComputeHash(buf, 0, buf.Length);
                    // The 16-byte digest is written as binary bytes, not as hex text.
                    ScpiListener.Entity.WriteToOutBuffer(hashData);
                }
                else
                {
                    // The CRC sum is cast down to UInt16, which keeps its low 16 bits, and the
                    // reply is that number in decimal.
                    UInt16 crc16 = (UInt16)new CRCEntity(CRCCoding.CRC16).Sum(buf);
                    ScpiListener.Entity.WriteToOutBuffer(crc16.ToString());
                }

                return true;
            }
            else
            {
                // A path that does not exist yields FileNameNotFound, and nothing is written to
                // the output.
                AddMessageToErrorQueue(ExecutionError.FileNameNotFound, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// The reply has the form "count;vol;vol;", with a semicolon after every item including the
        /// last. With two volumes V1 and V2 it is "2;V1;V2;", and with no disks it is "0;".
        /// </summary>
        private static bool QueryUsbDirectory(CommandInfo commandInfo)
        {
            #region Query USB State

            // The count and the volume list come from two separate native calls. The reported
            // count is the one returned by GetUsbDiskCount, not the array length.
            int diskCount = XmasCE.OS.Native.GetUsbDiskCount();
            string[] diskVolume = XmasCE.OS.Native.GetUsbDiskVolumes();

            StringBuilder returnValue = new StringBuilder();
            returnValue.Append(diskCount.ToString() + ";");
            foreach (string s in diskVolume)
            {
                returnValue.Append(s + ";");
            }

            ScpiListener.Entity.WriteToOutBuffer(returnValue.ToString());

            #endregion

            return true;
        }

        /// <summary>
        /// 获取指定目录及子目录的总大小
        /// </summary>
        /// <param name="d">指定目录</param>
        /// <returns>总大小（字节为单位）</returns>
        private static long DirSize(DirectoryInfo d)
        {
            // Sums file lengths depth-first. Directories add nothing themselves, so an empty tree
            // yields 0.
            long Size = 0;

            // 计算文件大小
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                Size += fi.Length;
            }

            // 计算子目录大小
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                // Each subdirectory adds one level of recursion, so very deep trees deepen the
                // call stack.
                Size += DirSize(di);
            }

            return Size;
        }

        //Return 0 - query success, 1 - section not found, 2 - key not found
        private static int CheckSectionKey(string file, string section, string key)
        {
            // The whole INI file is read into memory, and every lookup rescans it from the top.
            StreamReader sr = File.OpenText(file);
            string s = sr.ReadToEnd();
            sr.Close();

            // CRLF is first reduced to LF and the text is then split on both CR and LF, so lone
            // CRs also end lines. Blank lines become empty entries, which match no header or key.
            string iniConfig = s.Replace("\r\n", "\n");
            string[] iniLines = iniConfig.Split(new char[] { '\r', '\n' });
            if (iniLines != null && iniLines.Length > 0)
            {
                for (int i = 0; i < iniLines.Length; i++)
                {
                    // Tabs are removed anywhere in the line, but spaces are not trimmed. A header
                    // written with surrounding spaces therefore does not equal "[section]".
                    string line = iniLines[i].Replace("\t", string.Empty);
                    // Header matching ignores case and needs the exact bracketed form. Only the
                    // first matching section is searched; a later duplicate section is never
                    // reached.
                    if (line.Equals(String.Format("[{0}]", section), StringComparison.OrdinalIgnoreCase))
                    {
                        // Only lines after the header are scanned, up to the next header or the
                        // end of the file. Reaching either without a match yields 2.
                        for (int j = i + 1; j < iniLines.Length; j++)
                        {
                            line = iniLines[j].Replace("\t", string.Empty);
                            // Any line that both starts with "[" and ends with "]" is taken as the
                            // next section header, which closes the current section.
                            if (line.StartsWith("[") && line.EndsWith("]"))
                            {
                                //Key not found
                                return 2;
                            }
                            // The text before the first "=" is trimmed and compared with the key,
                            // ignoring case. The value is never examined, and a line with no "="
                            // is compared whole, so a bare "Key" line also counts as found.
                            string[] keyVal = line.Split(new char[] { '=' });
                            if (keyVal != null)
                            {
                                keyVal[0] = keyVal[0].Trim();
                                if (keyVal[0].Equals(key, StringComparison.OrdinalIgnoreCase))
                                {
                                    //Query sucess
                                    return 0;
                                }
                            }
                        }
                        //Key not found
                        return 2;
                    }
                }
            }

            //section not found
            return 1;
        }

        private static bool QueryHartSupplyMode(CommandInfo commandInfo)
        {
            // When the gate fails, the method returns false without writing anything.
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            int supplyMode = 0;
            EMHartChannel channel = ElectricityM.Entity.HARTChannel;
            // Reports 0 when the channel's IsIPIR flag is set and 1 otherwise; it has no other
            // values.
            supplyMode = channel.IsIPIR ? 0 : 1;
            ScpiListener.Entity.WriteToOutBuffer(supplyMode.ToString());
            return true;
        }

        private static bool SetHartSupplyMode(CommandInfo commandInfo)
        {
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            Byte supplyMode = 255;
            // "IPIR" and "EPER" are matched case-sensitively, and any other text is parsed as a
            // byte number. A non-numeric value throws from Byte.Parse, since this method has no
            // try block.
            if (commandInfo.ParamInfo[0].Value == "IPIR")
            {
                supplyMode = 0;
            }
            else if (commandInfo.ParamInfo[0].Value == "EPER")
            {
                supplyMode = 1;
            }
            else
            {
                supplyMode = Byte.Parse(commandInfo.ParamInfo[0].Value);
            }

            // Numeric modes 0 to 3 are accepted, and anything above 3 is rejected with
            // InvalidParameter.
            if (supplyMode < 0 || supplyMode > 3)
            {
                AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                return false;
            }

            EMHartChannel channel = ElectricityM.Entity.HARTChannel;

            // Only mode 0 builds the config with true; modes 1, 2 and 3 all pass false and load
            // the same way as EPER. The result of Load is returned as the command result.
            return channel.Load(false, new EMmAConfig(supplyMode == 0));
        }

        private static bool SetHartToSearch(CommandInfo commandInfo)
        {
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            // The default search range is poll addresses 0 through 15, which are used when Start
            // is given without explicit bounds.
            Byte startPoll = 0;
            Byte endPoll = 15;
            bool start = true;
            Byte tmpPoll;

            EMHartChannel channel = ElectricityM.Entity.HARTChannel;

            // Parameter 0 must be exactly "Start", "Stop" or "Zero" (case-sensitive); any other
            // value is rejected.
            if (commandInfo.ParamInfo[0].Value == "Start")
            {
                // An empty start or end bound keeps its default. Non-numeric text, negative
                // numbers and values over 255 make Byte.Parse throw, and the catch reports
                // InvalidParameter.
                if (!String.IsNullOrEmpty(commandInfo.ParamInfo[1].Value))
                    try
                    {
                        startPoll = System.Byte.Parse(commandInfo.ParamInfo[1].Value);
                    }
                    catch
                    {
                        AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                        return false;
                    }

                if (!String.IsNullOrEmpty(commandInfo.ParamInfo[2].Value))
                    try
                    {
                        endPoll = System.Byte.Parse(commandInfo.ParamInfo[2].Value);
                    }
                    catch
                    {
                        AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                        return false;
                    }

                // Both bounds must lie in 0 to 15 after parsing. For example, an end bound of 20
                // parses as a byte but is rejected here.
                if ((startPoll > 15 || endPoll > 15))
                {
                    AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                    return false;
                }

                //Swap startPoll and endPoll
                if (startPoll > endPoll)
                {
                    // Reversed bounds are accepted and reordered. For example, Start with bounds
                    // 10 and 3 scans 3 through 10.
                    tmpPoll = startPoll;
                    startPoll = endPoll;
                    endPoll = tmpPoll;
                }
            }
            else if (commandInfo.ParamInfo[0].Value == "Stop")
            {
                // Stop does not halt polling. It skips the ranged call and restarts polling with
                // the parameterless StartToPollDevice overload.
                start = false;
            }
            else if (commandInfo.ParamInfo[0].Value == "Zero")
            {
                // Zero limits the search to poll address 0 alone.
                startPoll = 0;
                endPoll = 0;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                return false;
            }

            if (start)
            {
                // Both branches run the same sequence: drop queued async HART work, block this
                // thread for one second, stop reading, then start polling. Only the range argument
                // differs between them.
                HartService.Entity.AsyncWorker.ClearList();
                Thread.Sleep(1000);
                HartService.Entity.StopToReadHart();
                HartService.Entity.StartToPollDevice(startPoll, endPoll);
            }
            else
            {
                HartService.Entity.AsyncWorker.ClearList();
                Thread.Sleep(1000);
                HartService.Entity.StopToReadHart();
                HartService.Entity.StartToPollDevice();
            }

            return true;
        }

        private static bool QueryHartDevices(CommandInfo commandInfo)
        {
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            // The list comes from the last poll, so it reflects the most recent search rather than
            // a fresh scan.
            List<HartUniversalDevice> devices = HartService.Entity.HART.Devices;
            StringBuilder returnValue = new StringBuilder();

            int devCount = devices.Count;
            // The count always comes first. With no devices the whole reply is just "0".
            returnValue.Append(devCount);

            if (devices != null && devices.Count > 0)
            {
                foreach (HartUniversalDevice dev in devices)
                {
                    // Each device adds ";address,type". For example, devices at addresses 0 and 3
                    // give "2;0,T1;3,T2", where T1 and T2 are their DeviceType values.
                    returnValue.Append(';');
                    returnValue.Append(dev.IdentifierInfo.Polling_Address);
                    returnValue.Append(',');
                    returnValue.Append(dev.DeviceType);
                }
            }

            ScpiListener.Entity.WriteToOutBuffer(returnValue.ToString());
            return true;
        }

        private static bool SetHartToConnectDevice(CommandInfo commandInfo)
        {
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            HartUniversalDevice hartDevice = null;
            Byte pollAddr = 0;
            try
            {
                // Non-numeric or out-of-byte-range text throws here, and the catch reports
                // InvalidParameter.
                pollAddr = Byte.Parse(commandInfo.ParamInfo[0].Value);
                // The device list is searched only for addresses 0 to 15; the first device whose
                // Polling_Address matches is chosen.
                if (pollAddr <= 15)
                {
                    List<HartUniversalDevice> devices = HartService.Entity.HART.Devices;

                    foreach (HartUniversalDevice dev in devices)
                    {
                        if (pollAddr == dev.IdentifierInfo.Polling_Address)
                        {
                            hartDevice = dev;
                            break;
                        }
                    }
                }
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                return false;
            }

            // Fails both for an address above 15 and for a valid address with no discovered
            // device, so a search must have found the device first.
            if (pollAddr > 15 || hartDevice == null)
            {
                AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                return false;
            }

            // Pending async work is cleared before connecting. On success, cyclic reading starts;
            // ConnectToHartDevice and StartToReadHart both receive false.
            HartService.Entity.AsyncWorker.ClearList();
            if (HartService.Entity.ConnectToHartDevice(hartDevice, false))
            {
                HartService.Entity.StartToReadHart(false);
                return true;
            }

            //Connecte fail
            AddMessageToErrorQueue(ExecutionError.ChannelNotFunctioning, commandInfo);
            // After a failed connect the service goes back to polling, so the search resumes
            // instead of leaving the channel idle.
            HartService.Entity.StartToPollDevice();
            return false;
        }

        private static bool QueryHartDeviceConnected(CommandInfo commandInfo)
        {
            if (!IsInHartChannel(commandInfo))
            {
                return false;
            }

            // The reply is "1" when HartService reports a connection and "0" otherwise.
            String connected = HartService.Entity.IsHartConnected ? "1" : "0";
            ScpiListener.Entity.WriteToOutBuffer(connected);
            return true;
        }

        private static bool QueryHartDeviceInfo(CommandInfo commandInfo)
        {
            // Uses HartOperationEnabled rather than the channel check used above, as a
            // precondition for talking to a connected device.
            if (!HartOperationEnabled(commandInfo))
            {
                return false;
            }

            StringBuilder returnValue = new StringBuilder();
            String tmpValue = null;
            String seperator = "|";
            bool needSeperator = false;
            HartError response = null;

            try
            {
                // The selector is lower-cased. "all" or an empty value sets needSeperator and
                // enters at tag, then falls through every field in order. A single field name
                // returns only that field, because the else break runs when no separator is
                // wanted.
                switch (commandInfo.ParamInfo[0].Value.ToLower())
                {
                    case "all":
                        needSeperator = true;
                        // Passing a separator-enabled selector causes a chain of 14 fields in
                        // total: tag through devicerev, joined by 13 "|" characters.
                        goto case "tag";
                    case "":
                        needSeperator = true;
                        goto case "tag";

                    case "tag":
                        Param paramTag = HartService.Entity.HART.OnlineHartDDDevice.FindParam("Tag");
                        // The read command is sent only when the cached parameter is not good.
                        // Afterwards the value is taken from the same Param object through
                        // ToString.
                        if (!paramTag.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramTag.ReadCommand, null);
                        // A field that stays unreadable contributes empty text, but its separator
                        // is still added, so in "all" mode every field keeps its position.
                        if (paramTag.IsGood || response.IsNoError)
                        {
                            tmpValue = paramTag.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "mfr";

                    // manufacturer is an alias that jumps to mfr; finalassemble works the same way
                    // for assemble.
                    case "manufacturer":
                        goto case "mfr";
                    case "mfr":
                        Param paramMFR = HartService.Entity.HART.OnlineHartDDDevice.FindParam("ManufactureID");
                        if (!paramMFR.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramMFR.ReadCommand, null);
                        if (paramMFR.IsGood || response.IsNoError)
                        {
                            tmpValue = paramMFR.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "devicetype";

                    case "devicetype":
                        Param paramDT = HartService.Entity.HART.OnlineHartDDDevice.FindParam("DeviceType");
                        if (!paramDT.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramDT.ReadCommand, null);
                        if (paramDT.IsGood || response.IsNoError)
                        {
                            tmpValue = paramDT.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "deviceid";

                    case "deviceid":
                        Param paramDID = HartService.Entity.HART.OnlineHartDDDevice.FindParam("DeviceID");
                        if (!paramDID.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramDID.ReadCommand, null);
                        if (paramDID.IsGood || response.IsNoError)
                        {
                            tmpValue = paramDID.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "date";

                    case "date":
                        Param paramDate = HartService.Entity.HART.OnlineHartDDDevice.FindParam("Date");
                        if (!paramDate.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramDate.ReadCommand, null);
                        if (paramDate.IsGood || response.IsNoError)
                        {
                            tmpValue = paramDate.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "writeprotect";

                    case "writeprotect":
                        Param paramWP = HartService.Entity.HART.OnlineHartDDDevice.FindParam("WriteProtect");
                        if (!paramWP.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramWP.ReadCommand, null);
                        if (paramWP.IsGood || response.IsNoError)
                        {
                            tmpValue = paramWP.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "message";

                    case "message":
                        Param paramMessage = HartService.Entity.HART.OnlineHartDDDevice.FindParam("Message");
                        if (!paramMessage.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramMessage.ReadCommand, null);
                        if (paramMessage.IsGood || response.IsNoError)
                        {
                            tmpValue = paramMessage.ToString();
                            // Message and Descriptor text is trimmed of surrounding whitespace
                            // before it is appended; the other fields are appended as returned.
                            returnValue.Append(tmpValue.Trim());
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "descriptor";

                    case "descriptor":
                        Param paramDescriptor = HartService.Entity.HART.OnlineHartDDDevice.FindParam("Descriptor");
                        if (!paramDescriptor.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramDescriptor.ReadCommand, null);
                        if (paramDescriptor.IsGood || response.IsNoError)
                        {
                            tmpValue = paramDescriptor.ToString();
                            returnValue.Append(tmpValue.Trim());
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "finalassemble";

                    case "finalassemble":
                        goto case "assemble";
                    case "assemble":
                        Param paramFAN = HartService.Entity.HART.OnlineHartDDDevice.FindParam("FinalAssamblyNumber");
                        if (!paramFAN.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramFAN.ReadCommand, null);
                        if (paramFAN.IsGood || response.IsNoError)
                        {
                            tmpValue = paramFAN.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "preambles";

                    case "preambles":
                        Param paramPreamb = HartService.Entity.HART.OnlineHartDDDevice.FindParam("Preambles");
                        if (!paramPreamb.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramPreamb.ReadCommand, null);
                        if (paramPreamb.IsGood || response.IsNoError)
                        {
                            tmpValue = paramPreamb.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "universalrev";

                    case "universalrev":
                        Param paramURR = HartService.Entity.HART.OnlineHartDDDevice.FindParam("UniversalRevision");
                        if (!paramURR.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramURR.ReadCommand, null);
                        if (paramURR.IsGood || response.IsNoError)
                        {
                            tmpValue = paramURR.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "hardwarerev";

                    case "hardwarerev":
                        Param paramHRR = HartService.Entity.HART.OnlineHartDDDevice.FindParam("HardwareRevision");
                        if (!paramHRR.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramHRR.ReadCommand, null);
                        if (paramHRR.IsGood || response.IsNoError)
                        {
                            tmpValue = paramHRR.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "softwarerev";

                    case "softwarerev":
                        Param paramSRR = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SoftwareRevision");
                        if (!paramSRR.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramSRR.ReadCommand, null);
                        if (paramSRR.IsGood || response.IsNoError)
                        {
                            tmpValue = paramSRR.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "devicerev";

                    case "devicerev":
                        Param paramDevRev = HartService.Entity.HART.OnlineHartDDDevice.FindParam("DeviceRevision");
                        if (!paramDevRev.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramDevRev.ReadCommand, null);
                        if (paramDevRev.IsGood || response.IsNoError)
                        {
                            tmpValue = paramDevRev.ToString();
                            returnValue.Append(tmpValue);
                        }
                        // devicerev ends the chain, so it appends no separator and the reply has
                        // no trailing "|".
                        break;

                    default:
                        // Any selector not listed among the cases, such as a misspelled field
                        // name, is rejected before any device traffic.
                        AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                        return false;
                }
            }
            catch (Exception ex)
            {
                // A HartException is reported as HART_Communication_error carrying the message
                // from its Error. Any other exception becomes EquipmentMalfunction, and any
                // partial output built so far is discarded.
                if (ex is HartException)
                {
                    HartException ext = (HartException)ex;
                    AddMessageToErrorQueue(CustomError.HART_Communication_error, commandInfo, ext.Error.Message);
                    return false;
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.EquipmentMalfunction, commandInfo);
                    return false;
                }
            }

            // An empty result means a single requested field could not be read. In "all" mode the
            // separators alone make the length nonzero, so this check does not fire there even
            // when every field fails.
            if (returnValue.Length <= 0)
            {
                AddMessageToErrorQueue(ExecutionError.EquipmentMalfunction, commandInfo);
                return false;
            }

            // The full joined string is written in one call only after every requested field has
            // been processed.
            ScpiListener.Entity.WriteToOutBuffer(returnValue.ToString());
            return true;
        }

        private static bool QueryHartDeviceSensorInfo(CommandInfo commandInfo)
        {
            if (!HartOperationEnabled(commandInfo))
            {
                return false;
            }

            StringBuilder returnValue = new StringBuilder();
            String tmpValue = null;
            String seperator = "|";
            bool needSeperator = false;
            HartError response = null;

            try
            {
                // Same chaining scheme as the device-info query, with the sensor fields SensorSN,
                // PVUnit, SensorLowerLimit, SensorUpperLimit and SensorMinSpan. "all" or an empty
                // value yields five fields joined by four "|" characters.
                switch (commandInfo.ParamInfo[0].Value.ToLower())
                {
                    case "all":
                        needSeperator = true;
                        goto case "serialnumber";

                    case "":
                        needSeperator = true;
                        goto case "serialnumber";

                    case "serialnumber":
                        // serialnumber is an alias that jumps to sn.
                        goto case "sn";
                    case "sn":
                        Param paramSN = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorSN");
                        if (!paramSN.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramSN.ReadCommand, null);
                        // Each sensor field follows the same read-if-not-good rule. A field whose
                        // read reports an error leaves an empty slot but keeps its separator.
                        if (paramSN.IsGood || response.IsNoError)
                        {
                            tmpValue = paramSN.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "unit";

                    case "unit":
                        Param paramUnit = HartService.Entity.HART.OnlineHartDDDevice.FindParam("PVUnit");
                        if (!paramUnit.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramUnit.ReadCommand, null);
                        if (paramUnit.IsGood || response.IsNoError)
                        {
                            tmpValue = paramUnit.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "lrl";

                    case "lrl":
                        Param paramLRL = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorLowerLimit");
                        if (!paramLRL.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramLRL.ReadCommand, null);
                        if (paramLRL.IsGood || response.IsNoError)
                        {
                            tmpValue = paramLRL.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "url";

                    case "url":
                        Param paramURL = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorUpperLimit");
                        if (!paramURL.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramURL.ReadCommand, null);
                        if (paramURL.IsGood || response.IsNoError)
                        {
                            tmpValue = paramURL.ToString();
                            returnValue.Append(tmpValue);
                        }
                        if (needSeperator) returnValue.Append(seperator);
                        else break;
                        goto case "minspan";

                    case "minspan":
                        Param paramMinSpan = HartService.Entity.HART.OnlineHartDDDevice.FindParam("SensorMinSpan");
                        if (!paramMinSpan.IsGood)
                            response = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(paramMinSpan.ReadCommand, null);
                        if (paramMinSpan.IsGood || response.IsNoError)
                        {
                            tmpValue = paramMinSpan.ToString();
                            returnValue.Append(tmpValue);
                        }
                        // minspan closes the chain without a separator.
                        break;

                    default:
                        AddMessageToErrorQueue(ExecutionError.InvalidParameter, commandInfo);
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions map exactly as in the device-info query: a HART communication error
                // with the device's message, otherwise EquipmentMalfunction.
                if (ex is HartException)
                {
                    HartException ext = (HartException)ex;
                    AddMessageToErrorQueue(CustomError.HART_Communication_error, commandInfo, ext.Error.Message);
                    return false;
                }
                else
                {
                    AddMessageToErrorQueue(ExecutionError.EquipmentMalfunction, commandInfo);
                    return false;
                }
            }

            // Only a single-field request can end up empty here, and it is reported as
            // EquipmentMalfunction rather than as an empty reply.
            if (returnValue.Length <= 0)
            {
                AddMessageToErrorQueue(ExecutionError.EquipmentMalfunction, commandInfo);
                return false;
            }

            ScpiListener.Entity.WriteToOutBuffer(returnValue.ToString());
            return true;
        }
    }
}
